/*
 * Button component whose OnPress handler has an empty body.
 */
using UnityEngine;

public class LevelLoadingButton : MonoBehaviour
{
    private void OnPress(UIUser user)
    {
    }
}
