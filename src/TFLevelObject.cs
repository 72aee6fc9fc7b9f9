/*
 * Base for level pieces that create GameObjects under a parent. Subclasses fill the protected
 * obstacles array in the abstract CreateAndSetUpGameObjects. Reset and OnDestroy destroy whatever
 * that array holds, and Reset then builds the pieces again.
 */
using UnityEngine;

public abstract class TFLevelObject : MonoBehaviour
{
	protected GameObject[] obstacles;
	protected int componentIdx;
	
	public GameObject[] AddedObjects
	{
		get{ return obstacles; }
	}
	
	public GameObject[] Obstacles
	{
		get{ return obstacles; }
	}
	
	public void CreateAndSetUpGameObjects( Transform parentTransform, float widthAvailable, Vector3 startPosition, int componentIdx )
	{
		// Stored before delegating so the subclass build can read componentIdx.
		this.componentIdx = componentIdx;
		CreateAndSetUpGameObjects( parentTransform, widthAvailable, startPosition );
	}

	public abstract void CreateAndSetUpGameObjects( Transform parentTransform, float widthAvailable, Vector3 startPosition );
	
	public virtual void Reset( Transform parentTransform, float widthAvailable, Vector3 startPosition )
	{
		DestroyObstacles();
		CreateAndSetUpGameObjects( parentTransform, widthAvailable, startPosition );
	}
	
	private void OnDestroy()
	{
		DestroyObstacles();	
	}
	
	private void DestroyObstacles()
	{
		if ( obstacles != null )
		{
			for ( int i = 0; i < obstacles.Length; ++i )
			{
				if ( obstacles[i] )
				{
					GameObject.Destroy( obstacles[i] );
				}
			}
			// Nulling the array lets a subclass that builds only when obstacles is null create
			// fresh objects on the next call.
			obstacles = null;
		}
	}
}
