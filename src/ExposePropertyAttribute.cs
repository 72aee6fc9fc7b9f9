/*
 * Carries editor hints for a field or property: display values and names, integer or mask editing,
 * a lower limit, read-only state, names of a serialized property, an interface type and a custom
 * editor, plus labels.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class ExposePropertyAttribute : Attribute {
	public float[] floatValues;
	public string[] floatNames;
	public bool editAsInt;
	public bool enumAsMask;
	/// <summary>
	/// Defaults to float.MinValue.
	/// </summary>
	public float minValue = float.MinValue;
	public bool readOnly;
	public string serializedPropertyName;
	public Type interfaceType;
	public string customEditor;

	private string[] labels;
	public string[] Labels { get { return labels; } set { labels = value; } }
}
