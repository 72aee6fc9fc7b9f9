/*
 * Lets the player pan the main game camera sideways by dragging and zoom it by pinching. A
 * released drag keeps moving as a damped throw, and the zoom eases back into its allowed limits.
 * The component starts disabled, and EnableScrollWorld finds the UIUser and the PlayMaker FSM
 * named MainCamera and registers the camera for input. OnDrag, OnDragUpdate and OnDragRelease turn
 * finger motion into a horizontal offset from the camera position captured at drag start. SetDelta
 * turns that offset into a ground point written to the FSM's UserTarget variable, while zoom is
 * applied to orthographicSize directly. Update carries on a throw and runs automatic zoom and pan
 * while the component is enabled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Update resizes this collider every frame to four times the orthographic size, twice the visible
/// height, so the drag surface covers the view at any zoom.
/// </summary>
[RequireComponent( typeof( BoxCollider ))]
public class TFScrollZoomWorld : MonoBehaviour
{
    public float distanceToBike = 0.9f;
    /// <summary>
    /// Lerp rate per second toward zero in DampenVelocity; a higher value stops a throw sooner.
    /// </summary>
    public float throwDampening = 2.0f;
    /// <summary>
    /// How far, in world units, the view may go past MinX or MaxX; SetDelta eases an overshoot of
    /// up to marginSize*marginDampening into at most this distance.
    /// </summary>
    public float marginSize = 10.0f;
    public float marginDampening = 2.0f;
    public Camera camera;

    /// <summary>
    /// World x to pan toward during auto scaling; float.MinValue means there is no pan target.
    /// </summary>
    private float autoScalePosition = float.MinValue;
    public float autoScaleDampening = 2.0f;
    public float targetDampening = 0.5f;
    /// <summary>
    /// Smooths pinch distances while a pinch settles, then the resulting orthographic sizes; four
    /// samples with ignoreLast 0 give a plain moving mean.
    /// </summary>
    private RollingAverageFloat scale = new RollingAverageFloat(4,0);

    /// <summary>
    /// Fixed-size ring buffer with a running total, so Add and Average cost the same at any sample
    /// count.
    /// </summary>
    private class RollingAverageFloat
    {
        int ignoreLast;
        float[] samples;
        float total;
        int index;

        /// <summary>
        /// ignoreLast must be below numSamples, otherwise Average divides by zero or by a negative
        /// count.
        /// </summary>
        public RollingAverageFloat(int numSamples, int ignoreLast)
        {
            this.ignoreLast = ignoreLast;
            samples = new float[numSamples];
            index = 0;
        }

        public int Count { get {
            return samples.Length;
        } }

        /// <summary>
        /// Filling every slot with v makes Average return v at once instead of ramping up from the
        /// zeros the array starts with.
        /// </summary>
        public void Start(float v)
        {
            for(int i=0;i<samples.Length;i++)
                samples[i]=v;

            total = v * samples.Length;
        }

        public float Average { get
        {
            return total / (samples.Length - ignoreLast);
        } }

        /// <summary>
        /// The slot's old value leaves the total and the value stored ignoreLast slots back enters
        /// it; with ignoreLast 0 that slot is index itself, so v enters. Example with four samples
        /// of 2: Add(6) makes the total 8-2+6=12 and Average 3.
        /// </summary>
        public void Add(float v)
        {
            total -= samples[index];
            samples[index] = v;

            int sub = index - ignoreLast;
            if (sub < 0)
            {
                // Wraps to the end of the buffer, e.g. index 1 with ignoreLast 2 reads slot 3.
                sub += samples.Length;
            }

            total += samples[sub];
            
            index++;
            if(index >= samples.Length)
                index = 0;
        }
    }

    /// <summary>
    /// Same ring-buffer scheme for vectors, used to smooth drag velocity.
    /// </summary>
    private class RollingAverageVector3
    {
        int ignoreLast;
        Vector3[] samples;
        Vector3 total;
        int index;

        public RollingAverageVector3(int numSamples, int ignoreLast)
        {
            this.ignoreLast = ignoreLast;
            samples = new Vector3[numSamples];
            index = 0;
        }

        public void Start(Vector3 v)
        {
            for(int i=0;i<samples.Length;i++)
                samples[i]=v;

            total = v * samples.Length;
        }

        public Vector3 Average { get
        {
            return total / (samples.Length - ignoreLast);
        } }

        public void Add(Vector3 v)
        {
            total -= samples[index];
            samples[index] = v;

            int sub = index - ignoreLast;
            if (sub < 0)
            {
                sub += samples.Length;
            }

            total += samples[sub];

            index++;
            if(index >= samples.Length)
                index = 0;
        }
        
    }

    /// <summary>
    /// Four velocity samples with ignoreLast 2, so Average divides the total by 2.
    /// </summary>
    private RollingAverageVector3 velocityRolling = new RollingAverageVector3(4,2);
    /// <summary>
    /// Setting 0 also cancels automatic zoom and any pending pan target.
    /// </summary>
    public float AutoScaleTarget
    {
        get { return autoScaleTarget; }
        set { autoScaleTarget = value;
        if(value == 0.0f) {
            autoScale=false;
            autoScalePosition = float.MinValue;
            }
        }
    }

    private Vector3 dragStartPoint;
    private Vector3 dragStartOtherPoint;
    private Vector3 dragStartOutControl;
    private Vector3 dragStartInControl;
    private UIUser user;
    /// <summary>
    /// Found by name in EnableScrollWorld; receives StartUserScrollZoom events and supplies the
    /// UserTarget variable and the JumpArea and TargetArea objects.
    /// </summary>
    private PlayMakerFSM cameraStateMachine;
	// Use this for initialization
	void Start () {
        // disable on startup
        this.enabled = false;

    }

    /// <summary>
    /// Fetched in EnableScrollWorld, which also turns the component on, so Update only runs after
    /// it is set.
    /// </summary>
    private BoxCollider boxCollider;

    private Vector3 startDragPos;
    /// <summary>
    /// Camera position at drag start; every drag offset and auto pan is measured from it.
    /// </summary>
    private Vector3 startCameraPos;
    /// <summary>
    /// Offset last passed to SetDelta; velocity is derived from its change, and during a throw the
    /// velocity is added to it.
    /// </summary>
    private Vector3 lastDelta;
    private Vector3 velocity;
    /// <summary>
    /// True after a release until DampenVelocity brings velocity below its threshold.
    /// </summary>
    private bool thrown = false;

    /// <summary>
    /// Layers the downward ray in SetDelta can hit when finding the ground under the new view
    /// center.
    /// </summary>
    public LayerMask layerMask;
    // Update is called once per frame
	void Update () {

        // A zero deltaTime, as when time is paused, would make SetDelta divide by zero when
        // deriving velocity, so the frame is skipped.
        if(Time.deltaTime == 0.0f)
            return;

        // make it big...
        boxCollider.size = new Vector3( camera.orthographicSize *4.0f, camera.orthographicSize*4.0f, 0.1f);

        if (thrown)
        {
            if (DampenVelocity(Time.deltaTime))
            {
                thrown = false;
                ConsiderFinishingAction();
            }
            // Extends the last offset by one frame of velocity; SetDelta then derives velocity
            // from this step, which gives back the damped value.
            SetDelta(lastDelta + velocity * Time.deltaTime);
        }

        if (autoScale)
        {
            bool stillAutoScaling = true;
            // Sizes left outside minSize..maxSize by a pinch are eased back with Lerp at t =
            // deltaTime*autoScaleDampening, then snapped once within 0.02 so the ease ends.
            if (this.camera.orthographicSize < this.minSize)
            {
                this.camera.orthographicSize = Mathf.Lerp(this.camera.orthographicSize, this.minSize, Time.deltaTime * this.autoScaleDampening);
                if (this.minSize - this.camera.orthographicSize < 0.02f)
                    this.camera.orthographicSize = this.minSize;
            }
            else if (this.camera.orthographicSize > this.maxSize)
            {
                this.camera.orthographicSize = Mathf.Lerp(this.camera.orthographicSize, this.maxSize, Time.deltaTime * this.autoScaleDampening);
                if (this.camera.orthographicSize - this.maxSize < 0.02f)
                    this.camera.orthographicSize = this.maxSize;
            }
            else
                stillAutoScaling = false;

            // An explicit target size eases at targetDampening and is cleared on arrival, which
            // lets stillAutoScaling drop on a later frame.
            if (autoScaleTarget != 0.0f)
            {
                this.camera.orthographicSize = Mathf.Lerp(this.camera.orthographicSize, autoScaleTarget, Time.deltaTime * this.targetDampening);
                if (Mathf.Abs(this.camera.orthographicSize - autoScaleTarget) < 0.02f)
                {
                    this.camera.orthographicSize = autoScaleTarget;
                    autoScaleTarget = 0.0f;
                }

                stillAutoScaling = true;
            }

            // Pans from the current target x toward autoScalePosition, both measured from
            // startCameraPos.x; negating newTarget makes SetDelta place the view at
            // startCameraPos.x + newTarget. Without vectorVar the pan starts from
            // startCameraPos.x.
            if (autoScalePosition != float.MinValue)
            {
                float startPos = 0.0f;
                if ( vectorVar != null )
                    startPos = vectorVar.Value.x - startCameraPos.x;
                float endPos = autoScalePosition - startCameraPos.x;
                float newTarget = Mathf.Lerp( startPos, endPos, Time.deltaTime * targetDampening* 2.0f);

                // The pan ends once a frame's step is under 0.02 units.
                if ( Mathf.Abs( newTarget - startPos ) < 0.02f )
                {
                    autoScalePosition = float.MinValue;
                }

                // Target the new position
                SetDelta(new Vector3(-newTarget,0.0f, 0.0f));
                stillAutoScaling = true;

            }
            // autoScale stays on until none of the clauses above applied this frame.
            if (!stillAutoScaling)
            {
                Debug.Log("AutoScroll stop.");
                autoScale = false;
            }
        }
	}

    /// <summary>
    /// Returns true when the throw has ended; the threshold 400/(1000*1000) is 0.0004 on the
    /// squared magnitude, a speed below 0.02 units per second.
    /// </summary>
    private bool DampenVelocity(float deltaTime)
    {
        if (deltaTime == 0.0f)
            return false;
        velocity = Vector3.Lerp(velocity, Vector3.zero, deltaTime * throwDampening);

        if (velocity.sqrMagnitude < 400 / (1000.0f * 1000.0f))
        {
            velocity = Vector3.zero;
            return true;
        }
        return false;
    }

    /// <summary>
    /// A new touch cancels any throw and automatic zoom before the drag begins.
    /// </summary>
    private void OnPress(UIUser user)
    {
        thrown = false;
        autoScale = false;
        user.StartDrag();
    }
    
    /// <summary>
    /// Tracks whether the camera is registered with the UIUser, so EnableScrollWorld and OnDestroy
    /// add and remove it at most once each.
    /// </summary>
    private bool enabledScrollWorld = false;
    
    /// <summary>
    /// Returns null when the FSM has no GameObject variable of that name.
    /// </summary>
    public GameObject GetObjectFromFSM(string varName)
    {
        HutongGames.PlayMaker.FsmGameObject var = cameraStateMachine.FsmVariables.GetFsmGameObject( varName );
        if ( var != null )
            return var.Value;
        return null;
    }

    bool IsRampFullyVisible() {
        return true;
    }

    /// <summary>
    /// Makes the same UI changes as a user drag, hiding the rev display and showing the
    /// FEBackToSteve control, before any automatic framing.
    /// </summary>
    public void AutoDragToRampAdjust() {
        thrown = false;
        UtilsMonoSceneSingleton<TFGameMgr>.Instance.RevCounter.HideRevs(true, 0.0f);
        UtilsMonoSceneSingleton<FEBackToSteve>.Instance.ShowHide(true);

        if (IsRampFullyVisible())
            return;

        cameraStateMachine.SendEvent("StartUserScrollZoom");

        // Zoom out/in to fully show area
        GameObject a = GetObjectFromFSM("JumpArea");
        GameObject b = GetObjectFromFSM("TargetArea");
        // Half the x distance between the two areas becomes the target orthographic size, and the
        // midpoint of their x positions becomes the pan target.
        autoScaleTarget = Mathf.Abs((a.transform.position.x - b.transform.position.x) * 0.5f);
        autoScalePosition = (a.transform.position.x + b.transform.position.x) * 0.5f;
        
        // Clearing scaling keeps DoScaling from treating this as a pinch in progress.
        autoScale = true;
        scaling = false;

    }

    /// <summary>
    /// Called when a drag begins; ignored while the component is disabled, so drags only act after
    /// EnableScrollWorld(true).
    /// </summary>
    public void OnDrag(UIUser user)
    {
        if (!this.enabled)
        {
            return;
        }

        thrown = false;

        UtilsMonoSceneSingleton<TFGameMgr>.Instance.RevCounter.HideRevs(true, 0.0f);
        (UtilsMonoSceneSingleton<FEBackToSteve>.Instance).ShowHide(true);

        // The rev hint is shown only when the current level does not let the ramp angle be
        // changed.
        if (!UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.alterRampAngle)
            UtilsMonoSceneSingleton<TFGameMgr>.Instance.Angles.ShowRevHint();

        cameraStateMachine.SendEvent( "StartUserScrollZoom" );
        user.Dragging = true;

        // Captures the drag base from OverDetails before DoScaling decides whether two touches
        // make this a pinch.
        this.StartDragPosition(true);
        if ( !IsRampFullyVisible() ) {
            // Zoom out/in to fully show area
            GameObject a = GetObjectFromFSM("JumpArea");
            GameObject b = GetObjectFromFSM("TargetArea");
            autoScaleTarget = Mathf.Abs((a.transform.position.x - b.transform.position.x) * 0.5f);
            autoScale = true;
        }
        scaling = false;

        // With scaling reset, DoScaling checks touches 0 and 1 again and starts a pinch if both
        // are valid.
        DoScaling();
    }

    /// <summary>
    /// Rebases the drag by clearing offset and velocity and recording the camera position and touch
    /// point that later offsets are measured from. At a drag start the point comes from
    /// OverDetails; when a pinch ends mid-drag it comes from HoverDetails, so the remaining finger
    /// keeps panning without a jump.
    /// </summary>
    private void StartDragPosition(bool startOfDrag)
    {
        lastDelta = velocity = Vector3.zero;
        velocityRolling.Start(lastDelta);
        startCameraPos = this.camera.transform.position;
        if ( !startOfDrag )
            startDrag = user.HoverDetails.position;
        else
            startDrag = user.OverDetails.position;
    }

    private Vector2 startDrag;

    /// <summary>
    /// Returns whether a two-finger pinch is active. On the first frame both touches are valid it
    /// records their distance, raised to at least 1, and clears any auto target.
    /// </summary>
    private bool DoScaling()
    {
        if (!scaling)
        {
            scaling = user.GetPositionValid(1) && user.GetPositionValid(0);
            if (scaling)
            {
                autoScaleTarget = 0.0f;
                autoScalePosition = float.MinValue;
                // The next three distance samples, at waitForZoom 2, 1 and 0, are averaged with
                // the start distance to settle the reference; after that the buffer is refilled
                // with startSize and smooths sizes instead.
                waitForZoom = 2;
                startDistance = Vector3.Distance(user.GetPosition(0), user.GetPosition(1));
                startDistance = Mathf.Max(1.0f, startDistance);
                scale.Start(startDistance);
            }
            // Refreshed every frame until a pinch starts, so the pinch scales from the size at
            // that moment.
            startSize = this.camera.orthographicSize;
        }
        if (scaling)
        {
            if ( user.GetPositionValid(1) && user.GetPositionValid(0) )
            {
                float dist = Vector3.Distance( user.GetPosition(0), user.GetPosition(1) );
                
                Debug.Log( "dist="+dist + " " + user.GetPosition(0) +" " + user.GetPosition(1) );
                
                if (waitForZoom >= 0)
                {
                    scale.Add(dist);
                    if ( waitForZoom == 0 ) {
                        startDistance = scale.Average;
                        scale.Start(startSize);
                    }
                    waitForZoom--;
                }
                else
                {
                    // Size is inversely proportional to finger spread: doubling the distance from
                    // size 10 gives 5. The result is clamped to
                    // minDuringDragSize..maxDuringDragSize, 5..35 by default, and averaged over
                    // four frames.
                    float ratio = dist / startDistance;
                    
                    float Size = startSize / ratio;
                    
                    Size= Mathf.Min(maxDuringDragSize, Size );
                    Size= Mathf.Max(minDuringDragSize, Size );
                    
                    scale.Add(Size);
                    
                    this.camera.orthographicSize = scale.Average;
                }
            }
            else
            {
                // Losing a touch ends the pinch and rebases the pan on the remaining finger.
                FinishScaling();
                StartDragPosition(false);
            }
                
        }
        
        return scaling;
    }
    
    public void OnDragUpdate(UIUser user)
    {
        if (!this.DoScaling())
        {
            // The x distance in world units between screen points one pixel apart converts pixel
            // drag distance to world distance.
            Vector3 start = this.camera.ScreenToWorldPoint( Vector3.zero);
            Vector3 pos = new Vector3( 1, 0, 0);
            Vector3 end = this.camera.ScreenToWorldPoint( pos);
            float widthOnScreen = end.x - start.x;

            // Only x is converted, and SetDelta uses only delta.x for the view position.
            Vector3 delta = user.Position - startDrag;

            delta.x *= widthOnScreen;
            
            this.SetDelta(delta);
        }
        else
        {
            // Repeating the last offset holds the pan still during a pinch, and the velocity
            // derived from it is zero.
            SetDelta(lastDelta);
        }
    }

    /// <summary>
    /// Turns an offset into a view center at startCameraPos.x - delta.x, kept within MinX..MaxX
    /// plus a soft margin and then dropped onto the ground by a ray. The result goes to the FSM's
    /// UserTarget, and velocity is derived from the change since the last call.
    /// </summary>
    private void SetDelta(Vector3 delta) {

        if(Time.deltaTime == 0.0f)
            return;

        // Horizontal half-width of the view, since orthographic size is half the height.
        float cameraHalfWidth = camera.aspect * camera.orthographicSize;
        float startX = TFGameMgr.Instance.MinX;
        float endX = TFGameMgr.Instance.MaxX;

        Vector3 rampCenter = startCameraPos;
        // Height used when the ray below hits nothing.
        rampCenter.y = 100.0f;
        velocity = (delta-lastDelta)/ Time.deltaTime;
        velocityRolling.Add(velocity);
        lastDelta= delta;
        float xPos = rampCenter.x - delta.x;

        // Overshoot past MinX is eased: with marginSize 10 and marginDampening 2, an overshoot of
        // 10 maps to sin(0.5*π/2)*10 ≈ 7.07 past the edge, and anything above 20 is held at 10
        // past.
        if (xPos - cameraHalfWidth < startX)
        {
            xPos -= cameraHalfWidth;
            
            
            xPos = (startX - xPos);
            if (xPos > marginSize*marginDampening)
                xPos = startX - marginSize;
            else
            {
                xPos /= (marginSize*marginDampening);
                xPos = Mathf.Sin(xPos * Mathf.PI/2.0f);
                
                xPos *= marginSize;
                xPos =  startX - xPos;
            }

            xPos += cameraHalfWidth;
        }
        else if(xPos + cameraHalfWidth > endX) {
            // Same easing mirrored for the right edge, measured on the view's right side.
            xPos += cameraHalfWidth;
            xPos -= endX;
            
            if (xPos > marginSize*marginDampening)
                xPos = endX + marginSize;
            else
            {
                xPos /= (marginSize*marginDampening);
                xPos = Mathf.Sin(xPos * Mathf.PI/2.0f);
                xPos *= marginSize;
                xPos =  endX + xPos;
            }
            
            xPos -= cameraHalfWidth;
        }


        rampCenter.x = xPos;
        RaycastHit hit;
        // Casts from y 1000 straight down, so the target sits on whatever layerMask surface lies
        // under the new center.
        Vector3 up = new Vector3(xPos, 1000, 0);
        if(Physics.Raycast( up, new Vector3(0,-1,0), out hit, Mathf.Infinity, layerMask))
        {
            rampCenter = hit.point;
        }

        if ( vectorVar != null )
            vectorVar.Value = rampCenter;
    }

    /// <summary>
    /// The MainCamera FSM's UserTarget; null when that FSM was not found, in which case SetDelta
    /// writes nothing.
    /// </summary>
    private HutongGames.PlayMaker.FsmVector3 vectorVar;

    /// <summary>
    /// Starts a throw with the smoothed velocity rather than the last frame's, and lets
    /// FinishScaling flag an out-of-range zoom for Update to ease back.
    /// </summary>
    public void OnDragRelease(UIUser user)
    {
        thrown = true;
        FinishScaling();
        velocity = velocityRolling.Average;
    }

    /// <summary>
    /// Limits applied after a pinch; during a pinch minDuringDragSize..maxDuringDragSize apply, so
    /// zooming out to 35 springs back to 30.
    /// </summary>
    public float maxSize = 30.0f;
    public float minSize = 5.0f;
    public float minDuringDragSize = 5.0f;
    public float maxDuringDragSize = 35.0f;
    private float autoScaleTarget;
    private bool autoScale;
    /// <summary>
    /// Counts the settling samples left before a pinch starts scaling; negative once scaling is
    /// live.
    /// </summary>
    private int waitForZoom;

    private bool scaling = false;
    private float startDistance;
    private float startSize;

    void FinishScaling()
    {
        // check if we're too zoomed :-)
        
        if(scaling) {
            scaling = false;
            autoScale = (this.camera.orthographicSize > this.maxSize || this.camera.orthographicSize < this.minSize);
        }
    }

    private void ConsiderFinishingAction()
    {
    }

    public void OnDrop(UIUser user)
    {
        OnDragRelease(user);
    }
    
    /// <summary>
    /// Disabling always clears pending auto targets but unregisters the camera only if it was
    /// registered. Enabling runs once until the next disable: it registers the camera with UIUser,
    /// limits UIUser input to the GUI, GUI2 and MainGameCamera_UInput layers, and looks up the
    /// MainCamera FSM and its UserTarget variable.
    /// </summary>
    public void EnableScrollWorld(bool enable)
    {
        this.enabled = enable;
        if (!enable)
        {
            autoScaleTarget = 0.0f;
            autoScalePosition = float.MinValue;
            if (!enabledScrollWorld)
                return;
            if (user && camera)
                user.Cameras.Remove(camera);
            
            enabledScrollWorld = false;
        }
        else
        {

            if (enabledScrollWorld)
                return;

            boxCollider = this.gameObject.GetComponent<BoxCollider>();

            user = GameObject.FindObjectOfType(typeof(UIUser)) as UIUser;

            if (user && camera)
            {

                user.Cameras.Add(camera);
                user.LayerMask  = ( 1 << LayerMask.NameToLayer("GUI")) | ( 1 << LayerMask.NameToLayer("GUI2")) | (1 << LayerMask.NameToLayer("MainGameCamera_UInput"));
            }

            foreach( UnityEngine.Object obj in  GameObject.FindObjectsOfType(typeof(PlayMakerFSM))) {
                PlayMakerFSM fsm = obj as PlayMakerFSM;
                // The first FSM whose name matches is used.
                if ( fsm.FsmName.CompareTo( "MainCamera" ) == 0 ) {
                    cameraStateMachine = fsm;
                    break;
                }
            }

            if ( cameraStateMachine == null ) {
                Debug.LogError( "Could not find MainCamera FSM" );
            }
            else
                vectorVar = cameraStateMachine.FsmVariables.GetFsmVector3( "UserTarget" );
            enabledScrollWorld = true;
        }
    }

    /// <summary>
    /// Unregisters the camera so the UIUser no longer holds it once this object is gone.
    /// </summary>
    void OnDestroy()
    {
        if (enabledScrollWorld)
        {
            
            if (user && camera)
                user.Cameras.Remove(camera);
            
            enabledScrollWorld = false;
        }
    }
}
