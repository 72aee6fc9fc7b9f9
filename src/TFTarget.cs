/// <summary>
/// Marks an object as a target of kind Stop or Slow.
/// </summary>
public class TFTarget : UnityEngine.MonoBehaviour
{
    public enum TargetTypes
    {
        Stop,
        Slow
    }

    public TFTarget.TargetTypes targetType;
}
