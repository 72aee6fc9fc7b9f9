/*
 * Counts buy-backs in the current run, allowing three at costs of 500, 1500 and 4500.
 */
using UnityEngine;

public class TFBuyBackIn : UtilsMonoSceneSingleton<TFBuyBackIn>
{
	static int numBuyBackIn;

	public override void Init()
	{
	}

	public static void StartRun()
	{
		numBuyBackIn = 0;
	}

	public static bool CanBuyBackIn()
	{
		if (numBuyBackIn < 3)
		{
			return true;
		}
		return false;
	}

	public static int GetCost()
	{
		switch (numBuyBackIn)
		{
		case 0:
			return 500;
		case 1:
			return 1500;
		// Any count of 2 or more keeps the top price.
		default:
			return 4500;
		}
	}

	public static void BoughtBackIn()
	{
		numBuyBackIn++;
	}
}
