using UnityEngine;

public class TFLevelCreatorCanyon : TFLevelCreatorBase 
{
	// Use this for initialization
	void Start () 
	{	
	}
	
	// Update is called once per frame
	void Update () 
	{	
	}
	
	/// <summary>
	/// Ramps are measured and shifted before the bike and obstacles, which both use that shift.
	/// </summary>
	public override void SetupLevel()
	{
		base.SetupLevel();
		SetupLevelRampAndVariables();
		SetupBikeAndLevelSetStats();
	}
}
