/*
 * Computes where a camera should sit and how large its orthographic size must be so the bike and
 * every object tagged "VisibleDuringRevs" are all on screen. OnEnter finds the Camera on the owner
 * or chosen object, which Process uses only as a gate, since the view size comes from the game
 * window. Process then writes both results into FSM variables, once or every frame.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Tactile Fusion")]
	public class CalculateRevingCamera : FsmStateAction
	{
		[RequiredField]
		public FsmOwnerDefault gameObject;
		public FsmGameObject bike;
		
		[RequiredField]
		[UIHint(UIHint.Variable)]
		public FsmVector3 storePosition;          // The default position to store.
		
		/// <summary>
		/// Fraction of screen height, measured from the top, where the bottom of the framed box
		/// lands; the top border is subtracted from it to get the height the box may fill.
		/// </summary>
		public FsmFloat topPercentOfScreen;
		public FsmFloat topBoarderOfScreen;
		public FsmFloat horizBoarderOfScreen;
		public FsmFloat sizeOfObjects;
		
		[RequiredField]
		[UIHint(UIHint.Variable)]
		public FsmFloat storeOrthoSize;
		
		[Tooltip("The orthographic size that will be used unless everything does not fit visibly within the camera in which case it will be altered.")]
		public FsmFloat suggestedOrthoSize;
		
		public bool everyFrame;
		
		private Camera camera;
		
		public override void Reset()
		{
			gameObject = null;
			storePosition = null;
			storeOrthoSize = null;
			suggestedOrthoSize = 5.0f;
			everyFrame = true;
			
			topPercentOfScreen = 0.55f;
			topBoarderOfScreen = 0.05f;
			horizBoarderOfScreen = 0.03f;
			sizeOfObjects = 1.0f;
		}
		
		public override void OnEnter()
		{
			
			GameObject go = (gameObject.OwnerOption == OwnerDefaultOption.UseOwner)
				            ? Owner
				            : gameObject.GameObject.Value;
			
			// Make sure there's a valid target camera.		
			camera = go.GetComponent<Camera>();
			
			Process();
			
			if (!everyFrame)
			{
				Finish();
			}
		}
		
		public override void OnUpdate()
		{
			Process();
		}
		
		void Process()
		{
			if (camera == null || storeOrthoSize == null || storePosition == null)			
			{
				return;
			}
			GameObject[] rideObjects = GameObject.FindGameObjectsWithTag("VisibleDuringRevs");
			
			float size = sizeOfObjects.Value;
			
			Bounds b = new Bounds(bike.Value.transform.position, new Vector3(size, size, 0));
			
			foreach(GameObject ridesObject in rideObjects)
			{
				Bounds b2 = new Bounds(ridesObject.transform.position, new Vector3(size, size, 0));
				b.Encapsulate(b2);
			}
			Vector2 cameraSize = UtilsGameWindow.Size;
			
			//First calculate size
			float ratio = Mathf.Abs(cameraSize.x/cameraSize.y);
			// The box height must fit in (top minus border) of the view height 2·ortho; with the
			// defaults 0.55 and 0.05, a box 2.2 units tall gives 2.2/(0.5·2) = 2.2.
			float ideal_ortho1 = b.size.y/((topPercentOfScreen.Value - topBoarderOfScreen.Value)*2.0f);
			// The width must fit in 2·ortho·(aspect minus border); at 16:9 (about 1.78) a box 7
			// units wide gives 7/(1.75·2) = 2.0.
			float ideal_ortho2 = b.size.x/((ratio - horizBoarderOfScreen.Value)*2.0f);
			
			float ortho = Mathf.Max(ideal_ortho1, ideal_ortho2);
			// The larger fit wins and the suggested size acts as a floor, so the view only ever
			// zooms out from it.
			ortho = Mathf.Max(ortho, suggestedOrthoSize.Value);
			
			
			storeOrthoSize.Value = ortho;
			
			Vector3 pos = b.center;
			pos.y -= b.size.y/2.0f;
			
			// Moving the centre by ortho·(2·top − 1) from the box bottom puts that bottom
			// topPercentOfScreen of the way down from the top edge.
			pos.y -= 2.0f*ortho*(0.5f-topPercentOfScreen.Value);
			
			storePosition.Value = pos;
		}
	}
}
