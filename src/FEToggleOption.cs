/*
 * Keeps one boolean option in TDPlayerPrefs under "Option_" plus the option name, and shows it by
 * switching the yes/no objects. Enabled toggles register in a static list so SetOption can refresh
 * every toggle with a matching name. A change is reported by SendMessage of "Option{name}Changed"
 * to a callback object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


// ======================================================================================
public class FEToggleOption : MonoBehaviour
{
	/// <summary>
	/// This list is filled in OnEnable and emptied in OnDisable, so only active toggles get
	/// SetOption updates.
	/// </summary>
	private static List<FEToggleOption> toggles = new List<FEToggleOption>();

	public GameObject yes;
	public GameObject no;

	public string optionName;
	
	public bool defaultVal = true;
	public string callbackObjectName;
	public GameObject callbackObject;


	// ----------------------------------------------------------------------------------
	public static bool GetOption(string optionName, int defaultVal)
	{
		return TDPlayerPrefs.GetInt("Option_" + optionName, defaultVal) != 0;
	}


	// ----------------------------------------------------------------------------------
	public static void SetOption(string optionName, int newValue)
	{
		// The default of newValue + 1 can never equal newValue, so a missing key is always
		// written. A value that is already set returns early with no callbacks.
		if (TDPlayerPrefs.GetInt("Option_" + optionName, newValue + 1) == newValue)
		{
			return;
		}

		TDPlayerPrefs.SetInt("Option_" + optionName, newValue);
		
		foreach (FEToggleOption toggle in toggles)
		{
			// Every registered toggle with a matching name is refreshed and notified, so one
			// option change can fire several callbacks.
			if (toggle.optionName.CompareTo(optionName) == 0)
			{
				toggle.UpdateState();
				toggle.SendCallback();
			}
		}
	}


	// ----------------------------------------------------------------------------------
	void OnEnable()
	{
		toggles.Add(this);
		UpdateState();
	}


	// ----------------------------------------------------------------------------------
	void OnDisable()
	{
		toggles.Remove(this);
	}


	// ----------------------------------------------------------------------------------
	void OnRelease(UIUser user)
	{
		// A tap flips only this toggle's stored value and view. Other toggles with the same name
		// refresh on their next enable.
		bool newValue = GetOption(optionName, (defaultVal == true ? 1 : 0));
		newValue = !newValue;
		TDPlayerPrefs.SetInt("Option_" + optionName, newValue == true ? 1 : 0);
		UpdateState();
		SendCallback();
	}


	// ----------------------------------------------------------------------------------
	private void SendCallback()
	{
		// The callback object is found by name once and then cached in the field.
		if (callbackObject == null && callbackObjectName != null && callbackObjectName.Length > 0)
		{
			callbackObject = GameObject.Find(callbackObjectName);
		}

		if (callbackObject)
		{
			callbackObject.SendMessage("Option" + optionName + "Changed");
		}
	}


	// ----------------------------------------------------------------------------------
	private void UpdateState()
	{
		bool enabled = GetOption(optionName, (defaultVal == true ? 1 : 0));

		yes.SetActive(enabled);
		no.SetActive(!enabled);
	}
}
