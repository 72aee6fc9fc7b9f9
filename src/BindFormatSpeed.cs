/*
 * Formats a speed given in metres per second as text in mph, m/s or km/h, and cycles the chosen
 * unit on toggle, storing it per object name and refreshing every enabled binding. For example, 10
 * m/s in mph becomes 22.369 and shows "22.4mph", and 50 m/s becomes 111.8, which is over 100 and
 * shows "112mph".
 */
using UnityEngine;
using System;

public class BindFormatSpeed : BindFormatter {
	/// <summary>
	/// max is not a unit but marks the end of the cycle in OnToggleUnits.
	/// </summary>
	public enum Units {
		mph,
		mps,
		kmph,
		max
	}
	
	public Units unit = Units.mph;
	
	public override object Format (object o) {
		float meterByMeMyselfAndI = System.Convert.ToSingle( o );
		string currency = null;
		switch(unit) {
		case Units.mps: 
			currency = "m/s"; 
			break;
		case Units.mph: 
			currency = "mph"; 
			meterByMeMyselfAndI *= 2.2369363f; // mps -> mph
			break;
		case Units.kmph: 
			currency = "km/h"; 
			meterByMeMyselfAndI *= 3.6f; // mps -> kmph
			break;
		default: 
			currency = "?"; 
			break;
		}
		if(meterByMeMyselfAndI >= 100.0f)
			return string.Format("{0:0}{1}", meterByMeMyselfAndI, currency);
		return string.Format("{0:0.#}{1}", meterByMeMyselfAndI, currency);
	}
	
	/// <summary>
	/// The unit is read from the key "Units" plus this object's name, and defaults to 0 (mph).
	/// </summary>
	void Start() {
		unit = (Units) TDPlayerPrefs.GetInt("Units" + name, 0);
	}

	void OnToggleUnits( UIUser user ) {
		// Steps mph to mps to kmph, then wraps back to mph on reaching max.
		int newUnit = (int) unit + 1;
		if( newUnit >= (int) Units.max ) {
			newUnit = 0;
		}
		unit = (Units) newUnit;
		TDPlayerPrefs.SetInt("Units" + name, (int) unit);
		BindTextMesh.UpdateBinds();
	}
}
