/*
 * Stores one object count per FEStadiumParam.Stats value, indexed by its integer value in a
 * three-slot array.
 */
using UnityEngine;

public class TFStadiumLevelDefinition : MonoBehaviour 
{
	public int[] numObjects = new int[3];
	
	public void SetNumObjects(FEStadiumParam.Stats objectType, int numObjectsOfType)
	{
		numObjects[(int) objectType] = numObjectsOfType;
	}
	
	public int GetNumObjects(FEStadiumParam.Stats objectType)
	{
		return numObjects[(int) objectType];
	}
}
