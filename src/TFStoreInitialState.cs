/*
 * Snapshots the local position, rotation and scale of marked objects and their whole subtrees,
 * then puts them back on request, so Store must run before Restore. Objects are marked by the
 * Restore tag or by a TFRestore component. Wheel colliders found at store time are switched off
 * during a restore and back on afterward.
 */
using UnityEngine;
using System.Collections.Generic;

public class TFStoreInitialState : MonoBehaviour
{
    /// <summary>
    /// One saved local transform, paired with the object it belongs to.
    /// </summary>
    struct RestorePos
    {
        public GameObject gameObject;
        public Vector3 pos;
        public Vector3 scale;
        public Quaternion rot;
    }
    
    List<RestorePos> gameObjects = new List<RestorePos>();
    List<WheelCollider> wheels = new List<WheelCollider>();
    
	public void Store() 
    {
        StoreRigidBodies();
    }
    
    public void Restore()
    {
        RestoreRigidBodies();
    }
    
    void StoreRigidBodies()
    {
        // Clearing first means each Store replaces the previous snapshot rather than adding to it.
        gameObjects.Clear();
        
        // go through all game objects that have the tag [Restore]
        Object[] objects;
        
        objects = GameObject.FindGameObjectsWithTag("Restore");
        foreach (Object obj in objects)
        {
            Recurse(obj as GameObject);
        }
        
        // go through all game objects that have a TFRestore component
        objects = FindObjectsOfType(typeof(TFRestore));
        foreach (Object obj in objects)
        {
            TFRestore restore = obj as TFRestore;
            // An object that is both tagged and carries TFRestore, or is nested under another
            // marked object, is recorded more than once, and restoring writes the same values
            // again.
            Recurse(restore.gameObject);
        }
        
        // Hack, enumerate all wheel colliders, so we can disable them during reset
        wheels.Clear();
        objects = GameObject.FindSceneObjectsOfType(typeof(WheelCollider));
        foreach(Object obj in objects)
        {
            WheelCollider wc = obj as WheelCollider;
            if (wc)
            {
                wheels.Add(wc);
            }
        }
    }
    
    /// <summary>
    /// Depth first: each object is recorded before its children, which are visited in index order.
    /// </summary>
    void Recurse(GameObject gameObject)
    {
        RestorePos restorePos = new RestorePos();
        
        restorePos.gameObject = gameObject;
        restorePos.pos = gameObject.transform.localPosition;
        restorePos.rot = gameObject.transform.localRotation;
        restorePos.scale = gameObject.transform.localScale;
        
        gameObjects.Add(restorePos);
        
        Transform transform = gameObject.transform;
        
        int childCount = transform.GetChildCount();
        for (int count = 0; count < childCount; count++)
        {
            Recurse(transform.GetChild(count).gameObject);
        }
    }

    void RestoreRigidBodies()
    {
        // turn off wheel colliders
        foreach (WheelCollider wc in wheels)
        {
            // Zeroing motor torque here keeps it at 0 after the colliders are re-enabled.
            wc.enabled = false;
            wc.motorTorque = 0;
        }
        
        foreach (RestorePos obj in gameObjects)
        {
            // Objects destroyed since Store compare equal to null in Unity and are skipped.
            if (obj.gameObject)
            {
                Rigidbody rigidbody = obj.gameObject.rigidbody;

                if (rigidbody != null)
                {
                    bool wasKinematic = rigidbody.isKinematic;
                    
                    // Moving bodies have their velocities cleared and are made kinematic while
                    // their transform is rewritten; bodies that were already kinematic are left as
                    // they are.
                    if (!wasKinematic)
                    {
                        rigidbody.velocity = Vector3.zero;
                        rigidbody.angularVelocity = Vector3.zero;
                        rigidbody.useGravity = false;
                        rigidbody.isKinematic = true;
                    }

                    rigidbody.gameObject.transform.localRotation = obj.rot;
                    rigidbody.gameObject.transform.localPosition = obj.pos;
                    rigidbody.gameObject.transform.localScale = obj.scale;
                    
                    rigidbody.gameObject.active = false;
                    rigidbody.gameObject.active = true;
                    
                    // useGravity ends true for every restored body whatever it was before, while
                    // isKinematic returns to its stored value.
                    rigidbody.useGravity = true;
                    rigidbody.isKinematic = wasKinematic;
                }
                else
                {
                    obj.gameObject.transform.localRotation = obj.rot;
                    obj.gameObject.transform.localPosition = obj.pos;
                    obj.gameObject.transform.localScale = obj.scale;
                }
                
            }
        }
        
        // turn back on wheel colliders
        foreach (WheelCollider wc in wheels)
        {
            wc.enabled = true;
        }
    }
}
