// Stands in for the RevMob plug-in (RevMob, RevMobFullscreen, IRevMobListener). There is no ad
// network here: every fullscreen fails to load, which is told on the next frame to the
// IRevMobListener component on the GameObject named in RevMob.Start.
using System.Collections.Generic;
using UnityEngine;

public interface IRevMobListener
{
	void AdDidReceive(string revMobAdType);
	void AdDidFail(string revMobAdType);
	void AdDisplayed(string revMobAdType);
	void UserClickedInTheAd(string revMobAdType);
	void UserClosedTheAd(string revMobAdType);
	void InstallDidReceive(string revMobAdType);
	void InstallDidFail(string revMobAdType);
}

public class RevMob
{
	readonly string listenerName;

	RevMob(string listenerName)
	{
		this.listenerName = listenerName;
	}

	public static RevMob Start(Dictionary<string, string> appIds, string gameObjectName)
	{
		return new RevMob(gameObjectName);
	}

	public RevMobFullscreen CreateFullscreen()
	{
		return CreateFullscreen(null);
	}

	public RevMobFullscreen CreateFullscreen(string placementId)
	{
		SdkCallbacks.Later(() => Tell(l => l.AdDidFail("Fullscreen")));
		return new RevMobFullscreen(this);
	}

	internal void Tell(System.Action<IRevMobListener> message)
	{
		GameObject go = GameObject.Find(listenerName);
		if (go == null)
			return;
		foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
			if (b is IRevMobListener l)
				message(l);
	}
}

public class RevMobFullscreen
{
	readonly RevMob owner;

	internal RevMobFullscreen(RevMob owner)
	{
		this.owner = owner;
	}

	/// <summary>Nothing was loaded, so showing fails.</summary>
	public void Show()
	{
		SdkCallbacks.Later(() => owner.Tell(l => l.AdDidFail("Fullscreen")));
	}

	public void Hide()
	{
	}

	public void Release()
	{
	}
}
