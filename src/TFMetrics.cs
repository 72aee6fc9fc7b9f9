using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#if UNITY_IPHONE
using FuseSDK.External.Flurry.iOS;
#elif UNITY_ANDROID
using FuseSDK.External.Flurry.Android;
#endif

public class TFMetrics : UtilsMonoSingleton<TFMetrics>
{
	static bool initialized;
	static bool sessionInProgress;
	static bool flurryConnected;
	static bool restoring;
	
	static private string screenName = null;
	
	public static string DeviceSupported()
	{
		if ( SystemInfo.systemMemorySize > 256 || SystemInfo.systemMemorySize < 0 )
		{
			return null;
		}
		
		return SystemInfo.systemMemorySize.ToString();
	}
	
	public static bool IsFlurryConnected()
	{
		return flurryConnected;
	}
	
	public static void Initialize()
	{
		UtilsMonoSingleton<TFMetrics>.Instance.DoInitialize();
	}
	
	public void DoInitialize()
	{
	}
	
	// Initialize the singleton instance.
	public override void Init()
	{
		UtilsHistory.doGoToStartEvent += GoToScreen;
		screenName = string.Empty;
		initialized = true;
	}
	
	public void Start()
	{
		FlurryAndroid.setContinueSessionMillis( 60000 );
		StartSession();
	}

	private void StartSession()
	{
		if ( sessionInProgress || DeviceSupported() != null )
		{
			return;
		}

		sessionInProgress = true;
		FlurryAndroid.onStartSession( "YOUR_FLURRY_API_KEY", true, false );
		flurryConnected = true;
	}
	
	public static void EnsureFlurrySession()
	{
		if ( !flurryConnected )
		{
			UtilsMonoSingleton<TFMetrics>.Instance.StartSession();
		}
	}
	
	public void OnApplicationQuit()
	{
		ApplicationQuit();
	}
	
	public static void StartRestore()
	{
		restoring = true;
	}
	
	public static void FinishRestore()
	{
		restoring = false;	
	}
	
	public static void EndLevel( bool jumpSuccess, float totalScore, int levelStars, int prevLevelStars, int levelAttempts )
	{
		TFLevelManager lMgr = UtilsMonoSceneSingleton<TFLevelManager>.Instance;
		TFLevelDefinition ld = lMgr.CurrentLevel;
		string levelName = ld.GetLevelNameKey();
		
		Dictionary<string, double> parameters = new Dictionary<string, double>();
		parameters.Add( "Total Score", totalScore );
		
		// Stars And Bike
		double bikeId = UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.id;
		
		AddGeneralStatsToDictionary( parameters );
		
		parameters.Add( "Jump Successful", (jumpSuccess) ? 1 : 0 );
		
		if ( levelAttempts == 1 )
		{
			string newName = ( levelName + " 1st Attempt" );						
			DoLogEventWithParameters( newName, parameters );
		}
		
		parameters.Add ( "Stars And Bike", prevLevelStars * 100 + levelStars + bikeId * 10000 );
		parameters.Add( "Attempts", levelAttempts );
		string jumpName = levelName + " Jump";
		DoLogEventWithParameters( jumpName, parameters );
		parameters.Remove("Jump Successful");
		parameters.Remove ("Stars And Bike");
		if ( jumpSuccess ) 
		{
			if ( levelStars > 0 && prevLevelStars < 1 )
			{
				string completeName = levelName + " 1st Complete";
				DoLogEventWithParameters( completeName, parameters );
			}
			if ( levelStars == 3 && prevLevelStars < 3 )
			{
				string starsName = levelName + " 1st 3 Stars";
				DoLogEventWithParameters( starsName, parameters );
			}
		}
	}
	
	private static void AddGeneralStatsToDictionary( Dictionary<string, double> parameters )
	{						
		int moneyEarned = (int)TFPlayerStats.GetStat( TFPlayerStats.StatType.moneyEarned, -1 );
		int numJumps = (int)TFPlayerStats.GetStat( TFPlayerStats.StatType.numJumps, -1 );
						
		// Latest Level Unlocked
		if ( UtilsMonoSceneSingleton<TFLevelManager>.Exists() )
		{
			string lastLevel = TFLevelManager.GetLastLevelUnlocked();
			int series = TFLevelDefinition.GetSeriesFromLevelNameKey( lastLevel );
			int area = TFLevelDefinition.GetAreaFromLevelNameKey( lastLevel );
			int levelNo = TFLevelDefinition.GetLevelNoFromLevelNameKey( lastLevel );
			int levelProg = (levelNo + (area*100) + (series*10000) + (TDPlayerPrefs.GetInt("NumUnlockedLevels",0) * 1000000));
			parameters.Add( "LevelProgression", levelProg);
		}
		
		parameters.Add( "UserTotal", UtilsMonoSingleton<Advertising>.Instance.UserTotal);
		parameters.Add( "Money Earned", moneyEarned );
		
		//Money Remaining
		if ( UtilsMonoSceneSingleton<FEInfoBar>.Exists() )
		{
			int moneyRemaining =  UtilsMonoSceneSingleton<FEInfoBar>.Instance.Coins;
			parameters.Add( "Money Remaining", moneyRemaining);
		}

		parameters.Add( "Number of Jumps", numJumps );
	}

	private static void AddGeneralStatsToDictionary( Dictionary<string, string> parameters )
	{		      
		Dictionary<string, double> dict = new Dictionary<string, double>();
        AddGeneralStatsToDictionary( dict );
        AddDoubleDictToStringDict( dict, parameters );
	}
	
	public static void GoToScreen( string newScreenName )
	{
		if ( screenName != null && screenName.Length > 0 && !screenName.Equals( newScreenName ) && flurryConnected )
		{
			FlurryAndroid.endTimedEvent( screenName );
		}
		
		if ( screenName == null || screenName.Length == 0 || !screenName.Equals( newScreenName ) )
		{
			LogEvent( newScreenName, true );
			screenName = newScreenName;
		}
	}
	
	public static void DailyChallangeCompleted( int consecDailyChallangesCompleted, string generatedChallenge )
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict.Add( "Consecutive Challenges", consecDailyChallangesCompleted.ToString() );
		dict.Add( "Generated Challenge", generatedChallenge );
		AddGeneralStatsToDictionary( dict );
		
		if ( flurryConnected )
		{
			FlurryAndroid.logEvent( "Daily Challange Completed", dict, false );
		}
	}
	
	public static void DailyChallangeFailed( string generatedChallenge )
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict.Add( "Generated Challenge", generatedChallenge );
		AddGeneralStatsToDictionary( dict );
		
		if ( flurryConnected )
		{
			FlurryAndroid.logEvent( "Daily Challange Failed", dict, false );
		}
	}
	
	public static void MissionsCompleted(int challangeId)
	{
		string eventName = "Mission Completed " + challangeId.ToString();
		LogEvent( eventName, false );
	}
	
	public static void PurchaseBike( int bikeID )
	{		
		Dictionary<string, double> dict = new Dictionary<string, double>();
		AddGeneralStatsToDictionary( dict );		
		
		string eventName = "Buy Bike " + bikeID.ToString();
		DoLogEventWithParameters( eventName, dict );
	}
	
	public static void PurchaseBikePart( int bikeID, TFBikeDefinition.BikePart.Parts part, int level )
	{
		Dictionary<string, double> dict = new Dictionary<string, double>();
		AddGeneralStatsToDictionary( dict );		
		
		string eventName = "Buy Bike " + bikeID.ToString() + " Part " + part.ToString() + " Level " + level.ToString();
		DoLogEventWithParameters( eventName, dict );
	}
	
	public static void PurchaseStunt( TFStunts.Stunts stunt, int stuntStage )
	{
		Dictionary<string, double> dict = new Dictionary<string, double>();
		AddGeneralStatsToDictionary( dict );		
		
		string eventName = "Buy Stunt " + stunt.ToString() + stuntStage.ToString();
		DoLogEventWithParameters( eventName, dict );
	}
	
	public static void CoinsBought( string coinsAmount )
	{
		if ( restoring )
		{
			return;
		}
		
		Dictionary<string, double> dict = new Dictionary<string, double>();
		AddGeneralStatsToDictionary( dict );		
		
		string eventName = "Buy Coins " + coinsAmount;
		DoLogEventWithParameters( eventName, dict );
	}
	
	public static void Coins2Bought( string coinsAmount )
	{
		if ( restoring )
		{
			return;
		}
		
		Dictionary<string, double> dict = new Dictionary<string, double>();
		AddGeneralStatsToDictionary( dict );		
		
		string eventName = "Buy Coins2 " + coinsAmount;
		DoLogEventWithParameters( eventName, dict );
	}
	
	public static void PetrolBought( string petrolAmount )
	{
		if ( restoring )
		{
			return;
		}
		
		Dictionary<string, double> dict = new Dictionary<string, double>();
		AddGeneralStatsToDictionary( dict );		
		
		string eventName = "Buy Petrol " + petrolAmount;
		DoLogEventWithParameters( eventName, dict );
	}
	
	public static void BuyPowerupUnlock( TFPowerUpBase.powerUpType powerUp )
	{
		if ( restoring )
		{
			return;
		}
		
		Dictionary<string, double> dict = new Dictionary<string, double>();
		AddGeneralStatsToDictionary( dict );		
		
		string eventName = "Buy PowerUp Unlock " + powerUp.ToString();
		DoLogEventWithParameters( eventName, dict );
	}
	
	public static void BuyUnlockAllStunts()
	{
		if ( restoring )
		{
			return;
		}
		
		Dictionary<string, double> dict = new Dictionary<string, double>();
		AddGeneralStatsToDictionary( dict );		
		
		string eventName = "Buy UnlockAllStunts";
		DoLogEventWithParameters( eventName, dict );
	}
	
	public static void SwapBike( int prevBikeId, int newBikeId)
	{
		Dictionary<string, double> dict = new Dictionary<string, double>();
		dict.Add( "Previous Bike", prevBikeId );
		dict.Add( "New Bike", newBikeId );		
		
		string eventName = "Bike Changed";
		DoLogEventWithParameters( eventName, dict );
	}
	
	public static void PowerUpBought( TFPowerUpBase.powerUpType powerUp )
	{
		Dictionary<string, double> dict = new Dictionary<string, double>();
		AddGeneralStatsToDictionary( dict );		
		
		string eventName = "Power Up Bought " + powerUp.ToString();
		DoLogEventWithParameters( eventName, dict );
	}
	
	public static void PowerUpUsed( TFPowerUpBase.powerUpType powerUp, TFLevelDefinition level )
	{
		Dictionary<string, double> dict = new Dictionary<string, double>();
		AddGeneralStatsToDictionary( dict );		
		
		string eventName = "Power Up Used " + powerUp.ToString();
		DoLogEventWithParameters( eventName, dict );
	}
	
	public static void ApplicationQuit()
	{
		Dictionary<string, double> dict = new Dictionary<string, double>();
		dict.Add( "Petrol Remaining", FEInfoBar.GetPetrol() );
		dict.Add( "Seconds To Next Fuel", FEInfoBar.SecondsUntilNextFuel() );
		AddGeneralStatsToDictionary( dict );		
		
		string eventName = "Application Quit";
		DoLogEventWithParameters( eventName, dict );
	}
	
	public static void LogAdvert( string eventName, string location, string providerName, bool bUser, float duration)
	{
		Dictionary<string, double> dict = new Dictionary<string, double>();
		dict.Add( "Duration", duration );
		dict.Add( "B", bUser ? 0f : 1f );

		DoLogEventWithParameters( eventName + " " + location, dict );
		DoLogEventWithParameters( eventName + " " + location + " " + providerName, dict );
		DoLogEventWithParameters( eventName + " " + providerName, dict );
	}
	
	public static void LogOnceOnly( string eventName )
	{
		if ( TDPlayerPrefs.GetInt( "LOO" + eventName, 0 ) == 0 )
		{
			LogEvent( eventName );
			TDPlayerPrefs.SetInt( "LOO" + eventName, 1 );		
		}
	}
	
	public static void LogEvent( string eventName, bool isTimed, string param1, double param1value )
	{
		Dictionary<string, double> dict = new Dictionary<string, double>();
		dict.Add( param1, param1value );
		AddGeneralStatsToDictionary( dict );
		DoLogEventWithParameters( eventName, dict, isTimed );
	}
	
	public static void LogEvent( string eventName, bool isTimed = false )
	{
		Dictionary<string, double> dict = new Dictionary<string, double>();
		AddGeneralStatsToDictionary( dict );
		DoLogEventWithParameters( eventName, dict, isTimed );
	}
	
	private static void AddDoubleDictToStringDict( Dictionary<string, double> dict, Dictionary<string, string> sdict )
	{
		int paramNum = 10;
        foreach ( KeyValuePair<string, double> pair in dict )
		{
			if ( paramNum-- > 0 )
			{
				sdict.Add( pair.Key, pair.Value.ToString() );
			}
        }
	}
	
	private static void DoLogEventWithParameters( string eventName, Dictionary<string, double> dict, bool isTimed = false )
	{
		if ( flurryConnected )
		{
			Dictionary<string, string> sDict = new Dictionary<string, string>();
			//Cut off if there are more parameters than 10 as Flurry does not allow more
        	AddDoubleDictToStringDict( dict, sDict );
			
			FlurryAndroid.logEvent( eventName, sDict, isTimed );
		}
		
		if ( FuseProvider.connected )
		{
			FuseAPI.RegisterEvent(eventName, "Flurry", "1", new System.Collections.Hashtable(dict));
		}
	}
}
