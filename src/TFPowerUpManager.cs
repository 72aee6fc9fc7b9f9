using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Scene singleton for the power-up catalogue, owned counts and the list of power-ups equipped for
/// the next run.
/// </summary>
public class TFPowerUpManager : UtilsMonoSceneSingleton<TFPowerUpManager> {
	
	[Serializable]
	public class PowerUpDefinition
	{
		public TFPowerUpBase.powerUpType type;
		public TDBitmap bitmap;
		public int cost;
		public int unlockSeries;
        public TFLevelManager.AreaType unlockGroup;

	}
		
	public PowerUpDefinition[] powerUps = new PowerUpDefinition[4];
	private Dictionary<TFPowerUpBase.powerUpType, PowerUpDefinition> quickLookUpPowerUps = new Dictionary<TFPowerUpBase.powerUpType, PowerUpDefinition>();

	public List<TFPowerUpBase.powerUpType> powerupsInUse = new List<TFPowerUpBase.powerUpType>();
	
	// Up to anybody that wants the event to register
	// Bit nasty implementation, but there doesn't seem to be a way to automatically detach delegates
	// With the standard form of "+=" I can attach as many delegates as I want to this event.
	public delegate void PowerUpUsed(TFPowerUpBase.powerUpType powerUpUsed);
	/// <summary>
	/// A static delegate field, so handlers can be attached with += and stay attached until
	/// removed.
	/// </summary>
	public static PowerUpUsed PowerUpUsedEvent = null;
		
	/// <summary>
	/// Dictionary.Add throws if two definitions share a type or one uses max; max maps to null so
	/// lookups for it succeed.
	/// </summary>
	public override void Init() {		
		for( int i = 0; i < powerUps.Length; ++i ) {
            quickLookUpPowerUps.Add( powerUps[i].type, powerUps[i] );
		}
        quickLookUpPowerUps.Add(TFPowerUpBase.powerUpType.max, null);
	}

    public PowerUpDefinition GetPowerUpDefinition(TFPowerUpBase.powerUpType powerUp) {
        // The indexer throws for a type that has no definition.
        return quickLookUpPowerUps[powerUp];
	}

	public TDBitmap GetBitmap(TFPowerUpBase.powerUpType powerUp) {
        PowerUpDefinition powerUpDef = GetPowerUpDefinition(powerUp);
        return (powerUpDef != null) ? powerUpDef.bitmap : null;
	}

	public int GetCost(TFPowerUpBase.powerUpType powerUp) {
		// An owned power-up costs nothing, because equipping it spends one already owned.
		if( GetNumPowerUpsOwned(powerUp) > 0 ) return 0;
		
        PowerUpDefinition powerUpDef = GetPowerUpDefinition(powerUp);
        return (powerUpDef != null) ? powerUpDef.cost : 0;
    }

	public int GetNumPowerUpsOwned( TFPowerUpBase.powerUpType powerUp ) {
		// Counts live in player prefs under the key "OwnedPowerUps" plus the enum name, so
		// renaming an enum member orphans the saved counts.
		return TDPlayerPrefs.GetInt("OwnedPowerUps" + powerUp.ToString(), 0);
	}

	public bool GetIsPowerUpLocked( TFPowerUpBase.powerUpType powerUp ) {
        if(powerUp == TFPowerUpBase.powerUpType.max) {
            return false;
        }
        return true;
	}

	public string GetPowerUpUnlockLevel( TFPowerUpBase.powerUpType powerUp ) {
        PowerUpDefinition powerUpDef = GetPowerUpDefinition(powerUp);
        // Throws for max, whose definition is null.
        return UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetGroupName( powerUpDef.unlockSeries, powerUpDef.unlockGroup );
	}

	public bool GetIsPowerUpOfUse( TFPowerUpBase.powerUpType powerUp ) {
         return true;
	}

	public void UnLock( TFPowerUpBase.powerUpType powerUp ) {
		TDPlayerPrefs.SetInt("PowerUpLocked" + powerUp.ToString(), 0);
	}
	
	/// <summary>
	/// Decrements with no floor, so using one with none owned saves a negative count.
	/// </summary>
	public void UsePowerUp( TFPowerUpBase.powerUpType powerUp ) {
		powerupsInUse.Remove( powerUp );

		// Reduce number of power ups now we have used it
		int numPowerUps = GetNumPowerUpsOwned( powerUp );
		SetNumPowerUpsOwned( powerUp, numPowerUps - 1);
		
		if (PowerUpUsedEvent != null)
		{
			PowerUpUsedEvent(powerUp);
		}

        TFPlayerStats.IncreaseStat( TFPlayerStats.StatType.powerupsUsed, 1.0f, (int)powerUp );

        TFMetrics.PowerUpUsed( powerUp, TFLevelManager.Instance.CurrentLevel );
	}
	
	public void RewardPowerUps( TFPowerUpBase.powerUpType powerUp, int num ) {
		// Increase number of power ups now we have used it
		int numPowerUps = GetNumPowerUpsOwned( powerUp );
		SetNumPowerUpsOwned( powerUp, numPowerUps + num);
	}
	
	private void SetNumPowerUpsOwned( TFPowerUpBase.powerUpType powerUp, int num ) {
		TDPlayerPrefs.SetInt("OwnedPowerUps" + powerUp.ToString(), num);
	}
	
	/// <summary>
	/// With none owned, equipping buys one at cost; max needs nothing and counts as equipped. On a
	/// failed purchase nothing is added to the list.
	/// </summary>
	public bool EquipPowerUp( TFPowerUpBase.powerUpType powerUp ) {
		if( powerUp == TFPowerUpBase.powerUpType.max ) return true;
		
		int num = GetNumPowerUpsOwned( powerUp );
		if( num <= 0 ) {		
			//Buy Power Up - deduct Price
			if( FEInfoBar.Instance.SpendCoins( GetCost( powerUp ) ) ) {
				SetNumPowerUpsOwned( powerUp, 1 );
				
				//The power up has been purchased - Send this info out to the 3rd party metrics service
				TFMetrics.PowerUpBought(powerUp);
			}
            else {
				return false;
			}
		}
		
		// The same type can be added twice, and UsePowerUp removes only one entry.
		powerupsInUse.Add( powerUp );
		return true;
	}
}
