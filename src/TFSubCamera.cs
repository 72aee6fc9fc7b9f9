/// <summary>
/// Fits the camera to a full-width, vertically centred band covering percentageHeight of the
/// screen, and recomputes only when that value changes, including in edit mode.
/// </summary>
[UnityEngine.RequireComponent(typeof(UnityEngine.Camera))]
[UnityEngine.ExecuteInEditMode]
public class TFSubCamera : UnityEngine.MonoBehaviour
{
    private UnityEngine.Camera ourCamera;

    public float percentageHeight = 0.5f;

    public float fullHeightInPixels = 1536f;

    private float lastPercentHeight = -1f;

    private void Start()
    {
        ourCamera = GetComponent<UnityEngine.Camera>();
        UpdateCamera();
    }

    public void UpdateCamera()
    {
        if (lastPercentHeight != percentageHeight)
        {
            lastPercentHeight = percentageHeight;
            // Halving, rounding and then doubling keeps the band an even number of pixels so it
            // centres evenly: 0.5 on a 768-pixel screen gives 384 px, rect y 0.25 and orthographic
            // size 384.
            float heightPixels = UnityEngine.Mathf.Round(percentageHeight * UnityEngine.Screen.height * 0.5f);
            heightPixels *= 2f;
            float heightFraction = heightPixels / UnityEngine.Screen.height;
            ourCamera.rect = new UnityEngine.Rect(0f, (1f - heightFraction) / 2f, 1f, heightFraction);
            ourCamera.orthographicSize = heightFraction * fullHeightInPixels * 0.5f;
        }
    }
}
