/*
 * Keeps a checked flag and announces each change with OnCheck or OnUncheck messages. A nonzero
 * radio group makes buttons mutually exclusive through a static list shared by all instances. Only
 * enabled buttons with a nonzero group are listed: OnEnable and OnDisable add and remove them, and
 * the RadioGroup setter moves them. After each change of membership, EnsureOneRadioIsChecked
 * leaves the affected group with one checked member.
 */
using UnityEngine;
using System.Collections.Generic;

//forces script to run in editor too
//keeps track of checked buttons
//toggles state when buttons are released
// sends OnCheck when checked 
// sends OnUncheck when unchecked
[ExecuteInEditMode()]
public class UIButtonCheck : MonoBehaviour
{
    [HideInInspector]
    [SerializeField]
    private int radioGroup = 0;
    
    /// <summary>
    /// Holds only enabled buttons whose group is nonzero, in the order they joined.
    /// </summary>
    static List<UIButtonCheck> radioButtons = new List<UIButtonCheck>();
    [ExposeProperty]
    public int RadioGroup
    {
        get { return radioGroup; }
        set
        {
            if(value == radioGroup)
                return;
            // While the component is disabled, the assignment is ignored and the field keeps its
            // old group.
            if(enabled)
            {
                if(value != 0)
                {
                    int oldGroup = radioGroup;
                    radioGroup = value;
                    // A button leaving group 0 is not yet listed, so it is added. A button moving
                    // between groups is already listed, so its old group is checked again in case
                    // it took that group's checked member away.
                    if(oldGroup == 0)
                    {
                        radioButtons.Add(this);
                    } else
                    {
                        EnsureOneRadioIsChecked(oldGroup);
                    }
                    // The new group may now hold two checked buttons, or none, and the call
                    // corrects either case.
                    EnsureOneRadioIsChecked(radioGroup);
                } else
                {
                    radioGroup = value;
                    // Group 0 means the button is not a radio button, so it leaves the list.
                    radioButtons.Remove(this);
                }
            }
        }
    }
    
    [SerializeField]
    [HideInInspector]
    bool isChecked = false;
    [ExposeProperty]
    public bool IsChecked
    {
        get { return isChecked; }
        set
        {
            if(isChecked == value)
                return;
            // In a radio group, any assignment that changes the value checks this button. A
            // checked radio that is set to false becomes true again and sends OnCheck again.
            if(radioGroup != 0)
            {
                foreach(UIButtonCheck b in radioButtons)
                {
                    if(b != this && b.radioGroup == radioGroup)
                    {
                        b.isChecked = false;
                        // Sends OnUncheck to every other listed member of the group, including
                        // members that were already unchecked.
                        b.gameObject.SendMessage("OnUncheck", SendMessageOptions.DontRequireReceiver);
                    }
                }
                isChecked = true;
            } else
            {
                isChecked = value;
            }
            if(isChecked)
                gameObject.SendMessage("OnCheck", SendMessageOptions.DontRequireReceiver);
            else
                gameObject.SendMessage("OnUncheck", SendMessageOptions.DontRequireReceiver);
        }
    }
    
    /// <summary>
    /// Walks the list in joining order. The first checked member keeps its state, later checked
    /// members are unchecked, and if none was checked the first member is checked. Example: for A
    /// unchecked, B checked, C checked, only C changes. If all three were unchecked, A would become
    /// checked. Returns true only when it had to check a member.
    /// </summary>
    bool EnsureOneRadioIsChecked(int radioGroup)
    {
        UIButtonCheck firstInGroup = null;
        bool alreadyChecked = false;
       
        foreach(UIButtonCheck b in radioButtons)
        {
            if(b.radioGroup == radioGroup)
            {
                if(firstInGroup == null)
                    firstInGroup = b;
                if(b.isChecked)
                {
                    if(alreadyChecked)
                    {
                        b.isChecked = false;
                        b.gameObject.SendMessage("OnUncheck", SendMessageOptions.DontRequireReceiver);
                    } else
                    {
                        alreadyChecked = true;
                    }
                }
            }
        }
        if(!alreadyChecked && firstInGroup != null)
        {
            firstInGroup.isChecked = true;
            firstInGroup.gameObject.SendMessage("OnCheck", SendMessageOptions.DontRequireReceiver);
            return true;
        }
        return false;
    }
    
    public bool toggleOnRelease = true;
    void OnRelease(UIUser user)
    {
        // Flips the state on each release, following the radio rule in IsChecked.
        if(toggleOnRelease)
            IsChecked = !IsChecked;
    }
    void OnEnable()
    {
        if(radioGroup != 0)
        {       
            radioButtons.Add(this);
            EnsureOneRadioIsChecked(radioGroup);
        }
    }
    void OnDisable()
    {
        if(radioGroup != 0)
        {
            radioButtons.Remove(this);
            // After removal the group may have lost its checked member, so another member is
            // checked.
            EnsureOneRadioIsChecked(radioGroup);
        }
    }
}
