using UnityEngine;

public class TFReplay : MonoBehaviour
{
	// Maximum number of entries to record for the replay a tiny bit more than a 6 min ride
	public static int maxEntries = 2100;
	
	Vector2[] positions = new Vector2[maxEntries];
	
	public GameObject trackObject;
	
	private int curRecordPosition;
	
	void Start ()
	{
		if( cameraFsm != null )
		{
			cameraTarget = cameraFsm.FsmVariables.GetFsmGameObject("Bike");
			if (cameraTarget != null) trackObject = cameraTarget.Value;
		}
   }
	
	/// <summary>
	/// Hands the current buffer to the caller and records into the given one from now on; numPoints
	/// is not reset.
	/// </summary>
	public Vector2[] SwapPositions(Vector2[] newArray)
	{
		Vector2[] tmp = this.positions;
		this.positions = newArray;
		return tmp;
	}
	
	public int numPoints { get { return curRecordPosition; } }
	
	public Vector2[] Positions { get { return positions; } }
	
	public void StartRecording()
	{
		curRecordPosition = 0; // start at the BEGINNING
	}
	
	public void Record()
	{
		// Stops one short of the array, so at most maxEntries - 1 positions are kept and later
		// calls are ignored.
		if(curRecordPosition < maxEntries - 1)
		{
			if (cameraTarget != null) trackObject = cameraTarget.Value;
			
			// The Vector3 position is stored as Vector2, so Z is dropped.
			positions[curRecordPosition++] = trackObject.transform.position;
		}
	}
	
	private HutongGames.PlayMaker.FsmGameObject cameraTarget;
	public PlayMakerFSM cameraFsm;
}
