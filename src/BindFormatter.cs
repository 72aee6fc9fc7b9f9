/*
 * Abstract component that BindTextMesh calls to turn a bound value into display text before its
 * format string is applied.
 */
using UnityEngine;

public abstract class BindFormatter : MonoBehaviour {
	public abstract object Format( object o );
}
