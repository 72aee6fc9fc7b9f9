/*
 * Writes one to four colors from FSM variables into a TDQuad on the target object, mapping the
 * extra colors onto quad slots according to the quad's current shading type. OnEnter applies them
 * once and finishes unless everyFrame is set, in which case OnUpdate reapplies them each frame so
 * animated variables keep reaching the component.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Tactile Fusion")]
    [Tooltip("Sets the color values of a TDQuad based component.")]
    public class SetTDQColor : FsmStateAction
    {
        [CheckForComponent(typeof (TDQuad))]
        [Tooltip("The GameObject that the TDQuad derived component is applied to.")]
        public FsmOwnerDefault gameObject;

        [Tooltip("Set the parameter value.")]
        [RequiredField]
        public FsmColor color;

        [Tooltip("Set the 2nd colour parameter value.")]
        public FsmColor color2;

        [Tooltip("Set the 3rd colour parameter value.")]
        public FsmColor color3;

        [Tooltip("Set the 4th colour parameter value.")]
        public FsmColor color4;

        [Tooltip("Repeat every frame. Useful if the value is animated.")]
        public bool everyFrame;

        public override void Reset()
        {
            gameObject = null;
            color = Color.black;
            // The extra colors default to None, so unless a designer assigns them the switch below
            // leaves their slots as QuadColors was built from the first color.
            color2 = new FsmColor {UseVariable = true};
            color3 = new FsmColor {UseVariable = true};
            color4 = new FsmColor {UseVariable = true};
            everyFrame = false;
        }

        public override void OnEnter()
        {
            DoSetColor();

            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            DoSetColor();
        }

        void DoSetColor()
        {
            // With no first color there is nothing to build the new set from, so the component is
            // left untouched.
            if (color.IsNone)
            {
                return;
            }

            var target = Fsm.GetOwnerDefaultTarget(gameObject);
            if (target == null)
            {
                return;
            }

            var tdq = target.GetComponent<TDQuad>();
            if (!tdq)
            {
                LogError("Missing TDQuad!");
                return;
            }

            // A fresh QuadColors is built from the first color on each call, and the case is
            // picked by the shading type currently on the component; e.g. with VerticalGradient
            // and color2 set to blue, slots 2 and 3 become blue while slot 0 keeps the first
            // color.
            var c = new TDQuad.QuadColors(color.Value);
            switch (tdq.Colors.shadingType)
            {
                case TDQuad.QuadColors.Types.SingleColor:
                    // Single color, no gradient
                    break;

                case TDQuad.QuadColors.Types.FourColors:
                    // upper left, upper right, lower left, lower right colors
                    if (!color2.IsNone)
                    {
                        c.colors[1] = color2.Value;
                    }
                    if (!color3.IsNone)
                    {
                        c.colors[2] = color3.Value;
                    }
                    if (!color4.IsNone)
                    {
                        c.colors[3] = color4.Value;
                    }
                    break;

                case TDQuad.QuadColors.Types.VerticalGradient:
                    // Shades from "colors[ 0 ]" on top to "colors[ 2 ]" on the bottom
                    if (!color2.IsNone)
                    {
                        // Both bottom slots get the second color so the gradient is the same
                        // across the width.
                        c.colors[2] = c.colors[3] = color2.Value;
                    }
                    break;


                case TDQuad.QuadColors.Types.HorizontalGradient:
                    // Shades from "colors[ 0 ]" on left to "colors[ 1 ]" on the right
                    if (!color2.IsNone)
                    {
                        // Both right-hand slots get the second color so the gradient is the same
                        // from top to bottom.
                        c.colors[1] = c.colors[3] = color2.Value;
                    }
                    break;
            }
            // The new set is assigned as a whole through the Colors property on each call.
            tdq.Colors = c;
        }
    }
}
