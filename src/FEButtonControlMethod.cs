/*
 * Releasing this button loads the Leaderboards scene. The control fields are not read here.
 */
using UnityEngine;

public class FEButtonControlMethod : MonoBehaviour 
{
	public TFRevCounter.RevControl controlType;
	public bool controlRevsDuringApproach = false;

	void OnRelease(UIUser user)
	{
        Application.LoadLevel("Leaderboards");
	}
}
