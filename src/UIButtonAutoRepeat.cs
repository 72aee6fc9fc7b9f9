/*
 * Turns a held press into repeated OnPress/OnRelease message pairs sent to this object. A
 * startTime of 0 means idle. The first repeat fires after initialTap seconds, and each later one
 * fires after an interval that is multiplied by speedUp each time and never drops below maxSpeed.
 */
using UnityEngine;

public class UIButtonAutoRepeat:MonoBehaviour
{
    public float initialTap = 0.15f;
    public float repeatSpeed = 0.1f;
    public float speedUp = 0.95f;
    public float maxSpeed = 0.1f;
    
    bool ignoreRelease;
    bool firstDone;
    UIUser user;
    float currentRepeatSpeed;
    public float startTime;
    
    /// <summary>
    /// The synthetic OnPress sent from Update reaches this handler too. ignoreRelease is already
    /// true at that moment, so it does not reset the timing.
    /// </summary>
    void OnPress(UIUser user)
    {
        if(!ignoreRelease)
        {
            startTime = Time.time;
            firstDone = false;
            currentRepeatSpeed = repeatSpeed;
            this.user = user;
        }
    }
    void OnRelease(UIUser user)
    {
        // The synthetic release only clears the flag. A real release arrives with the flag false
        // and stops the repeating.
        if(ignoreRelease)
        {
            ignoreRelease = false;
        } else
        {
            startTime = 0;
        }
    }
    void OnCancel(UIUser user)
    {
        // A cancelled press stops repeating just like a real release.
        ignoreRelease = false;
        startTime = 0;
    }
    void Update()
    {
        if(startTime != 0)
        {
            float wait;
            if(firstDone)
                wait = currentRepeatSpeed;
            else
                wait = initialTap;
            if(Time.time - startTime > wait)
            {
                startTime = Time.time;
                firstDone = true;
                ignoreRelease = true;
                // With the defaults, Max(0.1, 0.1 * 0.95) = 0.1, so the interval stays at 0.1
                // seconds. maxSpeed works as a floor on the interval.
                currentRepeatSpeed = Mathf.Max(maxSpeed, currentRepeatSpeed * speedUp);
                SendMessage("OnPress", user, SendMessageOptions.DontRequireReceiver);
                SendMessage("OnRelease", user, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
