using UnityEngine;

/// <summary>
/// A bitmap font asset of the CCText system; its glyph art is not here.
/// </summary>
public class CCFont : MonoBehaviour
{
}
