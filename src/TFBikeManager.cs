using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Owns the bikes (the TFBikeDefinition objects of the loaded scenes, ids 0 to n-1) and the one
/// being ridden. The bike the player chose is saved; trial and training bikes are only ridden.
/// </summary>
public class TFBikeManager : UtilsMonoSceneSingleton<TFBikeManager>
{
	// The loaned bike ridden in stunt school, the same one lent for the first level
	public int trainingBikeID = 6;

	TFBikeDefinition[] bikes = new TFBikeDefinition[0];
	TFBikeDefinition currentBike;

	public override void Init()
	{
		FindBikes();
	}

	void FindBikes()
	{
		List<TFBikeDefinition> found = new List<TFBikeDefinition>();
		foreach (TFBikeDefinition bike in FindObjectsOfType(typeof(TFBikeDefinition)))
		{
			found.Add(bike);
		}
		found.Sort((a, b) => a.id.CompareTo(b.id));
		bikes = found.ToArray();
	}

	void EnsureBikes()
	{
		if (bikes.Length == 0)
		{
			FindBikes();
		}
	}

	public IEnumerable<TFBikeDefinition> allBikes
	{
		get
		{
			EnsureBikes();
			return bikes;
		}
	}

	public int GetNumBikes()
	{
		EnsureBikes();
		return bikes.Length;
	}

	public TFBikeDefinition GetBikeByID(int id)
	{
		foreach (TFBikeDefinition bike in allBikes)
		{
			if (bike.id == id)
			{
				return bike;
			}
		}
		return null;
	}

	/// <summary>
	/// Setting the bike saves it as the player's choice.
	/// </summary>
	public TFBikeDefinition CurrentBike
	{
		get
		{
			// The saved bike is picked once the bikes' scene is loaded
			if (currentBike == null)
			{
				SetBikeToSavedBike();
			}
			return currentBike;
		}
		set
		{
			currentBike = value;
			if (value != null)
			{
				TDPlayerPrefs.SetInt("CurrentBike", value.id);
			}
		}
	}

	public void SetBikeToSavedBike()
	{
		currentBike = GetBikeByID(TDPlayerPrefs.GetInt("CurrentBike", -1));
	}

	public void SetBikeToTrainingBike()
	{
		currentBike = GetBikeByID(trainingBikeID);
	}

	public void SetBikeToTrialBike(TFBikeDefinition bike)
	{
		currentBike = bike;
	}

	/// <summary>
	/// After buying the bike on trial it becomes the saved bike.
	/// </summary>
	public void ForceCurrentBikeToNewBike(TFBikeDefinition bike)
	{
		CurrentBike = bike;
	}

	/// <summary>
	/// The current bike's fitted stats as fractions of the highest each stat reaches on any bike
	/// with every part at its top level.
	/// </summary>
	public TFBikeDefinition.BikeStats GetNormalizedStats()
	{
		TFBikeDefinition.BikeStats max = new TFBikeDefinition.BikeStats();
		foreach (TFBikeDefinition bike in allBikes)
		{
			TFBikeDefinition.BikeStats top = bike.StatsAt(false, true);
			max.grip = Mathf.Max(max.grip, top.grip);
			max.power = Mathf.Max(max.power, top.power);
			max.suspension = Mathf.Max(max.suspension, top.suspension);
			max.weight = Mathf.Max(max.weight, top.weight);
		}
		TFBikeDefinition.BikeStats s = CurrentBike != null ? CurrentBike.fittedStats : new TFBikeDefinition.BikeStats();
		s.grip = max.grip > 0 ? s.grip / max.grip : 0;
		s.power = max.power > 0 ? s.power / max.power : 0;
		s.suspension = max.suspension > 0 ? s.suspension / max.suspension : 0;
		s.weight = max.weight > 0 ? s.weight / max.weight : 0;
		return s;
	}

	/// <summary>
	/// An upgrade not yet fitted would raise the stat.
	/// </summary>
	public bool CanStatBeIncreased(TFBikeDefinition.BikeStats.Stats stat)
	{
		return CurrentBike != null && CurrentBike.StatsAt(false, true).Get(stat) > CurrentBike.fittedStats.Get(stat);
	}

	/// <summary>
	/// The fitted parts give the stat the best the owned parts can.
	/// </summary>
	public bool IsCurrentStatHighestAvailable(TFBikeDefinition.BikeStats.Stats stat)
	{
		return CurrentBike != null && CurrentBike.fittedStats.Get(stat) >= CurrentBike.StatsAt(true, false).Get(stat);
	}

	static bool IsBetter(TFBikeDefinition a, TFBikeDefinition b)
	{
		return a.tier > b.tier || (a.tier == b.tier && a.sortValue > b.sortValue);
	}

	/// <summary>
	/// No bike in the shop beats the current one.
	/// </summary>
	public bool IsCurrentBikeBestBikeAvailable()
	{
		return IsCurrentBikeBest(false);
	}

	/// <summary>
	/// No owned bike beats the current one.
	/// </summary>
	public bool IsCurrentBikeBestBikeOwned()
	{
		return IsCurrentBikeBest(true);
	}

	bool IsCurrentBikeBest(bool owned)
	{
		if (CurrentBike == null)
		{
			return false;
		}
		foreach (TFBikeDefinition bike in allBikes)
		{
			if ((owned ? bike.IsOwned : bike.availableInShop) && IsBetter(bike, currentBike))
			{
				return false;
			}
		}
		return true;
	}
}
