/*
 * Queues scene loads so only one runs at a time: each LoadScene coroutine appends its component to
 * a shared static list and polls every 0.1 s until it is at the front. It then detaches and
 * persists its listed objects and itself, loads the scene asynchronously, and waits until
 * UtilsLoadScene.AllLoaded reports true before leaving the queue. Finished loaders either release
 * at once or wait in a second static list until ReleaseAllFinished.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using System.Xml.Serialization;

public class TFLoad : MonoBehaviour {
	
	public bool loadOnRelease;
	public string scene;
	public bool autoRelease = true;
	
	public List<GameObject> objects = new List<GameObject>();
	
	/// <summary>
	/// Shared by all instances; only the entry at index 0 may proceed, and OnDestroy removes an
	/// instance so it cannot hold the front forever.
	/// </summary>
	private static List<TFLoad> loading = new List<TFLoad>();
	private static List<TFLoad> release = new List<TFLoad>();
	
	void Start () {
	
	}
	
	void OnDestroy()
	{
		loading.Remove(this);
	}
	
	public void AddObject(GameObject o)
	{
		objects.Add(o);
	}
	
	/// <summary>
	/// Assigning any value, even false, starts a load of the scene field; reading always returns
	/// false.
	/// </summary>
	public bool DoLoad
	{
		get
		{
			return false;
		}
		set
		{
			StartCoroutine(LoadScene(scene));
		}
	}
	
	public IEnumerator LoadScene(string scene)
	{	
		loading.Add(this);
		while(loading[0] != this)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		foreach(GameObject o in objects)
		{
			o.transform.parent = null;
			GameObject.DontDestroyOnLoad(o);	
		}
		
		// The parent is cleared before DontDestroyOnLoad because Unity only keeps root objects
		// alive across a scene change.
		transform.parent = null;
		GameObject.DontDestroyOnLoad(this);
		
		AsyncOperation async = Application.LoadLevelAsync(UtilsHistory.GetSceneName(scene));
		yield return async;

		while (!async.isDone)
		{
			Debug.Log("TFLoad progress " + async.progress);
			
			yield return null;
		}

		while(!UtilsLoadScene.AllLoaded())
		{
			yield return new WaitForSeconds(0.01f);
		}
		
		loading.Remove(this);
		if(autoRelease)
		{
			Release();
		}
		else
		{
			release.Add(this);
		}
		UtilsScene.SendAllLoaded();
	}
	
	public static void ReleaseAllFinished()
	{
		foreach(TFLoad b in release)
		{
			b.Release();
		}
		
		release.Clear();
	}
	
	public void Release()
	{
		foreach(GameObject o in objects)
		{
			GameObject.Destroy(o);
		}
		objects.Clear();
		// The listed objects are always destroyed, but the host object survives when it carries
		// either of these two components.
		if (this.gameObject.GetComponent<UtilsKeepLoaded>() == null && this.gameObject.GetComponent<UtilsDestroyOnLevelChange>() == null)
		{
			GameObject.Destroy(this.gameObject);
		}
	}
	
	public void OnRelease(UIUser user)
	{
		if(loadOnRelease)
		{
			DoLoad = true;	
		}
	}
}
