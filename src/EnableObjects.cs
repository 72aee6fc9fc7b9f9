/*
 * On Awake, switches on every object in activate and then switches off every object in disable.
 */
using UnityEngine;

public class EnableObjects : MonoBehaviour 
{
	public GameObject[] activate;
	public GameObject[] disable;

	void Awake()
	{
		for(int i = 0; i < activate.Length; i++)
		{
			activate[i].SetActive(true);
		}

		// Runs after activation, so an object listed in both ends up inactive.
		for(int i = 0; i < disable.Length; i++)
		{
			disable[i].SetActive(false);
		}
	}
}
