/*
 * Lays out a stunt tutorial overlay: it fits touch areas and finger hint markers into given screen
 * rectangles, sets the tutorial text and asks a PlayMaker state machine to show it. The show
 * request goes out on the next Update through showNextFrame, and the rotation layout also sends it
 * at once. Hide starts the fade-out, and Update disables the scene only once the
 * TransitionFinished FSM variable reports true.
 */
using UnityEngine;
using HutongGames.PlayMaker;


public class TFStuntHUD : MonoBehaviour
{

	/// <summary>
	/// Inset applied to every edge of a given area, so width and height each shrink by twice this.
	/// </summary>
	private const float borderSize = 80.0f;
	/// <summary>
	/// Distance that finger hint markers are kept in from the inset edges.
	/// </summary>
	private const float fingerSpace = 250.0f;

	public TDQStretch stuntArea;
	public TDQStretch leftRotationArea;
	public TDQStretch rightRotationArea;
	public Transform stuntAreaTrans;
	public Transform leftRotationAreaTrans;
	public Transform rightRotationAreaTrans;
	public Transform arrowPivot;
	public Transform fingerStartPos;
	public Transform fingerEndPos;
	public Transform fingerTapPos;
	public Transform stuntText;
	public Transform continueText;

	public PlayMakerFSM playMaker;
	public UtilsScene scene;
    private bool showNextFrame;

    private CCText stuntMsgText = null;
    private bool waitingForFadeOut = false;
    private FsmBool transitionFinished;
    public PlayMakerFSM fsm = null;
    
    // Use this for initialization
    void Start()
    {
        fsm = gameObject.GetComponent<PlayMakerFSM>();
        // This variable comes from the PlayMakerFSM on this GameObject, which need not be the
        // playMaker component that events are sent to.
        transitionFinished = fsm.FsmVariables.GetFsmBool("TransitionFinished");
        // Starting true makes the first Update send the show event.
        showNextFrame = true;
        waitingForFadeOut = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (showNextFrame)
        {
            playMaker.SendEvent("GameMgrshowStuntHUD");
            showNextFrame = false;
        }

        if (waitingForFadeOut && transitionFinished.Value == true)
        {
            // The scene is disabled only after the fade-out finishes; both Display methods
            // re-enable it.
            scene.RecursivelyDisable();
            waitingForFadeOut = false;
        }
    }

    private void SetStuntArea(TDQStretch tdqArea, Transform touchArea, Rect area, bool isTap, bool startTopLeft, bool isForRotation, TFBikeRotation.RotationType rotationType)
    {
        Vector3     vec = Vector3.zero;
        Vector3     vec2 = Vector3.zero;
        Quaternion  quat = Quaternion.identity;

        bool        isPortrait;
        float       xPos;
        float       yPos;
        float       width;
        float       height;

        // An area taller than wide leaves the arrow unrotated and takes the vertical swipe branch
        // below; otherwise, including a square area, the arrow turns 90 degrees and swipes run
        // horizontally.
        if (area.height > area.width)
        {
            isPortrait = false;
            quat.eulerAngles = new Vector3(0, 0, 0);
        }
        else
        {
            isPortrait = true;
            quat.eulerAngles = new Vector3(0, 0, 90);
        }

        arrowPivot.rotation = quat;

        xPos = area.xMin;
        yPos = area.yMin;
        width = area.width;
        height = area.height;

        xPos += borderSize;
        width -= borderSize * 2.0f;

        // Positions run downward from yMin, so the top edge moves down by the border; area
        // (0,0,1000,600) becomes position (80,-80) and size (840,440).
        yPos -= borderSize;
        height -= borderSize * 2.0f;

        Vector3 pos = new Vector3(xPos, yPos, touchArea.position.z);
        Vector2 size = new Vector2(width, height);

        touchArea.position = pos;
        tdqArea.Size = size;


        FsmBool isSwipe = playMaker.FsmVariables.GetFsmBool("isSwipe");
        isSwipe.Value = !isTap;

        if (isTap)
        {
            vec.Set(vec.x, vec.y, fingerTapPos.position.z);
            // The tap marker sits at the centre of the inset area, (500,-300) in the example
            // above.
            vec.x = xPos + width / 2.0f;
            vec.y = yPos - height / 2.0f;
            fingerTapPos.position = vec;
        }
        else if (isForRotation)
        {
            vec.Set(fingerStartPos.position.x, fingerStartPos.position.y, fingerStartPos.position.z);
            vec2.Set(fingerEndPos.position.x, fingerEndPos.position.y, fingerEndPos.position.z);

            // Rotation hints always form a vertical swipe in the left column of the area, whatever
            // startTopLeft and the orientation are.
            vec.x = xPos;
            vec.x += fingerSpace;

            vec2.x = xPos;
            vec2.x += fingerSpace;

            vec.y = yPos;
            vec.y -= fingerSpace;
            vec2.y = yPos - height;
            vec2.y += fingerSpace;

            fingerStartPos.position = vec;
            fingerEndPos.position = vec2;
        }
        else if (isPortrait)
        {
            // Resetting local positions puts both markers on their parent, so the coordinate not
            // set below comes from the parent.
            fingerStartPos.localPosition = Vector3.zero;
            fingerEndPos.localPosition = Vector3.zero;

            vec.Set(fingerStartPos.position.x, fingerStartPos.position.y, fingerStartPos.position.z);
            vec2.Set(fingerEndPos.position.x, fingerEndPos.position.y, fingerEndPos.position.z);

            // Horizontal swipe from 250 in from the left edge to 250 in from the right, x 330 to
            // 670 in the example.
            vec.x = xPos;
            vec.x += fingerSpace;
            vec2.x = xPos + width;
            vec2.x -= fingerSpace;
            
            
            if (startTopLeft)  // starts at top left
            {
                fingerStartPos.position = vec;
                fingerEndPos.position = vec2;
            }
            else               // starts at bottom right
            {
                fingerStartPos.position = vec2;
                fingerEndPos.position = vec;
            }
        }
        else
        {
            fingerStartPos.localPosition = Vector3.zero;
            fingerEndPos.localPosition = Vector3.zero;

            vec.Set(fingerStartPos.position.x, fingerStartPos.position.y, fingerStartPos.position.z);
            vec2.Set(fingerEndPos.position.x, fingerEndPos.position.y, fingerEndPos.position.z);

            // Vertical swipe from 250 below the inset top to 250 above the inset bottom.
            vec.y = yPos;
            vec.y -= fingerSpace;
            vec2.y = yPos - height;
            vec2.y += fingerSpace;

            if (startTopLeft)  // starts at top left
            {
                fingerStartPos.position = vec;
                fingerEndPos.position = vec2;
            }
            else               // starts at bottom right
            {
                fingerStartPos.position = vec2;
                fingerEndPos.position = vec;
            }
        }
    }

    public void DisplayRotationHud(Rect leftArea, Rect rightArea, bool startTopLeftLeft, bool startTopLeftRight, string tutorialText, TFBikeRotation.RotationType type)
    {
        // Both calls move the same arrow and finger markers, so the area set up second decides
        // where they end up: the right area for none, the left one otherwise.
        if (type == TFBikeRotation.RotationType.none)
        {
            SetStuntArea(leftRotationArea, leftRotationAreaTrans, leftArea, false, startTopLeftLeft, true, type);
            SetStuntArea(rightRotationArea, rightRotationAreaTrans, rightArea, false, startTopLeftRight, true, type);
        } else {
            SetStuntArea(rightRotationArea, rightRotationAreaTrans, rightArea, false, startTopLeftRight, true, type);
            SetStuntArea(leftRotationArea, leftRotationAreaTrans, leftArea, false, startTopLeftLeft, true, type);
        }
 

        // Undoes the RecursivelyDisable done after a previous Hide.
        scene.RenableRecursivelyDisabledGameObjects();

        MeshRenderer billBoard = continueText.GetComponent<MeshRenderer>();
        MeshRenderer field = stuntText.GetComponent<MeshRenderer>();

        billBoard.enabled = false;
        field.enabled = true;

        // The CCText is looked up once and cached for later calls.
        if (stuntMsgText == null)
        {
            stuntMsgText = stuntText.GetComponent<CCText>();
        }

        stuntMsgText.Text = tutorialText;

        // Only the two rotation touch areas stay active; the single stunt area is switched off.
        leftRotationArea.enabled = true;
        rightRotationArea.enabled = true;
        stuntArea.enabled = false;

        showNextFrame = true;
        // Sent now and again on the next Update, because showNextFrame is also set.
        playMaker.SendEvent("GameMgrshowStuntHUD");
    }

	/// <summary>
	/// Unlike the rotation layout, this sends no event itself; the show event goes out on the next
	/// Update.
	/// </summary>
	public void DisplayStuntHud(Rect area, bool isTap, bool startTopLeft, string tutorialText)
	{
        SetStuntArea(stuntArea, stuntAreaTrans, area, isTap, startTopLeft,false, TFBikeRotation.RotationType.none);

        scene.RenableRecursivelyDisabledGameObjects();

        MeshRenderer billBoard = continueText.GetComponent<MeshRenderer>();
        MeshRenderer field = stuntText.GetComponent<MeshRenderer>();

        billBoard.enabled = false;
        field.enabled = true;

        if (stuntMsgText == null)
        {
            stuntMsgText = stuntText.GetComponent<CCText>();
        }

        stuntMsgText.Text = tutorialText;

        leftRotationArea.enabled = false;
        rightRotationArea.enabled = false;
        stuntArea.enabled = true;
        showNextFrame = true;
	}

	public void Hide()
	{
        playMaker.SendEvent("GameMgrhideStuntHUD");
        // Update polls TransitionFinished until it is true, then disables the scene.
        waitingForFadeOut = true;
	}

    public bool TransitionOutFinished()
    {
        // Reads the same FSM variable that Update polls after Hide.
        return transitionFinished.Value;
    }

}
