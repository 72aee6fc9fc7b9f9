/*
 * Places destPos where sourcePos appears on another camera's screen by projecting the source's
 * world position to screen space with one camera and back into the world with the other. Both
 * Camera components are cached between frames, and by default the transfer repeats every frame.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Tactile Fusion")]
    public class SwitchCamerascreenSpace : FsmStateAction
    {
        [RequiredField]
        [ObjectType(typeof (Camera))]
        public FsmOwnerDefault fromCamera;
        
        [RequiredField]
        [ObjectType(typeof (Camera))]
        [UIHint(UIHint.Variable)]
        public FsmGameObject toCamera;


        [RequiredField]
        public FsmGameObject sourcePos;

        [RequiredField]
        public FsmGameObject destPos;


        public bool everyFrame;


        private Camera fromCam;
        private Camera toCam;

        public override void Reset()
        {
            fromCamera = null;
            toCamera = null;
            sourcePos = null;
            
            destPos = null;
            
            everyFrame = true;

            fromCam = null;
            toCam = null;
        }

        public override void OnEnter()
        {
            DoTransfer();

            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            DoTransfer();
        }

        void DoTransfer()
        {
            var fgO = fromCamera.OwnerOption == OwnerDefaultOption.UseOwner ? Owner : fromCamera.GameObject.Value;

            // The cache is refreshed only when it is empty or points at another object, avoiding a
            // GetComponent call each frame.
            if (fromCam == null || fgO != fromCam.gameObject)
                fromCam = fgO != null ? fgO.GetComponent<Camera>() : null;

            var tgO = toCamera.Value;

            if (toCam == null || tgO != toCam.gameObject)
                toCam = tgO != null ? tgO.GetComponent<Camera>() : null;

            if (toCam == null || fromCam == null)
                return;


            // The screen point's z is the distance in front of fromCam, and ScreenToWorldPoint
            // reuses it as distance in front of toCam; e.g. a source 10 units ahead of fromCam
            // lands 10 units ahead of toCam.
            var srcOnScreen = fromCam.WorldToScreenPoint(sourcePos.Value.transform.position);
            destPos.Value.transform.position = toCam.ScreenToWorldPoint(srcOnScreen);
        }
    }
}
