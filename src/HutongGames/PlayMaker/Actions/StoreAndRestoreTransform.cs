/*
 * Snapshots the local position, scale and rotation of a target object, and optionally of its whole
 * child hierarchy, the first time the state is entered, then writes that snapshot back on every
 * later entry. The dictionary and stored flag live on the action instance and Reset does not clear
 * them, so one snapshot serves all later restores.
 */
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [Tooltip("Action version of Unity's Vector3.SmoothDamp.")]
    [ActionCategory("Tactile Fusion")]
    public class StoreAndRestoreTransform : FsmStateAction
    {
        [RequiredField]
        [Tooltip("The game object to store / restore")]
        public FsmOwnerDefault gameObject;

        [Tooltip("Should we also store / restore all children?.")]
        public FsmBool recurse;


        private Dictionary<GameObject, StoreEntry> store;
        private bool stored;

        public override void Reset()
        {
        }

        public override void OnEnter()
        {
            // If the target is null, stored stays false, so the next entry tries to take the
            // snapshot again instead of restoring.
            if (!stored)
            {
                store = new Dictionary<GameObject, StoreEntry>();

                var go = Fsm.GetOwnerDefaultTarget(gameObject);
                if (go != null)
                {
                    Store(go);
                    stored = true;
                }
            }
            else
            {
                Restore();
            }

            Finish();
        }

        void Store(GameObject gO)
        {
            store[gO] = new StoreEntry();
            store[gO].localPosition = gO.transform.localPosition;
            store[gO].localScale = gO.transform.localScale;
            store[gO].localRotation = gO.transform.localRotation;

            var t = gO.transform;

            if (recurse.Value)
            {
                // Recursion goes depth-first over the children present at store time; children
                // added later have no entry and are not restored.
                for (int i = 0; i < t.childCount; i++)
                {
                    Store(t.GetChild(i).gameObject);
                }
            }
        }

        public void Restore()
        {
            List<GameObject> toRemove = null;
            foreach (var entry in store)
            {
                var go = entry.Key;
                // Unity's bool check is false for destroyed objects; they are collected and
                // removed after the loop because a Dictionary cannot be changed while it is being
                // enumerated.
                if (go)
                {
                    go.transform.localPosition = entry.Value.localPosition;
                    go.transform.localScale = entry.Value.localScale;
                    go.transform.localRotation = entry.Value.localRotation;
                }
                else
                {
                    if (toRemove == null)
                    {
                        toRemove = new List<GameObject>();
                    }
                    
                    toRemove.Add(go);
                }
            }

            if (toRemove != null)
            {
                foreach (var gameObject in toRemove)
                {
                    store.Remove(gameObject);
                }
            }
        }

        private class StoreEntry
        {
            public Vector3 localPosition;
            public Vector3 localScale;
            public Quaternion localRotation;
        }
    }
}
