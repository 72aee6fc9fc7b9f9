using UnityEngine;

public abstract class TFLevelConfig : MonoBehaviour {
    public TFLevelObject[] objects;

    /// <summary>
    /// Calls the per-object Apply on every instance of every listed obstacle, skipping null
    /// instances.
    /// </summary>
    public void Apply()
    {
		// For all objects to config ...
        foreach (TFLevelObject obstacle in objects)
        {
			// Foreach instance of said obstacle ...
            GameObject[] instances = obstacle.Obstacles;
            foreach (GameObject instance in instances)
            {
                if (instance != null)
                {
                    // Configure the instance ...
                    Apply(instance);
                }
            }
        }
    }
    /// <summary>
    /// Called once per non-null obstacle instance by Apply.
    /// </summary>
    public abstract void Apply(GameObject o);
}
