/*
 * Gives hover and press feedback by setting the object's local scale and passing a colour and a
 * time to a TDColor component, which it enables. A release returns to the hover scale and colour.
 * Only losing hover restores scale one and normalColor.
 */
using UnityEngine;

public class UIButtonOver : MonoBehaviour
{
    public TDColor tdColor;
    public Vector3 overScale = new Vector3(1.2f, 1.2f, 1.2f);
    public Vector3 pressScale = new Vector3(1.1f, 1.1f, 1.1f);
    public Color overColor = Color.white;
    public float overTime = 0.5f;
    public Color normalColor = Color.white;
    public float normalTime = 0.5f;
    public Color pressedColor = Color.white;
    public float pressedTime = 0.5f;
    
    void Start()
    {
        // Replaces any tdColor set in the inspector with the one on this object, which is null if
        // there is none.
        tdColor = GetComponent(typeof(TDColor)) as TDColor;
    }
    
    void SetColor(Color col, float time)
    {
        // Without a TDColor, only the scale changes.
        if(tdColor != null)
        {
            tdColor.color = col;
            tdColor.time = time;
            tdColor.enabled = true;
        }
    }
    
    void OnOver(UIUser user)
    {
        transform.localScale = overScale;
        SetColor(overColor, overTime);
    }
    void OnLoseOver(UIUser user)
    {
        transform.localScale = Vector3.one;
        SetColor(normalColor, normalTime);
    }
    void OnPress(UIUser user)
    {
        transform.localScale = pressScale;
        SetColor(pressedColor, pressedTime);
    }
    void OnRelease(UIUser user)
    {
        transform.localScale = overScale;
        SetColor(overColor, overTime);
    }
}
