/*
 * Records which users hover over or press a button, as bit sets keyed by each user's UserID, and
 * derives a Normal, Over or Pressed state from them. Each event handler sets or clears that user's
 * bit and then recomputes the state. Pressed outranks Over.
 */
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public enum UIButtonState {Normal, Over, Pressed};
    public UIButtonState state;
    public UIButtonState State { get { return state; } }
    
    int pressedUsers;
    int overUsers;
    
    public int buttonMask = (1 << 0);
    
    void UpdateState()
    {
        // A mask of -1 has every bit set, so the stored state reflects any user.
        state = GetState(-1);
    }
    
    /// <summary>
    /// Example: with overUsers 0b10 and pressedUsers 0, mask 0b10 gives Over and mask 0b01 gives
    /// Normal.
    /// </summary>
    public UIButtonState GetState(int userMask)
    {
        UIButtonState s;
        if((pressedUsers & userMask) != 0)
            s = UIButtonState.Pressed;
        else if((overUsers & userMask) != 0)
            s = UIButtonState.Over;
        else
            s = UIButtonState.Normal;
        return s;
    }

    public void OnPress(UIUser user)
    {
        pressedUsers |= user.UserID;
        UpdateState();
    }
    public void OnCancel(UIUser user)
    {
        pressedUsers &= ~user.UserID;
        UpdateState();
    }
    public void OnRelease(UIUser user)
    {
        pressedUsers &= ~user.UserID;
        UpdateState();
    }
    public void OnOver(UIUser user)
    {
        overUsers |= user.UserID;
        UpdateState();
    }
    public void OnLoseOver(UIUser user)
    {
        overUsers &= ~user.UserID;
        UpdateState();
    }
    //make sure we don't leave them all taken over.
    public void OnDisable()
    {
        overUsers = 0;
        pressedUsers = 0;
        state = UIButtonState.Normal;
    }
    public void OnEnable()
    {
        // Enabling also starts from a cleared state, whatever events arrived while the button was
        // disabled.
        overUsers = 0;
        pressedUsers = 0;
        state = UIButtonState.Normal;
    }
}
