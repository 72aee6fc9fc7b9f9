/*
 * Water volume trigger. When a ragdoll head enters, any fire on it is put out, with steam if it
 * was burning, and a buoyancy component is added once. Any entering rigidbody gets a splash chosen
 * by speed and object name, spawned at the water surface (the top of this object's collider) with
 * a matching sound. isInOceanBounds tests whether a point lies under the water and within its x
 * extent. The component subscribes to the level reset event only while enabled.
 */
using UnityEngine;

public class TFOcean : MonoBehaviour {
    /// <summary>
    /// Used in two ways: as the height added above the entering collider's top to set buoyancy
    /// water level, and as the depth below the surface a point must reach in isInOceanBounds.
    /// </summary>
    private const float heightAboveWater = 1.0f;

    public GameObject waterSplashPrefab;
    public GameObject smallSplashPrefab;
    public GameObject steamPrefab;

    void Start () 
	{
	}
	
	void Update() 
	{

	}

    void OnEnable()
    {
        TFGameMgr.ResetLevelEvent += new TFGameMgr.ResetLevel(Reset);
    }

    void OnDisable()
    {
        // Removing a newly created delegate works because delegate equality compares target and
        // method, not instance.
        TFGameMgr.ResetLevelEvent -= new TFGameMgr.ResetLevel(Reset);
    }

    void OnTriggerEnter (Collider collider) 
	{
        TFRagdollHead head = collider.gameObject.GetComponent<TFRagdollHead>();

        if (head != null)
        {
            if (head.IsOnFire())
            {
                DisplaySteamEffect( collider.transform.position);
            }

            head.ResetFire();

            BuoyancyForBike buoyancy = collider.gameObject.GetComponent<BuoyancyForBike>();

            if (buoyancy == null)
            {
                buoyancy = collider.gameObject.AddComponent<BuoyancyForBike>();
                // Here collider is the entering object, so a head whose bounds top is at y = 3
                // gets waterLevel 4; the component is only added if none exists yet.
                buoyancy.waterLevel = collider.bounds.max.y + heightAboveWater;
            }
        }

        if (collider.rigidbody != null)
        {
            DisplaySplashEffect(collider.transform.position, collider.rigidbody.velocity, collider.rigidbody.mass, collider.gameObject.name);
        }
	}
	
    void DisplaySplashEffect(Vector3 pos, Vector3 velocity, float mass, string gameObjectName)
    {
        // Speed above 2 picks a large splash, or a wheel splash for objects whose name contains
        // "Wheel"; slower entries get the small splash regardless of name.
        if(velocity.magnitude > 2.0f)
        {
            if(gameObjectName.Contains("Wheel") == false)
            {
                DisplaySplashLargeEffect(pos, velocity, mass);
            }
            else
            {
                DisplaySplashWheelEffect(pos, velocity, mass);
            }
        }
        else
        {
            DisplaySplashSmallEffect(pos, velocity, mass);
        }
    }

    void DisplaySteamEffect(Vector3 pos)
    {
        if (steamPrefab != null)
        {
            // In these helpers collider is this ocean's own collider, so effects spawn at the
            // entry point's x and z but at the water's top height.
            Vector3 splashPos = new Vector3(pos.x, collider.bounds.max.y, pos.z);
            GameObject.Instantiate(steamPrefab, splashPos, Quaternion.identity);
        }
    }


    void DisplaySplashSmallEffect(Vector3 pos, Vector3 velocity, float mass)
    {
        Vector3 splashPos = new Vector3(pos.x, collider.bounds.max.y, pos.z);

        GameObject.Instantiate(smallSplashPrefab, splashPos, Quaternion.identity);

        UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlaySound("Crash_WaterSplash", collider.transform, true, 0.5f, 2.0f);
        
    }

    /// <summary>
    /// Uses the same prefab as the small splash and differs only in the sound parameters.
    /// </summary>
    void DisplaySplashWheelEffect(Vector3 pos, Vector3 velocity, float mass)
    {
        Vector3 splashPos = new Vector3(pos.x, collider.bounds.max.y, pos.z);

        GameObject.Instantiate(smallSplashPrefab, splashPos, Quaternion.identity);

        UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlaySound("Crash_WaterSplash", collider.transform, true, 0.9f, 2.0f);
    }

    void DisplaySplashLargeEffect(Vector3 pos, Vector3 velocity, float mass)
    {
        Vector3 splashPos = new Vector3(pos.x, collider.bounds.max.y, pos.z);

        GameObject.Instantiate(waterSplashPrefab, splashPos, Quaternion.identity);

        UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlaySound("Crash_WaterSplash", collider.transform, true, 1.0f, 1.0f);

    }

    void Reset() 
	{

    }

    public bool isInOceanBounds(Vector3 position)
    {
        // The z coordinate is ignored; with the surface at y = 0, a point at y = -0.5 is outside
        // and one at y = -1.5 is inside if x lies between the bounds.
        if (position.y < collider.bounds.max.y - heightAboveWater)
        {
            if (position.x > collider.bounds.min.x)
            {
                if (position.x < collider.bounds.max.x)
                {
                    return true;
                }
            }
        }

        return false;
    }
}
