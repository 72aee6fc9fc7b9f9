using UnityEngine;

/// <summary>
/// A part of the top info bar; FEInfoBar lays its active parts out side by side by their width.
/// </summary>
public class FEInfoBarComponent : MonoBehaviour
{
	public float width;
}
