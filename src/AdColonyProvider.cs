using UnityEngine;

/// <summary>
/// The AdColony slot in Advertising's provider list. No AdColony plug-in is called by the game's
/// code, so it offers no adverts and Advertising moves on to the next provider.
/// </summary>
public class AdColonyProvider : AdvertProvider
{
	public override int idBit()
	{
		return 1;
	}

	public override string Name()
	{
		return "AdColony";
	}

	public static AdColonyProvider StartUp()
	{
		GameObject go = new GameObject("AdColonyProvider");
		AdColonyProvider ret = go.AddComponent(typeof(AdColonyProvider)) as AdColonyProvider;
		Object.DontDestroyOnLoad(go);
		return ret;
	}
}
