/*
 * Shows a value reached by a dotted path, such as "Car.Speed", on a TextMesh or CCText. The first
 * segment picks a GameObject by name from BindRoot's list, and each later segment is a public
 * instance property or field, matched by reflection without regard to case. A static list of
 * enabled instances lets UpdateBinds refresh them all at once. When allowEdit is set, a release
 * starts text input through UIUser, and while that input is active the display is not refreshed;
 * pressing return converts the typed text and writes it back along the same path.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

[ExecuteInEditMode]
public class BindTextMesh : MonoBehaviour {
	/// <summary>
	/// Kept current by OnEnable and OnDisable, so UpdateBinds only reaches active bindings.
	/// </summary>
	public static List<BindTextMesh> enabledBinds = new List<BindTextMesh>();

    /// <summary>
    /// Reset to null on each refresh that is not skipped for editing, then set to the last value
    /// the path reached.
    /// </summary>
    public object boundValue;

	/// <summary>
	/// Composite format with the value as {0}. When a formatter is set and this is empty, the
	/// formatter's output is used as it is.
	/// </summary>
	public string format = "{0}";
	public string text = string.Empty;
	public string path;
	public bool allowEdit;
	public BindFormatter formatter;

	private TextMesh textMesh;
	private CCText ccText;
	private LayoutMesh layoutMesh;
	/// <summary>
	/// Set by OnRelease and cleared by OnLoseTextInput. While it is set, UpdateToText returns at
	/// once, so typed text is not overwritten.
	/// </summary>
	private UIUser editing;

	/// <summary>
	/// A TextMesh takes precedence over a CCText. With neither, reads give an empty string and
	/// writes do nothing. Text is only written when it differs, and for a TextMesh the layout is
	/// then told to measure again.
	/// </summary>
	private string CurrentText {
		get {
			if(textMesh != null ) {
				return textMesh.text;
			}
			if(ccText != null) {
				return ccText.Text;
			}
			return string.Empty;
		}
		set {
			if(textMesh != null ) {
				if(textMesh.text.CompareTo(value) != 0) {
					textMesh.text = value;
					
					if(layoutMesh) {
						layoutMesh.LayoutBase.InvalidateMeasure();
					}
				}
			} else if(ccText != null) {
				if(ccText.Text.CompareTo(value) != 0) {
					ccText.Text = value;
				}
			}
		}
	}

	void CacheBinding() {
	}

	/// <summary>
	/// The components must be cached before the first refresh, because CurrentText writes to them.
	/// </summary>
	void Start() {
		textMesh = GetComponent<TextMesh>();
		ccText = GetComponent<CCText>();
		layoutMesh = GetComponent<LayoutMesh>();
		
		UpdateToText();
	}

	void Awake() {
	}

	void OnEnable() {
		enabledBinds.Add( this );
	}

	void OnDisable() {
		enabledBinds.Remove( this );
	}

	public static void UpdateBinds() {
		foreach( BindTextMesh bind in enabledBinds ) {
			bind.UpdateToText();
		}
	}

	/// <summary>
	/// Walks the path one segment at a time, trying a property first and then a field. A segment
	/// that matches neither leaves the value and type unchanged. For example, with format "Speed:
	/// {0}" and a BindFormatSpeed in mph, a value of 10 becomes "Speed: 22.4mph".
	/// </summary>
	public void UpdateToText() {
		if( editing != null ) return;

        boundValue = null;

		if(path == null) return;
		
		int nameStart = 1;
		string[] parts = path.Split( '.' );
		
		BindRoot bindRoot = BindRoot.Instance;
		if( bindRoot && parts.Length > 0 && bindRoot.bindableObjects != null ) {
			BindRoot.Bindable root = bindRoot.bindableObjects.Find( delegate( BindRoot.Bindable bindable ) {
				return bindable.gameObject && bindable.gameObject.name == parts[0];
			} );
			object currentValue = null;
			Type currentType = null;
			if( root != null ) {
				currentType = Type.GetType( root.type );
				currentValue = root.gameObject.GetComponent( currentType );
			
				// Each step reads from the previous value. The type is then taken from the value
				// read, so later segments are looked up on the runtime type.
				for( nameStart = 1; nameStart < parts.Length; nameStart++ ) {
					
					PropertyInfo prop = currentType.GetProperty( parts[nameStart], BindingFlags.Instance | BindingFlags.IgnoreCase | BindingFlags.Public );
					try
					{
						if(prop == null) {
							FieldInfo field = currentType.GetField( parts[nameStart], BindingFlags.Instance | BindingFlags.IgnoreCase | BindingFlags.Public );
							if(field != null) {
								currentValue = field.GetValue( Convert.ChangeType( currentValue, currentType ));
								currentType = currentValue.GetType();
							}
						} else {
							currentValue = prop.GetValue(Convert.ChangeType( currentValue, currentType ), null);
							currentType = currentValue.GetType();
						}
						
					}
					catch(Exception ex) {
						// Joins the segments up to and including the failing one, so a failure at
						// "Engine" in "Car.Engine.Rpm" reports "Car.Engine".
						string pathToError = string.Empty; for(int j = 0; j <= nameStart; j++) { if(j > 0) pathToError += "."; pathToError += parts[j]; }
						Debug.LogError( "When trying to BindText '" + pathToError + "' " + ex.Message );
					}
				}
			}
			boundValue = currentValue;
			// A known type with no value shows "null (TypeName)". When no root matched, the type
			// is still null and the text becomes empty.
			if( currentValue == null ) {
				if ( currentType == null ) {
					text = string.Empty;
				} else {
					text = string.Format( format, "null (" + currentType.ToString() + ")" );
				}
			}
			else {
				if(formatter) {
					if(format != null && format.Length > 0) {
						text = string.Format( format, formatter.Format( currentValue ) );
					} else {
						text = formatter.Format( currentValue ).ToString();
					}
				} else {
					text = string.Format( format, currentValue );
				}
			}

			CurrentText = text;
		}
		else {
			// Reached when there is no BindRoot instance or its list is null. In that case the
			// text already shown is left unchanged.
			Debug.LogWarning( "BindTextMesh.UpdateToText called but no bindable root found" );
		}
	}

	/// <summary>
	/// Hands the text now displayed to the user's text input, aimed at this GameObject, and then
	/// tells the object's other components that editing has begun.
	/// </summary>
	public void OnRelease( UIUser user ) {
		if(allowEdit) {
			editing = user;
			
			user.GrabTextInput( gameObject, CurrentText );
			
			gameObject.SendMessage("OnStartEditingText");
		}
	}

	/// <summary>
	/// Mirrors each keystroke on screen. The bound value is not changed until return is pressed.
	/// </summary>
	void OnTextChanged( string newText ) {
		CurrentText = newText;
		
		if(layoutMesh) {
			layoutMesh.LayoutBase.InvalidateMeasure();
		}
	}

	/// <summary>
	/// Conversion or setter errors are logged, and text input is released either way.
	/// </summary>
	void OnReturnPressed( string newText ) {
		try {
			NewValue( newText );
		}
		catch(Exception ex) {
			Debug.LogError( "When trying to set BindText '" + path + "' " + ex.Message );
		}
		editing.GrabTextInput( null, null );

		gameObject.SendMessage("OnEndEditingText");
	}

	/// <summary>
	/// Walks the same path as UpdateToText, but also keeps the object before the last segment as
	/// the owner and the member matched there. The typed text is converted with Convert.ChangeType
	/// to the runtime type of the current value; for example, "12.5" becomes a Single when the
	/// bound member holds a float.
	/// </summary>
	public void NewValue( string newText ) {
		// Copied from code above:
		if(path == null) {
			return;
		}
		
		int nameStart = 1;
		string[] parts = path.Split( '.' );
		
		BindRoot bindRoot = BindRoot.Instance;
		if( parts.Length > 0 && bindRoot.bindableObjects != null ) {
			BindRoot.Bindable root = bindRoot.bindableObjects.Find( delegate( BindRoot.Bindable bindable ) {
				return bindable.gameObject && bindable.gameObject.name == parts[0];
			} );
			object currentValue = null;
			object previousValue = null; // Allows treating the previous object in the path as the "owner". Only works for setting, not getting.
			Type currentType = null;
			PropertyInfo prop = null;
			FieldInfo field = null;
			if( root != null ) {
				currentType = Type.GetType( root.type );
				Component component = root.gameObject.GetComponent( currentType );
				previousValue = component;
				currentValue = component;
				
				for( nameStart = 1; nameStart < parts.Length; nameStart++ ) {
					previousValue = currentValue;
					prop = currentType.GetProperty( parts[nameStart], BindingFlags.Instance | BindingFlags.IgnoreCase | BindingFlags.Public );
					if(prop == null) {
						field = currentType.GetField( parts[nameStart], BindingFlags.Instance | BindingFlags.IgnoreCase | BindingFlags.Public );
						if(field != null) {
							currentValue = field.GetValue( Convert.ChangeType( currentValue, currentType ) );
							currentType = currentValue.GetType();
						}
					} else {
						currentValue = prop.GetValue(Convert.ChangeType( currentValue, currentType ), null);
						currentType = currentValue.GetType();
					}
				}
			}
			// End copy from code above
			
			// Change the value:
			if(prop != null) {
				// The owner is the object one step back in the path, not the final value itself.
				prop.SetValue( previousValue, Convert.ChangeType( newText, currentType ), null );
			} else if(field != null) {
				object convertedValue = Convert.ChangeType( newText, currentType );
				field.SetValue( previousValue, convertedValue );
			}

			// Update the bound text
			UpdateToText();
		}
	}

	public float GetValueAsFloat() {
		if(path == null) {
			return 0.0f;
		}
		
		int nameStart = 1;
		string[] parts = path.Split( '.' );
		
		BindRoot bindRoot = BindRoot.Instance;
		if( parts.Length > 0 && bindRoot.bindableObjects != null ) {
			BindRoot.Bindable root = bindRoot.bindableObjects.Find( delegate( BindRoot.Bindable bindable ) {
				return bindable.gameObject && bindable.gameObject.name == parts[0];
			} );
			object currentValue = null;
			Type currentType = null;
			PropertyInfo prop = null;
			FieldInfo field = null;
			if( root != null ) {
				currentType = Type.GetType( root.type );
				currentValue = root.gameObject.GetComponent( currentType );
				
				for( nameStart = 1; nameStart < parts.Length; nameStart++ ) {
					prop = currentType.GetProperty( parts[nameStart], BindingFlags.Instance | BindingFlags.IgnoreCase | BindingFlags.Public );
					if(prop == null) {
						field = currentType.GetField( parts[nameStart], BindingFlags.Instance | BindingFlags.IgnoreCase | BindingFlags.Public );
						if(field != null) {
							currentValue = field.GetValue( Convert.ChangeType( currentValue, currentType ));
							currentType = currentValue.GetType();
						}
					} else {
						currentValue = prop.GetValue(Convert.ChangeType( currentValue, currentType ), null);
						currentType = currentValue.GetType();
					}
				}
			}
			
			return (float) (System.Convert.ToDouble(currentValue));
		}
		
		return 0.0f;
	}

	/// <summary>
	/// Ends editing without committing the typed text and shows the bound value again.
	/// </summary>
	void OnLoseTextInput( string newText ) {
		editing = null;
		UpdateToText();
		gameObject.SendMessage("OnEndEditingText");
	}
}
