/*
 * Asks the server for pending coin and petrol rewards for this device and main user, then credits
 * them when the reply arrives. A server stat can switch the request off. Because a data type is
 * passed, a newer request replaces one still waiting in the queue.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using EveryplayMiniJSON;
using UnityEngine;

public class GetRewards
{
	public string did;
	public string userID;
	public string messageType = "getRewards";
}

public class URewards : UServerConnectionBase
{
	
	static GameObject owner;
	protected static URewards instance;
	
	public static void EnsureInitialized()
	{
		if (owner == null)
		{
			owner = new GameObject();
			instance = owner.AddComponent<URewards>();
		}
	}
	
	public static void GetRewards()
	{
		int supportRewards = ServerStats.GetInt("SupportRewards", 1);
		if (supportRewards == 0)
			return;

		EnsureInitialized();
		
		GetRewards send = new GetRewards();
		
		send.userID = (User.MainUser != null) ? User.MainUser.ID : string.Empty;
		send.did = SystemInfo.deviceUniqueIdentifier;
		
		instance.Send(typeof(GetRewards), send, RewardsReturned, string.Empty);
	}

	private static void RewardsReturned(bool success, Dictionary<string, object> data, object userData)
	{
		if(success && data != null)
		{
			try
			{
				string messageType = (data["messageType"] as string);
				if(messageType.CompareTo("getRewards") == 0)
				{
					// MiniJSON parses whole numbers as long, hence the unbox to long before
					// narrowing; a missing key throws and is logged below.
					int petrol = (int) (long)data["petrol"];
					int coins = (int) (long)data["coins"];
					
					FEInfoBar.AwardCoins(coins);
					FEInfoBar.Instance.AwardPetrol(petrol);
				}
			}
			catch (System.Exception e)
			{
				Debug.LogError("Exception in RewardsReturned = "+e.Message+" "+e.StackTrace);
			}
			
		}
	}
}
