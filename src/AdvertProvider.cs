using UnityEngine;

/// <summary>
/// Base of the ad-network adapters that Advertising keeps in its list. A provider answers for the
/// advert types it supports; everything else reports nothing available. Providers are sorted by
/// SortValue: lower priority values first, the most recently used last among equals.
/// </summary>
public abstract class AdvertProvider : MonoBehaviour
{
	public int priority = 1000;

	static int useCount;
	int lastUsed;

	public int SortValue
	{
		get { return priority * 1000 + Mathf.Min(lastUsed, 999); }
	}

	public void SetLastUsed()
	{
		lastUsed = ++useCount;
	}

	public abstract int idBit();

	public abstract string Name();

	public virtual bool IsASync()
	{
		return false;
	}

	public virtual Advertising.States IsShowing()
	{
		return Advertising.States.None;
	}

	public virtual bool GetPauseTransition()
	{
		return false;
	}

	public virtual void TryClose()
	{
	}

	public virtual void CheckForCurrency()
	{
	}

	/// <summary>
	/// An empty location means the provider's default placement.
	/// </summary>
	public void EnsureLocationValid(ref string location)
	{
		if (string.IsNullOrEmpty(location))
		{
			location = "Default";
		}
	}

	public virtual bool IsAvailiable(Advertising.AdvertTypes type, string location)
	{
		switch (type)
		{
		case Advertising.AdvertTypes.FullScreen:
			return IsAvailiableFullScreen(location);
		case Advertising.AdvertTypes.MoreApps:
			return MoreAppsAvailiable(location);
		case Advertising.AdvertTypes.OfferWall:
			return OfferWallAvailiable(location);
		}
		return false;
	}

	public virtual void Show(Advertising.AdvertTypes type, string location)
	{
		switch (type)
		{
		case Advertising.AdvertTypes.FullScreen:
			ShowFullScreen(location);
			break;
		case Advertising.AdvertTypes.MoreApps:
			ShowMoreApps(location);
			break;
		case Advertising.AdvertTypes.OfferWall:
			ShowOfferWall(location);
			break;
		}
	}

	public virtual bool IsAvailiableFullScreen(string location)
	{
		return false;
	}

	public virtual void ShowFullScreen(string location)
	{
	}

	public virtual bool MoreAppsAvailiable(string location)
	{
		return false;
	}

	public virtual void ShowMoreApps(string location)
	{
	}

	public virtual bool OfferWallAvailiable(string location)
	{
		return false;
	}

	public virtual void ShowOfferWall(string location)
	{
	}

	/// <summary>
	/// The coins a rewarded video here would pay: the expected amount when the provider has a
	/// rewarded video (or, when allowed, a full-screen advert) for the location, else 0.
	/// </summary>
	public int IsV4VCAvailiable(string location, bool alsoTryNonV4VC, int expectedCoins)
	{
		if (IsAvailiable(Advertising.AdvertTypes.V4VC, location) || (alsoTryNonV4VC && IsAvailiableFullScreen(location)))
		{
			return expectedCoins;
		}
		return 0;
	}

	/// <summary>
	/// Shows the rewarded video and reports success; with none available the callback hears of the
	/// failure at once.
	/// </summary>
	public void ShowV4VC(string location, bool alsoTryNonV4VC, int expectedCoins, Advertising.V4VCCallBack callback, object userData)
	{
		bool video = IsAvailiable(Advertising.AdvertTypes.V4VC, location);
		bool shown = video || (alsoTryNonV4VC && IsAvailiableFullScreen(location));
		if (shown)
		{
			Show(video ? Advertising.AdvertTypes.V4VC : Advertising.AdvertTypes.FullScreen, location);
		}
		if (callback != null)
		{
			callback(userData, shown);
		}
	}
}
