using UnityEngine;
using System;

public class BindFormatDistance : BindFormatter {
	const float MilesPerMetre = 0.0006213712f;
	const float KiloMetresPerMetre = 0.001f;
	const float YardsPerMetre = 1.0936133f;
	const float MillimetresPerMetre = 1000;
	const float MetresPerMetre = 1;
	const float FeetPerMetre = 3.28084f;
	const float InchesPerMetre = 39.37008f;
	private string feetSymbol = "'";
	private string inchSymbol = "\"";

	public enum Units {
		Imperial,
		Metric
	}
	public Units unit = Units.Metric;

	/// <summary>
	/// Negative input is formatted as a minus sign plus the absolute value, so every unit branch
	/// only handles non-negative distances.
	/// </summary>
	public override object Format (object o) {
		float distance = System.Convert.ToSingle( o );
		
		string minus = string.Empty;
		
		// Get abs value and remain same sign
		if( distance < 0 ) {
			distance = -distance;
			minus = "-";
		}

		switch( unit ) {
		case Units.Metric:
			// If under 0.5m, use millimetres
			if( distance < 0.5f ) {
				// Example: 0.25 gives "250mm", while 0.5 and above gives one decimal in metres,
				// e.g. "0.5m".
				return minus + string.Format( "{0:0}mm", distance*MillimetresPerMetre );
			} 
			else {
				return minus + string.Format( "{0:0.0}m", distance );
			}
		case Units.Imperial:
			float yards = distance*YardsPerMetre;
			
			// If distance is > 500 yards, display in miles
			if( yards > 500.0f ) {
				float miles = distance*MilesPerMetre;
				return minus + string.Format( "{0:0.0}mi", miles );
			}
			
			// If distance is > 15 feet, use yards
			float feet = FeetPerMetre*distance;
			if( feet > 15.0f ) {
				return minus + string.Format( "{0:0.0}yd", yards );
			}
			
			// Very small measurements are displayed in inches.
			float inches = distance * InchesPerMetre;
			// Rounding to whole inches before splitting keeps the remainder in 0..11, e.g. 1.5 m
			// is 59 inches and gives 4'11".
			int inchCount = Mathf.RoundToInt(inches);

			int feetCount = inchCount / 12;
			inchCount -= feetCount * 12;

			if (feetCount > 0) {
				return minus + feetCount.ToString() + feetSymbol + inchCount.ToString() + inchSymbol;
			} else {
				return minus + inchCount.ToString() + inchSymbol;
			}
		}
		
		return string.Empty;
	}

	void Start() {
		// The setting is stored per object name, so formatters with the same name share it. With
		// nothing stored, 0 loads Imperial, replacing the inspector value.
		unit = (Units) TDPlayerPrefs.GetInt("Units" + name, 0);
	}

	void OnToggleUnits( UIUser user ) {
		// This works only while the enum has exactly the two values 0 and 1.
		unit ^= Units.Metric; // Flips the bits of the metric/imperial enum. i.e. Metric to Imperial and vice versa
		TDPlayerPrefs.SetInt("Units" + name, (int) unit);
		BindTextMesh.UpdateBinds();
	}
}
