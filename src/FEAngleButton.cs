using UnityEngine;

/// <summary>
/// ** DO NOT DELETE ME **
/// 
/// This is wrapper so that AngleToDOFBlink() can turn itself off.
/// When an AngleToDOFBlink triggers it activates itself then after
/// 2 frames calls the gameobject that it lives on to become inactive;
/// </summary>
public class FEAngleButton : MonoBehaviour
{
	/// <summary>
	/// Counts frames while active: the object turns itself off on the second Update after it is
	/// activated.
	/// </summary>
	int counter;
	
	void Update()
	{
		if(counter == 1)
		{
			counter = 0;
			gameObject.SetActive(false);
		}
		else
		{
			counter++;
		}
	}
}
