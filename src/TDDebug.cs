/*
 * Gives access to a single TDDebug component, found in the scene or created on first use, which
 * holds a serialized flag for showing gizmos.
 */
using UnityEngine;

public class TDDebug : MonoBehaviour
{
	[SerializeField]
		bool mShowGizmos = true;
		public bool showGizmos
		{
			get{return mShowGizmos;}
			set
			{
				if( mShowGizmos != value )
				{
					mShowGizmos = value;
					
				}
			}
		}
	
	// singleton
	private static TDDebug singleton = null; 
	public static TDDebug Singleton
	{
		get{
			// Unity's object test also treats a destroyed component as false, so the scene is
			// searched again after the cached instance is destroyed.
			if (!singleton) {
				
				Object[] instances = GameObject.FindObjectsOfType(typeof(TDDebug));
				if (instances.Length > 1)
				{
					throw new System.Exception("Only one object of type MTDDebug should exist");
				}
				if (instances.Length == 0){
					// When the scene has no instance, one is created on a new GameObject.
					GameObject go = new GameObject();
					go.name = "MTDDebug";
					singleton = go.AddComponent(typeof(TDDebug)) as TDDebug;
				}
				else
					singleton = (TDDebug)instances[0];
				
			}		
			
			return singleton;
		}
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
