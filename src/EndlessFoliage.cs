/*
 * Randomly shows or hides the renderer of each direct child of the bushes and trees transforms,
 * and skips a group that is not assigned.
 */
using UnityEngine;

public class EndlessFoliage : MonoBehaviour
{
    public Transform bushes;
    public Transform trees;

	// Use this for initialization
	void Start ()
    {
        RandomiseFoliageAppearance();
	}

    public void RandomiseFoliageAppearance()
    {
        if (bushes)
        {
            foreach (Transform bush in bushes)
            {
                // Integer Random.Range excludes the upper bound, so this returns 0 or 1, giving
                // each child an even chance.
                if (Random.Range(0, 2) == 0)
                {
                    bush.renderer.enabled = true;
                }
                else
                {
                    bush.renderer.enabled = false;
                }
            }
        }

        if (trees)
        {
            foreach (Transform tree in trees)
            {
                if (Random.Range(0, 2) == 0)
                {
                    tree.renderer.enabled = true;
                }
                else
                {
                    tree.renderer.enabled = false;
                }
            }
        }
    }
}
