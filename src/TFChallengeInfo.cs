/*
 * Holds a challenge's index and string id for other components to read. It sorts by vertical
 * position, highest first. TFChallengeBase uses challengeIdx to build its storage keys and to
 * report GetIdx.
 */
using UnityEngine;
using System;

public class TFChallengeInfo : MonoBehaviour, System.IComparable
{

	//==========================================================================================================
	// DATA
	//==========================================================================================================
	#region Data
	
	public int challengeIdx;

    public string stringID;

	#endregion

	//==========================================================================================================
	// PARENT OVERRIDES - IComparable
	//==========================================================================================================
	#region Parent overrides - IComparable

	public int CompareTo(System.Object obj)
	{
		if(obj is TFChallengeInfo)
		{
			TFChallengeInfo other = obj as TFChallengeInfo;
			// Example: y 3.0 against 2.0 gives round(1.0 × -100000) = -100000, so the higher
			// object sorts first. Gaps under 0.000005 count as equal.
			return Mathf.RoundToInt((transform.position.y - other.transform.position.y)*-100000);
		}
		else
		{
			throw new ArgumentException("Object is not an TFChallengeInfo.");
		}
	}
	#endregion
}
