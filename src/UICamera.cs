/*
 * Registers this camera with all users through static UIUser calls while it is enabled. Changing
 * UserMask removes the camera, stores the new mask and adds the camera again, so the add call sees
 * the new value. The default -1 has every bit set.
 */
using UnityEngine;

public class UICamera : MonoBehaviour
{
    [HideInInspector]
    [SerializeField]
    private int userMask = -1;
    [ExposeProperty]
    public int UserMask
    {
        get { return userMask; }
        set
        {
            if(value != userMask)
            {
                UIUser.RemoveCameraFromAllUsers(this);
                userMask = value;
                UIUser.AddCameraToAllUsers(this);
            }
        }
    }
    
    void OnEnable()
    {
        UIUser.AddCameraToAllUsers(this);
    }
    void OnDisable()
    {
        UIUser.RemoveCameraFromAllUsers(this);
    }
}
