/*
 * A fuel pickup that shrinks away, plays a sound and refuels the bike the first time something on
 * layer 30 enters its 2D or 3D trigger. The triggered flag blocks repeat pickups until DoReset
 * clears it.
 */
using UnityEngine;

public class EndlessFuel : EndlessCollectableBase
{
    private bool triggered;
    private float speed = 200;
	
	// Use this for initialization
	void Start ()
    {
        triggered = false;
	}
	
	// Update is called once per frame
	void Update ()
    {
	}

    protected override void DoReset(object timeObj = null)
    {
        speed = 200;
        
        if (timeObj == null)
        {
            transform.localScale = Vector3.one;
        }
        else
        {
            transform.localScale = Vector3.zero;
            // timeObj must box a float. A positive time grows the pickup from zero to full scale
            // over half that time, so 2.0 gives a one-second tween, while zero or less shows it at
            // full size at once.
            float time = (float)timeObj;
            if (time > 0.0f)
            {
                Go.to(transform, time / 2, new GoTweenConfig().scale(Vector3.one, false).setEaseType(GoEaseType.BackIn));
            }
            else
            {
                transform.localScale = Vector3.one;
            }
        }

        triggered = false;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        Trigger(other.gameObject.layer);
    }

    void OnTriggerEnter(Collider other)
    {
        Trigger(other.gameObject.layer);
    }

    private void Trigger(int layer)
    {
        if (!triggered && layer == 30)
        {
            speed = 600;
            Go.to(transform, 0.33f, new GoTweenConfig().scale(Vector3.zero, false).setEaseType(GoEaseType.BackIn));

            // Play sound
            TFSoundMgr sndMgr = TFSoundMgr.Instance;
            sndMgr.PlaySound("PickUpFuel", transform, true, 1f, 1f);
            
            // Fill petrol
            TFGameMgr.Instance.BikePetrol.PickUpFuel();

            triggered = true;
        }
    }
}
