/*
 * Collects pointer input on each call of the static UIUpdate into up to ten positions and a bit
 * set of held buttons, then passes them to the first UIUser. Slot 0 comes from the mouse, which
 * Start turns on only in the editor, and holding left Shift can add a simulated second touch. Real
 * touches fill slots by finger id. All state is static, so every instance shares it.
 */
using UnityEngine;


//this component works with UIUser
//to update buttons
public class UIMouseOrTouch : MonoBehaviour
{
	public UIUser user;
    
    static bool store2ndTouch = false;
    static bool simulateTwoTouches = false;
    static Vector2 simulatePos = Vector2.zero;
    
    static bool mouseEnabled = false;
    static bool waitingToEnableUser = false;
    
    static bool onlyUIUpdateShouldUseThisEnabledFlag = true;
    public static bool OnlyUIUpdateShouldUseThisEnabledFlag 
    {
        get { return onlyUIUpdateShouldUseThisEnabledFlag; }
        set {
            // Setting the flag true makes UIUpdate stop feeding the user until a frame in which no
            // button is held. Setting it false sends an update with no buttons at once.
            onlyUIUpdateShouldUseThisEnabledFlag = value;
            UIUser user = UIUser.users[0];
            waitingToEnableUser = onlyUIUpdateShouldUseThisEnabledFlag;
            if(!value)
            {    
                user.UpdateButtons(0);
            }
        }
    }
    void Start()
    {
        if(Application.isEditor)
            mouseEnabled = true;
    }

    public static void UIUpdate() 
	{
        UIUser user = UIUser.users[0];
        
        int first = 0;
        // The bound reaches past slot 0 so that every touch is covered, with touch i read as
        // GetTouch(i-1).
        int last = Input.touchCount + 1;
        int numInputs = 0;
        Vector2[] touchPositions = new Vector2[10];
        bool[] positionValid = new bool[10];
        
		for(int i = 0; i < 10; i++)
            positionValid[i] = false;
        int validButtons = 0;
        
        //the extra input at index 0 is the mouse
        for(int i = first; i < last; i++)
        {       
            if(i == 0)
            {
                if(mouseEnabled)
                {
                    touchPositions[0] = Input.mousePosition;
                    positionValid[0] = true;
                    numInputs = 1;
                    for (int mb = 0; mb < 3; ++mb)
                    {
                        // Mouse buttons 0 to 2 map to bits 0 to 2. For example, holding the left
                        // and right buttons gives 0b101.
                        if(Input.GetMouseButton(mb))
                            validButtons |= 1 << (mb & 31);
                    }
                    
                    // With Shift held, the first press stores its position. Releasing the buttons
                    // while Shift is still held arms the simulation. From then on each press adds
                    // the stored point as a second input. Releasing Shift clears both flags.
                    if(Input.GetKey(KeyCode.LeftShift))
                    {
                        if(validButtons != 0)
                        {
                            if(!store2ndTouch)
                            {
                                simulatePos = Input.mousePosition;
                                store2ndTouch = true;
                            }
                        } else
                        {
                            if(store2ndTouch)
                                simulateTwoTouches = true;
                        }
                        if(simulateTwoTouches && validButtons != 0)
                        {
                            // numInputs is 1 here, so the simulated point goes into slot 1.
                            positionValid[numInputs] = true;
                            touchPositions[numInputs++] = simulatePos;
                            // Copies each held bit one place up, so 0b1 becomes 0b11 to stand for
                            // the second input.
                            validButtons |= validButtons << 1;
                        }
                    } else
                    {
                        if(store2ndTouch)
                        {
                            store2ndTouch = false;
                            simulateTwoTouches = false;
                        }
                    }
                }
            } else
            {
                Touch touch = Input.GetTouch(i-1);
                if(touch.fingerId < 10) //our PC can currently only do 10 simultaneous touches
                {
                    // Every active touch sets bit 0, the same bit as the left mouse button,
                    // whatever its finger. Ended and cancelled touches leave their slot invalid.
                    int bit = 1 << 0;
                    if(touch.phase != TouchPhase.Canceled && touch.phase != TouchPhase.Ended)
                    {
                        touchPositions[touch.fingerId] = touch.position;
                        positionValid[touch.fingerId] = true;
                        validButtons |= bit;
                    }
                }
            }       
        }
        
    	if(user != null)
    	{
            // The wait ends only in a frame with no buttons held. Until then, nothing reaches the
            // user.
            if(waitingToEnableUser && validButtons == 0)
                waitingToEnableUser = false;
            if(!waitingToEnableUser)
            {
                // Every slot is refreshed each frame, and slots without input are marked invalid.
                for(int i = 0; i < 10; i++)
                {
                    if(positionValid[i])
                        user.SetPosition(i, touchPositions[i]);
                    else
                        user.SetPositionValid(i, false);
                }
                user.UpdateButtons(validButtons);
            }
    	}
    }

}
