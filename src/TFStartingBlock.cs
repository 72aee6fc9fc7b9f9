/*
 * Holds a box collider that can be switched off and on, and moves this object to a fixed offset
 * from the BikeStartPosition object.
 */
using UnityEngine;

public class TFStartingBlock : MonoBehaviour 
{
    public BoxCollider collider;
    
	// Use this for initialization
	void Start () 
    {
        // Overwrites any collider set in the inspector, so Remove and Add called before Start act
        // on that earlier value.
        collider = gameObject.GetComponent<BoxCollider>();
	}
	
	// Update is called once per frame
	void Update () 
    {
	}
    
    public void Remove()
    {
        collider.enabled = false;
    }
    
    public void Add()
    {
        collider.enabled = true;
    }
    
    public void SetAtStartPosition()
    {
        GameObject startPos = GameObject.Find("BikeStartPosition");
        if (startPos)
        {
            Vector3 startPosition = startPos.transform.position;
            startPosition.x += 4.53f;
            startPosition.y -= 1.80f;
            transform.position = startPosition;
        }
    }
}
