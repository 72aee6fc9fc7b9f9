/*
 * Keeps a fixed pool of obstacles, with one hidden instance per prefab parented under the endless
 * terrain manager, and uses this object's child transforms as spawn points. ResetObstacle restores
 * any listed ice and returns every obstacle to the pool. It then goes through the spawn points
 * and, by chance, places a randomly picked unused obstacle at each one, so no prefab appears twice
 * in one layout.
 */
using UnityEngine;

public class EndlessDestructable : MonoBehaviour
{
    public GameObject[] obstaclePrefabs;
    public EndlessIce[] endlessIce;
    private GameObject[] instancedPrefabs;
    private Transform[] spawnPoints;
    private bool[] obstacleAvailable;
    public int chanceOfObstacle = 60;

    void Start()
    {
        instancedPrefabs = new GameObject[obstaclePrefabs.Length];
        obstacleAvailable = new bool[obstaclePrefabs.Length];

        TFEndlessTerrainMgr terrain = FindObjectOfType(typeof(TFEndlessTerrainMgr)) as TFEndlessTerrainMgr;

        for (int i = 0; i < obstaclePrefabs.Length; i++)
        {
            instancedPrefabs[i] = Instantiate(obstaclePrefabs[i]) as GameObject;
            // Parenting to the terrain manager's transform makes each obstacle follow the terrain
            // rather than this object.
            instancedPrefabs[i].transform.parent = terrain.transform;
            Reset(i);
            instancedPrefabs[i].SetActive(false);
            obstacleAvailable[i] = true;
        }

        spawnPoints = new Transform[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            spawnPoints[i] = transform.GetChild(i);
        }
        ResetObstacle();
    }

    public void Reset(int idx)
    {
        EndlessDestructableChild[] children = instancedPrefabs[idx].GetComponentsInChildren<EndlessDestructableChild>();
        foreach (EndlessDestructableChild edc in children)
        {
            edc.Reset();
        }
    }

    public void ResetObstacle()
    {
        // Returns without doing anything when called before Start has built the pool.
        if (instancedPrefabs == null)
        {
            return;
        }

        if (endlessIce.Length > 0)
        {
            foreach(EndlessIce ice in endlessIce)
            {
                ice.Reset();
            }
        }
        for (int i = 0; i < instancedPrefabs.Length; i++)
        {
            Reset(i);
            instancedPrefabs[i].SetActive(false);
            obstacleAvailable[i] = true;
        }

        for (int i = 0; i < spawnPoints.Length; i++)
        {
            int avail = 0;
            for (int j = 0; j < obstacleAvailable.Length; j++)
            {
                if (obstacleAvailable[j])
                {
                    avail++;
                }
            }
            // Integer Random.Range excludes 100, so the roll is 0 to 99 and passes on
            // chanceOfObstacle + 1 values: the default 60 gives a 61% chance, and 99 or more
            // places an obstacle whenever one is free. Once avail reaches zero, the remaining
            // spawn points stay empty.
            if (avail > 0 && Random.Range(0, 100) <= chanceOfObstacle)
            {
                // Picks the chosen-th free slot: with flags [true, false, true] and chosen 1,
                // index 0 is counted as 0, index 1 is skipped and index 2 is taken.
                int chosen = Random.Range(0, avail);
                int count = 0;
                for (int j = 0; j < obstacleAvailable.Length; j++)
                {
                    if (obstacleAvailable[j])
                    {

                        if (count == chosen)
                        {
                            instancedPrefabs[j].transform.position = spawnPoints[i].transform.position;
                            instancedPrefabs[j].transform.localRotation = Quaternion.identity;
                            instancedPrefabs[j].SetActive(true);
                            obstacleAvailable[j] = false;
                            break;
                        }
                        count++;
                    }
                }
            }
        }
    }
}
