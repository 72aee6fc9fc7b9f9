using UnityEngine;
using System;

/// <summary>
/// One bike as the LevelDefinitions scene holds it: its shop data, looks, physics, sound, base
/// stats and upgradeable parts. Ownership and part levels are kept in TDPlayerPrefs per bike id.
/// </summary>
public class TFBikeDefinition : MonoBehaviour
{
	/// <summary>
	/// A stat set: the bike's base stats and price, or what one part level adds and costs.
	/// </summary>
	[Serializable]
	public class BikeStats
	{
		public enum Stats
		{
			Grip,
			Power,
			Suspension,
		}

		public float grip;
		public float power;
		public float suspension;
		public float weight;
		public int cost;
		public int cost2;

		public float Get(Stats stat)
		{
			switch (stat)
			{
			case Stats.Grip:
				return grip;
			case Stats.Power:
				return power;
			}
			return suspension;
		}

		public void Add(BikeStats other)
		{
			grip += other.grip;
			power += other.power;
			suspension += other.suspension;
			weight += other.weight;
		}
	}

	/// <summary>
	/// An upgradeable part. Levels run from 1 (the stock part, owned and fitted from the start) to
	/// levels.Length; levels[n-1] holds what level n adds to the bike and what it costs.
	/// </summary>
	[Serializable]
	public class BikePart
	{
		public enum Parts
		{
			Engine,
			Tyres,
			Suspension,
			Frame,
		}

		public Parts id;
		public int sort;
		public TDBitmap bitmap;
		public BikeStats[] levels;

		string Key(TFBikeDefinition bike)
		{
			return "Bike" + bike.id + "Part" + (int)id;
		}

		public int Cost(int level)
		{
			return levels[level - 1].cost;
		}

		public int MaxLevelOwned(TFBikeDefinition bike)
		{
			return TDPlayerPrefs.GetInt(Key(bike) + "Own", 1);
		}

		public bool IsLevelOwned(TFBikeDefinition bike, int level)
		{
			return level <= MaxLevelOwned(bike);
		}

		public int FittedLevel(TFBikeDefinition bike)
		{
			return TDPlayerPrefs.GetInt(Key(bike) + "Fit", 1);
		}

		public bool IsFitted(TFBikeDefinition bike, int level)
		{
			return FittedLevel(bike) == level;
		}

		public void Fit(TFBikeDefinition bike, int level)
		{
			if (IsLevelOwned(bike, level))
			{
				TDPlayerPrefs.SetInt(Key(bike) + "Fit", level);
			}
		}

		/// <summary>
		/// A bought level is owned, with the levels below it, and fitted.
		/// </summary>
		public void Unlock(TFBikeDefinition bike, int level)
		{
			if (level > MaxLevelOwned(bike))
			{
				TDPlayerPrefs.SetInt(Key(bike) + "Own", level);
			}
			Fit(bike, level);
		}
	}

	public int id;
	public int tier = 1;
	public int sortValue;
	public bool availableInShop = true;
	public TDBitmap shopIcon;
	public string bestMessage = string.Empty;
	public int minDailyChallengeBuses;

	public string bodyTexture;
	public string wheelTexture = string.Empty;
	public float wheelRadius = 0.5f;
	public float frontSuspensionDistance = 0.2f;
	public float rearSuspensionDistance = 0.2f;

	public string engineSound;
	public float idlePitch = 1f;
	public float maxPitch = 2f;

	public BikeStats stats = new BikeStats();
	public BikePart[] parts = new BikePart[0];

	public string Name
	{
		get { return Language.Get("Bike_" + id); }
	}

	public bool IsOwned
	{
		get { return TDPlayerPrefs.GetInt("Bike" + id + "Owned", 0) == 1; }
		set { TDPlayerPrefs.SetInt("Bike" + id + "Owned", value ? 1 : 0); }
	}

	public float FrontSuspensionDistance
	{
		get { return frontSuspensionDistance; }
	}

	public float RearSuspensionDistance
	{
		get { return rearSuspensionDistance; }
	}

	/// <summary>
	/// The base stats with what each part adds at its fitted level.
	/// </summary>
	public BikeStats fittedStats
	{
		get { return StatsAt(false, false); }
	}

	/// <summary>
	/// The stats with every part at its best owned level, or at its top level.
	/// </summary>
	public BikeStats StatsAt(bool bestOwned, bool top)
	{
		BikeStats s = new BikeStats();
		s.Add(stats);
		foreach (BikePart part in parts)
		{
			int level = top ? part.levels.Length : bestOwned ? part.MaxLevelOwned(this) : part.FittedLevel(this);
			if (level >= 1 && level <= part.levels.Length)
			{
				s.Add(part.levels[level - 1]);
			}
		}
		return s;
	}

	public BikePart GetPartByID(BikePart.Parts partID)
	{
		foreach (BikePart part in parts)
		{
			if (part.id == partID)
			{
				return part;
			}
		}
		return null;
	}

	public string GetEngineSound()
	{
		return engineSound;
	}

	public float GetIdlePitch()
	{
		return idlePitch;
	}

	public float GetMaxPitch()
	{
		return maxPitch;
	}
}
