/*
 * Reset walks the hierarchy below each direct child and calls ResetChild on every
 * EndlessHazardChild it finds there; only descendants are checked, not the direct children
 * themselves.
 */
using UnityEngine;

public class EndlessHazard : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void Reset()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            ResetChild(transform.GetChild(i));
        }
    }

    void ResetChild(Transform restTrans)
    {
        for (int i = 0; i < restTrans.childCount; i++) 
        {
            Transform childRT = restTrans.GetChild(i);
            EndlessHazardChild ehc = childRT.GetComponent<EndlessHazardChild>();
            if (ehc)
            {
                ehc.ResetChild();
            }
            ResetChild(childRT);
        }
    }
}
