using UnityEngine;

/// <summary>
/// Provides a destroys on level change functionality.
/// </summary>
public class UtilsDestroyOnLevelChange : MonoBehaviour {
	
	void Awake()
	{
		// The object outlives scene loads and goes away only when Unload is called.
		DontDestroyOnLoad(gameObject);
	}
	
	public void Unload()
	{
		Destroy(gameObject);
	}
	
	public void Show()
	{
		// Hidden objects stay alive across loads, since inactive objects still count as
		// DontDestroyOnLoad.
		gameObject.SetActive(true);
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}
	
}
