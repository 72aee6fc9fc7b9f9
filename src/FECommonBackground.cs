/*
 * Drives the shared menu backdrop: a gradient stripes spline plus triangle splines, whose colours
 * blend between a loading palette and a normal palette, and whose horizontal offset and scale
 * follow screen transitions. SplashShown and SetCols blend the colours, where 0 is loading and 1
 * is normal. Start collects the triangles under triangleParent, so colours set before Start reach
 * only the stripes. TransitionOnWithScreen and TransitionOffWithScreen set a direction and take
 * the FEScreenTransition from the current history screen. LateUpdate then follows that screen's x
 * each frame, shrinks the stripes over the last quarter of the travel and hides them when an off
 * transition ends. ScaleOn instead grows the stripes from zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object=UnityEngine.Object;

[ExecuteInEditMode]

public class FECommonBackground : UtilsMonoSceneSingleton<FECommonBackground>
{
        public GameObject background;

        public RageSpline rootStripesRageSpline;

        private List<RageSpline> tris = new List<RageSpline>();

        public GameObject triangleParent;

        public Camera bgCamera;

        public Color32 NormalTop;
        public Color32 NormalBot;
        public Color32 NormalTri;

        public Color32 LoadingTop;
        public Color32 LoadingBot;
        public Color32 LoadingTri;

        public bool visible = true;

        private int FramesPassed;

        private static bool showingBackground = false;

        private float splashShown;
        /// <summary>
        /// 0 means idle, 1 means following a screen coming on and -1 means following one going off;
        /// LateUpdate does nothing while it is 0.
        /// </summary>
        private float transitionDir;
        private FEScreenTransition transition;

        /// <summary>
        /// The distance that LateUpdate's scale formula measures against; scale reaches abs /
        /// stripesRadius at the very end of the travel.
        /// </summary>
        public float stripesRadius = 4350;

        public float SplashShown
        {
                get
                {
                        return splashShown;
                }
                set
                {
                        // The same value is skipped; SetCols is what actually stores the new
                        // value.
                        if (value != splashShown)
                        {
                                SetCols(value);
                        }
                }
        }

        private void SetCols(float pos)
        {
                splashShown = pos;

                // Example: 0.5 gives colours halfway between the loading and normal palettes.
                Color32 top = Color32.Lerp(LoadingTop, NormalTop, splashShown);
                Color32 bot = Color32.Lerp(LoadingBot, NormalBot, splashShown);
                Color32 tri = Color32.Lerp(LoadingTri, NormalTri, splashShown);

                rootStripesRageSpline.fillColor1 = top;
                rootStripesRageSpline.fillColor2 = bot;
                rootStripesRageSpline.RefreshMesh();

                foreach (RageSpline t in tris)
                {
                        t.fillColor1 = tri;
                        t.outlineColor1 = tri;
                        t.RefreshMesh();
                }
        }

        public float StripesOffset
        {
                set
                {
                        // Changes only the world x position of the background object.
                        Vector3 pos = background.transform.position;

                        pos.x = value;

                        background.transform.position = pos;
                }
        }

        public float StripesScale
        {
                get
                {
                        return background.transform.localScale.x;
                }
                set
                {
                        // Scales uniformly; the getter reads back the x component only.
                        background.transform.localScale = Vector3.one * value;
                }
        }

        public override void Init()
        {
        }

        public void Start()
        {
                foreach (Transform tri in triangleParent.transform)
                {
                        RageSpline rageSpline = tri.GetComponent<RageSpline>();

                        if (rageSpline != null)
                        {
                                tris.Add(rageSpline);
                        }
                }

                SetCols(splashShown);
        }

        public bool stripesVisible
        {
                get
                {
                        return visible;
                }
                set
                {
                        background.SetActive(value);
                        visible = value;
                }
        }

        public void OnEnable()
        {
                // Colours start on the normal palette once the splash is closed, and on the
                // loading palette before that.
                SetCols(FirstScene.IsSplashClosed() ? 1 : 0);

                FECommonBackgroundSettings settings = FindObjectOfType(typeof(FECommonBackgroundSettings)) as FECommonBackgroundSettings;

                if (settings)
                {
                        visible = !settings.stripesVisibleStart;

                        stripesVisible = settings.stripesVisibleStart;
                }

                Application.targetFrameRate = 60;
        }

        public static void Show()
        {
                PlayMakerFSM.BroadcastEvent("GameMgrtransitionIn");
        }

        public static void Hide()
        {
                PlayMakerFSM.BroadcastEvent("GameMgrtransitionOut");
        }

        public void TransitionOffWithScreen()
        {
                if (UtilsMonoSingleton<UtilsHistory>.Instance.CurrentHistory() != null)
                {
                        transition = UtilsMonoSingleton<UtilsHistory>.Instance.CurrentHistory().GetComponent<FEScreenTransition>();
                }
                else
                {
                        transition = null;
                }

                transitionDir = -1;
        }

        public void TransitionOnWithScreen()
        {
                stripesVisible = true;

                StripesScale = 1;

                // Stripes already at x 0 need no transition, so tracking is switched off.
                if (background.transform.position.x == 0)
                {
                        transitionDir = 0;
                        transition = null;
                }
                else
                {
                        transition = UtilsMonoSingleton<UtilsHistory>.Instance.CurrentHistory().GetComponent<FEScreenTransition>();

                        transitionDir = 1;
                }
        }

        public void ScaleOn(System.Action<AbstractGoTween> onComplete = null)
        {
                transition = null;

                StripesOffset = 0;
                StripesScale = 0;
                stripesVisible = true;

                // The tween config drives StripesScale to 1 over 0.25 seconds, updated
                // independently of time scale, and hands onComplete through.
                Go.to(this, 0.25f, new GoTweenConfig()
                        .floatProp("StripesScale", 1, false)
                        .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
                        .onComplete(onComplete)
                );
        }

        public void LateUpdate()
        {
                if (transitionDir == 0)
                {
                        return;
                }

                float position = 0;
                float width = 0;

                // Without a transition component width stays 0. An on transition pins to 0 and an
                // off transition pins to width, which is also 0, so the checks below end the
                // transition in this same frame.
                if (transition)
                {
                        width = transition.Width;
                        position = transition.transform.position.x;
                }
                else if (transitionDir == 1)
                {
                        position = 0;
                }
                else
                {
                        position = width;
                }

                StripesOffset = position;

                float abs = Mathf.Abs(position);

                bool visibleNow = true;

                if (transitionDir == 1)
                {
                        // Coming on ends within one unit of zero, snapping to exactly 0; going off
                        // ends within one unit of the full width and hides the stripes.
                        if (abs < 1)
                        {
                                StripesOffset = 0;
                                transitionDir = 0;

                                transition = null;
                        }
                }
                else if (abs >= width - 1)
                {
                        transitionDir = 0;
                        transition = null;

                        visibleNow = false;
                }

                // Example: width 2000, radius 4000, abs 1750 gives part 0.5, diff (4000 - 1750) *
                // 0.5 = 1125 and scale 1 - 1125 / 4000, about 0.72. At abs 2000 the scale is 2000
                // / 4000 = 0.5.
                if (abs > width * 0.75f)
                {
                        float partToUse = (abs - width * 0.75f) / (width * 0.25f);

                        float diff = stripesRadius - abs;

                        diff *= partToUse;

                        float amount = 1 - (diff / stripesRadius);

                        StripesScale = amount;
                }
                else
                {
                        StripesScale = 1;
                }

                // Applied last, so a finished off transition hides the stripes and any other frame
                // keeps them shown.
                stripesVisible = visibleNow;
        }
}
