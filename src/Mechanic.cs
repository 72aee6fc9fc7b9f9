using UnityEngine;

public class Mechanic : UtilsMonoSingleton<Mechanic> {

	public Mechanic()
	{		
	}
	
	/**
	 * Inits a new instance of Mechanic.
	 */
	public override void Init()
	{
	}
}
