/*
 * Keeps an endless track going by recycling a fixed pool of terrain pieces. ResetTerrain hides the
 * pool, puts one random normal piece at the starter position and appends a second. Update then
 * appends another piece each time the bike passes the origin of the second-newest piece. A
 * four-slot history of spawned indices stops any of the last three pieces from repeating and hides
 * the piece that drops out of it. The same reset and per-frame pass also scroll the parallax
 * background, move the distance and personal-best blimps, raise leaderboard friend signs to the
 * ground as the bike nears them, and recycle a pool of coins. Update does nothing until
 * ResetTerrain has set terrainsSpawned above zero, and ResetTerrain calls SetUp first, which
 * builds the pools only once.
 */
using UnityEngine;
using System;

public class TFEndlessTerrainMgr : MonoBehaviour {
	/// <summary>
	/// Markers and friend signs are first placed at this y and kept inactive there until a ground
	/// raycast lifts them near the bike.
	/// </summary>
	private const float defaultBlimpY = -20;
	private const float defaultBlimpZ = 46.5f;
	
	private const float defaultSignZ = 0.5f;
	
	/// <summary>
	/// Distance between successive distance blimps, in the units that TFJumpStats.GetDistanceScale
	/// divides into world x; it is also reused as the length of the ground raycast.
	/// </summary>
	private const float distanceMarkerInterval = 500;
	/// <summary>
	/// A blimp gets its ground height once its x is less than this many world units ahead of the
	/// bike.
	/// </summary>
	private const float distanceNeededToSetMarkerHeight = 150;
	/// <summary>
	/// Signs are raised once they are less than this far ahead of the bike, and recycled once they
	/// are this far behind it.
	/// </summary>
	private const float distanceNeededToSetSignHeight = 150;
	
	private const float signHeightFromGround = 0.0f;
	private const float blimpHeightFromGround = 25.0f;
	
	/// <summary>
	/// Number of most recent pieces that a new piece may not repeat; lastSpawnIndex holds one more
	/// slot so the piece leaving this window can be hidden.
	/// </summary>
	private const int terrainsBeforeRepeat = 3;
	
	/// <summary>
	/// Harsher pieces join the random pick only after more than this many pieces have been spawned.
	/// </summary>
	private const int terrinsNeededBeforeHarshTerrain = 10;
	
	public Transform background;
	public TDQStretch[] backgroundTextures;
	
	public GameObject[] terrain;
	public GameObject[] harsherTerrain;
	
	public Transform starterTerrain;
	
	public GameObject distancePrefab;
	private GameObject distanceMarker;
	
	public Vector3 defaultSignpostScale = Vector3.one;
	
	public GameObject signpostPrefab;
	public GameObject pbDistancePrefab;
	public GameObject coinPrefab;
	
	
	
    /// <summary>
    /// Spawn history with the newest at slot 0: slot 0 is the piece the next one attaches to, slot
    /// 1 is the piece whose x triggers the next spawn, and slot 3 is hidden on the next spawn; -1
    /// marks an empty slot.
    /// </summary>
    private int[] lastSpawnIndex;
    
    private int terrainsSpawned;
    
    private EndlessDanger dangerScript;
    
    private GameObject pbDistanceMarker;
	
	private EndlessFriendSign[] friendSigns;
	private int maxFriendSigns = 5;
	
	
    private CCText distanceText;
    private CCText pbDistanceText;
    
    private float lastDistanceMarkerPos;
    
    private Vector3 bikeStartPosition;
    
    private bool pbBlimpHeightSet;
    private bool distanceBlimpHeightSet;
    
    private bool pbSet;
    
    /// <summary>
    /// Fixed ring of pooled coins, handed out in order by SetUpCoin starting at nextCoin.
    /// </summary>
    private GameObject[] coinObjects;
    private int nextCoin;
    
    private bool initialised;
    private const int maxObjects = 200;
    
    private DLeaderboard friendsLeaderboard;
    private int leaderboardEntries;
    private int lastShownLeaderboardEntry;
    
    /// <summary>
    /// Index of the friend sign assigned most recently; it advances circularly over maxFriendSigns.
    /// </summary>
    private int lastSignUsed;
    
    /// <summary>
    /// Chunk components in the combined index order used by GetTerrain; an entry is null for a
    /// piece without the component.
    /// </summary>
    private TFEndlessTerrainChunk[] chunks;
    
	// Use this for initialization
	void Start() {
        SetUp();
	}

    private int[] orderedSpawnIndex = new int[3];
    /// <summary>
    /// Builds the markers, the coin pool and the friend sign pool; the initialised flag turns every
    /// later call from ResetTerrain into a no-op.
    /// </summary>
    private void SetUp() {
        if (initialised == true) {
            return;
        }
        if (GameObject.Find("Danger Ahead")){
            dangerScript = GameObject.Find("Danger Ahead").GetComponent<EndlessDanger>();
        }
        
        
        if (distancePrefab) {
            distanceMarker = Instantiate(distancePrefab, Vector3.zero, Quaternion.identity) as GameObject;
            
            distanceMarker.transform.parent = this.transform;
            
            distanceText = distanceMarker.GetComponentInChildren<CCText>();
            
            distanceMarker.SetActive(false);
        }
        
        
        if (pbDistancePrefab) {
            pbDistanceMarker = Instantiate(pbDistancePrefab, Vector3.zero, Quaternion.identity) as GameObject;
            
            pbDistanceMarker.transform.parent = this.transform;
            
            pbDistanceText = pbDistanceMarker.GetComponentInChildren<CCText>();
            
            pbDistanceMarker.SetActive(false);
        }
        
        if (coinPrefab) {
            coinObjects = new GameObject[maxObjects];
            
            for (int i = 0; i < maxObjects; ++i) {
                coinObjects[i] = Instantiate(coinPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                
                coinObjects[i].transform.parent = transform;
                
                coinObjects[i].SetActive(false);
            }
        }
        
        
        friendsLeaderboard = DLeaderboard.GetLeaderboard("leaderboard1");
        
        // The sign pool gets the entry count capped at 30; with no leaderboard it gets no signs at
        // all, so friendSigns stays null and UpdateFriendSigns returns early.
        if (friendsLeaderboard != null) {
            if (friendsLeaderboard.entries.Count > 30) {
                maxFriendSigns = 30;
            } else {
                maxFriendSigns = friendsLeaderboard.entries.Count;
            }
        } else {
            // must be the offline leaderboard 
            maxFriendSigns = 0;
        }
        
        
        if (signpostPrefab && maxFriendSigns > 0) {
            friendSigns = new EndlessFriendSign[maxFriendSigns];
            
            for (int i = 0; i < maxFriendSigns; ++i) {
                GameObject thisSign = Instantiate(signpostPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                
                friendSigns[i] = thisSign.GetComponent<EndlessFriendSign>();
                
                thisSign.transform.parent = transform;
                
                thisSign.SetActive(false);
            }
        }
        
        int numSpawnableTerrainPieces = GetTotalNumTerrainPieces();
        
        chunks = new TFEndlessTerrainChunk[numSpawnableTerrainPieces];
        for (int i = 0; i < numSpawnableTerrainPieces; ++i) {
            chunks[i] = GetTerrain(i).GetComponent<TFEndlessTerrainChunk>();
        }
        
        // find start position
        Transform startPos = this.transform.FindChild("BikeStartPosition");
        // A child named BikeStartPosition must exist; all marker and sign x values are measured
        // from its x.
        bikeStartPosition = startPos.position;
        
        initialised = true;
    }
    
    private void HideAllTerrain() {
        for (int i = 0; i < GetTotalNumTerrainPieces(); ++i) {
            GetTerrain(i).SetActive(false);
        }
    }
    
    // Update is called once per frame
	void Update() {
        if (terrainsSpawned > 0) {
            EndlessBackground();
            
            // The newest piece starts at the end of the second-newest, so passing the origin of
            // the second-newest piece adds a new piece before the bike reaches the end of the
            // track.
            if (TFGameMgr.Instance.newBike.transform.position.x > GetTerrain(lastSpawnIndex[1]).transform.position.x) {
                SpawnMoreTerrain();
            }
            
            UpdateDistanceMarkers();
            
            UpdateFriendSigns();
        }
    }
    
    /// <summary>
    /// Fills the signs with the top entries from rank 1 down, up to the pool size; later ranks are
    /// fed in by UpdateFriendSigns as signs behind the bike are freed. With no leaderboard,
    /// entriesToShow stays 0 and GetNthPlayer is never called.
    /// </summary>
    private void SetupFriendSigns() {
    
        lastShownLeaderboardEntry = 0;
        lastSignUsed = -1;
        
        if (friendsLeaderboard == null) {
            leaderboardEntries = 0;
        } else {
            leaderboardEntries = friendsLeaderboard.entries.Count;
        }
        
        
        
        lastShownLeaderboardEntry = 0;
        
        int entriesToShow = 0;
        if (leaderboardEntries > maxFriendSigns) {
            entriesToShow = maxFriendSigns;
        } else {
            entriesToShow = leaderboardEntries;
        }
        
        
        for (int i = 1; i <= entriesToShow; ++i) {
            DLeaderboard.Entry lbentry = friendsLeaderboard.GetNthPlayer(i);
            
            SetupFriendSign(lbentry, i);
        }
        
    }
    
    
    /// <summary>
    /// Nothing is placed for a null entry, a missing pool or a score of zero or less, but
    /// lastShownLeaderboardEntry still moves to position, so a skipped rank is not tried again.
    /// </summary>
    private void SetupFriendSign(DLeaderboard.Entry lbentry, int position) {
        if (lbentry != null && friendSigns != null && friendSigns[0] != null && GetScore(lbentry, position) > 0) {
            lastSignUsed++;
            
            // With 5 signs, the sign after index 4 is index 0, which overwrites the oldest
            // assignment.
            if (lastSignUsed >= maxFriendSigns) {
                lastSignUsed = 0;
            }
            
            // Example: a score of 300 with a distance scale of 2 puts the sign 150 units to the
            // right of the bike start.
            float dist = bikeStartPosition.x + GetScore(lbentry, position) / TFJumpStats.GetDistanceScale();
            
            float signZ = defaultSignZ + 0.01f;
            
            // Finds the smallest z among the other assigned signs within 5 units in x and puts the
            // new sign 0.01 below it: with no neighbour it lands at 0.5, after one at 0.5 it lands
            // at 0.49, and after another at 0.49 it lands at 0.48.
            for (int i = 0; i < maxFriendSigns; ++i) {
                if (i != lastSignUsed && friendSigns[i].ScoreSet()) {
                    if (Mathf.Abs(dist - friendSigns[i].transform.position.x) < 5.0f ) {
                        if (friendSigns[i].transform.position.z < signZ) {
                            signZ = friendSigns[i].transform.position.z;
                        }
                    }
                }
            }
            
            friendSigns[lastSignUsed].SetFriend(lbentry.user.GetPicture(), GetScore(lbentry, position));
            // The sign is left at defaultBlimpY and inactive, tilted by a random angle between -5
            // and 5 degrees; UpdateFriendSigns lifts it and shows it when the bike comes within
            // range.
            friendSigns[lastSignUsed].transform.position = new Vector3(dist, defaultBlimpY, signZ-0.01f);
            friendSigns[lastSignUsed].transform.rotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-5f, 5f));
            friendSigns[lastSignUsed].gameObject.SetActive(false);
            
            // A score under 50 still occupies a sign, but at zero scale.
            if (lbentry.Score < 50) {
                friendSigns[lastSignUsed].transform.localScale = Vector3.zero;
            } else {
                friendSigns[lastSignUsed].transform.localScale = defaultSignpostScale;
            }
        }
        
        lastShownLeaderboardEntry = position;
    }
    
    private int GetScore(DLeaderboard.Entry lbentry, int position) {
        int actualScore = lbentry.Score;
        return actualScore;
    }
    
    
    /// <summary>
    /// Treats terrain and harsherTerrain as one list: with 5 normal and 3 harsher pieces, index 6
    /// maps to harsherTerrain[1], and index 8 or above returns null.
    /// </summary>
    private GameObject GetTerrain(int terrainIdx) {
        if (terrainIdx < terrain.Length) {
            return terrain[terrainIdx];
        } else if (terrainIdx < terrain.Length + harsherTerrain.Length) {
            return harsherTerrain[terrainIdx-terrain.Length];
        }
        return null;
    }
    
    /// <summary>
    /// Harsher pieces sit after the normal ones in the combined order, so returning the total
    /// widens Random.Range to include them; otherwise only indices below terrain.Length can be
    /// drawn.
    /// </summary>
    private int GetNumSpawnableTerrainPieces(){
        if (terrainsSpawned > terrinsNeededBeforeHarshTerrain) {
            return GetTotalNumTerrainPieces();
        }
        return terrain.Length;
    }
    
    private int GetTotalNumTerrainPieces() {
        return terrain.Length + harsherTerrain.Length;
    }
    
    private void InitSpawnIdx() {
        lastSpawnIndex = new int[terrainsBeforeRepeat+1];
        
        for (int i = 0; i < terrainsBeforeRepeat + 1; ++i) {
            lastSpawnIndex[i] = -1;
        }
        
        terrainsSpawned = 0;
    }
    
    private float backgroundScaleMod;
    
    private Vector3 camPos;
    
    private float camCurPos;
    private float camLastPos;
    private float camDistance;
    
    /// <summary>
    /// Scales the background with the camera's orthographic size (size 9 gives scale 1, size 18
    /// gives 2) and centres it on the camera. It then shifts each layer left by a share of the
    /// distance the camera moved in x since the last call.
    /// </summary>
    private void EndlessBackground() {
        
        backgroundScaleMod = TFGameMgr.Instance.GetCurrentGameCamera().orthographicSize/9.0f;
        background.localScale = new Vector3(backgroundScaleMod, backgroundScaleMod, 1);
        
        camPos = TFGameMgr.Instance.GetCurrentGameCamera().transform.position;

            background.transform.position = new Vector3(camPos.x, camPos.y, 0);

        Vector3 oldPos = TFGameMgr.Instance.GetCurrentGameCamera().ScreenToWorldPoint(Vector3.one * 0.1f);

        camCurPos = camPos.x;
        camDistance = camCurPos - camLastPos;
        camLastPos = camCurPos;
        
        int i = 0;
        foreach (TDQStretch backgroundLayer in backgroundTextures) {
            // Layer i moves at 1/(10+5i) of the camera's movement, so layer 0 moves at 1/10, layer
            // 1 at 1/15, and each later layer drifts more slowly.
            backgroundLayer.transform.localPosition = new Vector3(backgroundLayer.transform.localPosition.x - camDistance / (10 + (5*i)), backgroundLayer.transform.localPosition.y, backgroundLayer.transform.localPosition.z);
            // The wrap bound is the bitmap width in texels divided by 100: a 2048-texel layer that
            // reaches -20.48 jumps to +20.48, and anything past +20.48 is clamped there.
            if (backgroundLayer.transform.localPosition.x <= -backgroundLayer.Bitmap.SizeInTexels.x/100.0f) {
                backgroundLayer.transform.localPosition = new Vector3(backgroundLayer.Bitmap.SizeInTexels.x/100.0f, backgroundLayer.transform.localPosition.y, backgroundLayer.transform.localPosition.z);
            } else if (backgroundLayer.transform.localPosition.x > backgroundLayer.Bitmap.SizeInTexels.x/100.0f) {
                 backgroundLayer.transform.localPosition = new Vector3(backgroundLayer.Bitmap.SizeInTexels.x/100.0f, backgroundLayer.transform.localPosition.y, backgroundLayer.transform.localPosition.z);
            }
            
            ++i;
        }
    }

    /// <summary>
    /// Appends one piece at the spline end of the newest piece, resets its contents, hides the
    /// piece dropping out of the history and shifts the history along. It needs lastSpawnIndex[0]
    /// to name a valid piece, which ResetTerrain provides.
    /// </summary>
    private void SpawnMoreTerrain()
    {
        int idx = GetNextTerrainSanta();
        
        RageSpline prevTerrainSpline = GetTerrain(lastSpawnIndex[0]).GetComponent<RageSpline>();
        
        // The last spline point is in the previous piece's local space, which is why the new piece
        // is parented to that piece before its local position is set.
        Vector3 pos = prevTerrainSpline.spline.points[prevTerrainSpline.GetLastIndex()].point;
        
        GetTerrain(idx).SetActive(true);
        
        //spawn new one next to end of last one. To do this, parent temporarily to previously spawned then unparent
        GetTerrain(idx).transform.parent = GetTerrain(lastSpawnIndex[0]).transform;
        
        GetTerrain(idx).transform.localPosition = pos;
        // Assigning transform.parent keeps the world position, so the piece stays at the end of
        // the previous one after moving back under the manager.
        GetTerrain(idx).transform.parent = this.transform;
        
        if (GetTerrain(idx).transform.Find("Foliage")) {
            GetTerrain(idx).transform.Find("Foliage").GetComponent<EndlessFoliage>().RandomiseFoliageAppearance();
        }
        
        ResetTerrain(idx);
        
        
        //hide chunk that will be 'behind' the bike after 4th one is spawned.
        if (lastSpawnIndex[terrainsBeforeRepeat] != -1) {
            // GetNextTerrainSanta does not exclude slot 3, so the new piece can be the one now
            // dropping out; hiding it in that case would hide the piece just placed.
            if (lastSpawnIndex[terrainsBeforeRepeat] != idx) {
                GetTerrain(lastSpawnIndex[terrainsBeforeRepeat]).SetActive(false);
            }
        }
        
        
        
        
        for (int i = terrainsBeforeRepeat; i > 0; --i) {
            lastSpawnIndex[i] = lastSpawnIndex[i-1];
        }
        
        lastSpawnIndex[0] = idx;
        
        
        // This count decides when GetNumSpawnableTerrainPieces starts to include harsher pieces.
        ++terrainsSpawned;
        
        
        // The lookup is retried on every spawn until the Danger Ahead object exists; after that,
        // SetDangerObject is called once per spawn.
        if (!dangerScript && GameObject.Find("Danger Ahead")) {
            dangerScript = GameObject.Find("Danger Ahead").GetComponent<EndlessDanger>();
        }
        
        if (dangerScript) {
            dangerScript.SetDangerObject();
        }
    }
    
    
    /// <summary>
    /// Draws a random start index and probes forward with wraparound for a piece that is not in
    /// history slots 0 to 2 and whose chunk is either absent or reports CanUse(). Example: with 4
    /// spawnable pieces, history 2, 0, 1 and a draw of 1, pieces 1 and 2 are rejected and piece 3
    /// is taken if usable. If every candidate fails, the loop returns to the start and that index
    /// is returned anyway.
    /// </summary>
    private int GetNextTerrainSanta() {
        int numSpawnableTerrainPieces = GetNumSpawnableTerrainPieces();
        
        int randIdx = UnityEngine.Random.Range(0, numSpawnableTerrainPieces);
        int startIdx = randIdx;
        

        do {
            bool spawnablePiece = true;
            
            for (int i =0; i < terrainsBeforeRepeat; ++i) {
                if (lastSpawnIndex[i] == randIdx) {
                    spawnablePiece = false;
                    break;
                }
            }
            
            
            if (spawnablePiece && (chunks[randIdx] == null || chunks[randIdx].CanUse() == true)) {
                break;
            }
            
            ++randIdx;
            if (randIdx >= numSpawnableTerrainPieces) {
                randIdx = 0;
            }
        } while (randIdx != startIdx);
        
        return randIdx;
    }
    
    private int GetNextTerrainEndless() {
        int numSpawnableTerrainPieces;
        
        
        if (terrainsSpawned < terrainsBeforeRepeat) {
            numSpawnableTerrainPieces = terrainsSpawned;
        }else {
            numSpawnableTerrainPieces = terrainsBeforeRepeat;
        }
        
        
        int randIdx = UnityEngine.Random.Range(0, GetNumSpawnableTerrainPieces() - numSpawnableTerrainPieces);
       
        
        for (int i = 0; i<terrainsBeforeRepeat; ++i) {
            orderedSpawnIndex[i] = -1;
        }
        
        int currPos = -1;
        
        for (int i =0; i<terrainsBeforeRepeat; ++i) {
            int lastCheckedPos = -1;
            for (int j = 0; j < numSpawnableTerrainPieces; ++j) {
                if (lastSpawnIndex[j] != -1) {
                    if (lastCheckedPos == -1 && lastSpawnIndex[j] > currPos) {
                        lastCheckedPos = lastSpawnIndex[j];
                    }else if (lastSpawnIndex[j] > currPos && lastSpawnIndex[j] < lastCheckedPos) {
                        lastCheckedPos = lastSpawnIndex[j];
                    }
                } else {
                    lastCheckedPos = -1;
                }
            }
            
            orderedSpawnIndex[i] = lastCheckedPos;
            currPos = lastCheckedPos;
        }
        
        for (int i = 0; i < numSpawnableTerrainPieces; ++i) {
            if (orderedSpawnIndex[i] != -1) {
                if (randIdx >= orderedSpawnIndex[i]) {
                    ++randIdx;
                }
            }
       }
        
        return randIdx;
    }
    
    
    /// <summary>
    /// Rebuilds the run: it calls SetUp, hides every piece and draws the first piece from normal
    /// pieces only, because terrainsSpawned is 0. That piece goes to starterTerrain, and
    /// SpawnMoreTerrain adds a second, which leaves two entries in the history and terrainsSpawned
    /// at 2.
    /// </summary>
    public void ResetTerrain() {
        SetUp();
        
        HideAllTerrain();
        
        InitSpawnIdx();
        for (int i = 0; i < terrainsBeforeRepeat+1; ++i) {
            lastSpawnIndex[i] = -1;
        }
        terrainsSpawned = 0;
        
        int piece0 = UnityEngine.Random.Range(0, GetNumSpawnableTerrainPieces());
        
        
        for (int i = 0; i < GetTotalNumTerrainPieces(); ++i) {
            if (i == piece0) {
                GetTerrain(i).SetActive(true);
                
                GetTerrain(i).transform.position = starterTerrain.position;
            } else {
                // Unused pieces are parked far to the left, each 200 lower than the one before, so
                // parked pieces do not overlap each other.
                GetTerrain(i).transform.localPosition = new Vector3(-400, -200*i, -3.5f);
            }
            lastSpawnIndex[0] = piece0;
            terrainsSpawned = 1;
            
            ResetTerrain(i);
        }
        
        
        nextCoin = 0;
        for (int i = 0; i < maxObjects; ++i) {
            // Without a coinPrefab there is no pool, so the loop exits at once.
            if (coinObjects == null) {
                break;
            }
            coinObjects[i].SetActive(false);
        }
        
        //scroll back to the default stat
        
        foreach (TDQStretch backgroundLayer in backgroundTextures) {
            // Layers go back to x 0, the middle of their wrap range.
            backgroundLayer.transform.localPosition = new Vector3(0, backgroundLayer.transform.localPosition.y, backgroundLayer.transform.localPosition.z);
        }
        
        SpawnMoreTerrain();
        
        
        ResetDistanceMarkers();
        
        SetupFriendSigns();
    }
    
    /// <summary>
    /// The Obstacles child and its EndlessDestructable are both optional.
    /// </summary>
    private void ResetObstacles(int terrainID) {
        Transform obsTransform = GetTerrain(terrainID).transform.Find("Obstacles");
        if (obsTransform) {
            EndlessDestructable ett = obsTransform.GetComponent<EndlessDestructable>();
            if (ett != null)
            {
                ett.ResetObstacle();
            }
        }
    }
    
    private void ResetCollectables(int terrainID) {
        Transform obsTransform = GetTerrain(terrainID).transform.Find("Collectables");
        if (obsTransform) {
            // Unlike the obstacles, a Collectables child must carry an EndlessCollectables
            // component.
            obsTransform.GetComponent<EndlessCollectables>().ResetCollectables();
        }
    }
    
    private void ResetRampObjects(int terrainID) {
        TFEndlessRampTrigger ramps = GetTerrain(terrainID).GetComponentInChildren<TFEndlessRampTrigger>();
        
        if (ramps) {
            ramps.ResetObjects();
        }
    }
    
    /// <summary>
    /// The distance blimp starts at the first interval of 500. The best-distance blimp is placed
    /// only if a best distance above zero is stored; otherwise pbSet stays false and that blimp is
    /// never raised.
    /// </summary>
    private void ResetDistanceMarkers() {
        if (distanceMarker) {
            PlaceMarkerAtPosition(distanceMarker, distanceMarkerInterval, distanceText);
            lastDistanceMarkerPos = distanceMarkerInterval;
            distanceBlimpHeightSet = false;
            
        }
        
        if (pbDistanceMarker) {
            float bestDistance = TFPlayerStats.GetStat(TFPlayerStats.StatType.bestDistance);
            
            if (bestDistance > 0) {
                pbSet = true;
                PlaceMarkerAtPosition(pbDistanceMarker, bestDistance, pbDistanceText, true);
                pbBlimpHeightSet = false;
            } else {
                pbSet = false;
            }
        }
    }
    
    private void PlaceMarkerAtPosition(GameObject marker, float xPos, CCText markerText, bool best = false) {
        marker.SetActive(false);
        
        // Converts the distance to world x through the distance scale, measured from the bike
        // start, and parks the marker at the blimp y and z.
        marker.transform.position = new Vector3(bikeStartPosition.x + xPos / TFJumpStats.GetDistanceScale(), defaultBlimpY, defaultBlimpZ);
        
        if (best == true) {
            // "F0" rounds to whole metres, so 1234.6 is shown as 1235m; the best marker puts a
            // localized title before the number.
            markerText.Text = Language.Get("LongestRunTitle") + " - " + xPos.ToString("F0") + "m";
        } else {
            markerText.Text = xPos.ToString("F0") + "m";
        }
    }

    private void ResetTerrain(int terrainID)
    {
        ResetObstacles(terrainID);
        
        ResetCollectables(terrainID);
        
        ResetRampObjects(terrainID);
    }
    
	public GameObject GetReSpawnPosition() {
		// Takes the respawn point from the second-newest piece, which must have a child named
		// Respawn Point.
		Transform respawnPoint = GetTerrain(lastSpawnIndex[1]).transform.FindChild("Respawn Point");
		return respawnPoint.gameObject;
	}
	
	/// <summary>
	/// Runs three passes: it raises signs that are near or behind the bike, recycles signs that are
	/// far behind, and then refills freed signs with the next leaderboard ranks.
	/// </summary>
	private void UpdateFriendSigns() {
        if (friendSigns == null || friendSigns[0] == null) {
            return;
        }
        
        //go through each friend sign, if its in view, move it up from under ground to above ground
        for (int i = 0; i < maxFriendSigns; ++i) {
            if (friendSigns[i].ScoreSet() && friendSigns[i].IsHeightSet() == false) {
                // The difference is negative for a sign behind the bike, so such a sign also
                // passes this test.
                if (friendSigns[i].transform.position.x - TFGameMgr.Instance.newBike.transform.position.x < distanceNeededToSetSignHeight) {
                    float newHeight;
                    if (GetGroundHeightAtPosition(friendSigns[i].transform.position, out newHeight)) {
                        friendSigns[i].gameObject.SetActive(false);
                        // A sign is placed right at the ground hit, while blimps are placed
                        // blimpHeightFromGround above it.
                        friendSigns[i].transform.position = new Vector3(friendSigns[i].transform.position.x, newHeight, friendSigns[i].transform.position.z);
                        friendSigns[i].HeightSet();
                        friendSigns[i].gameObject.SetActive(true);
                    }
                    
                }
            }
        }
        
        //if any signs are off-screen, reset them, then set it up for a new friend if required
        bool signReset = false;
        for (int i = 0; i < maxFriendSigns; ++i) {
            if (friendSigns[i].ScoreSet()) {
                if (friendSigns[i].transform.position.x < TFGameMgr.Instance.newBike.transform.position.x - distanceNeededToSetSignHeight) {
                    friendSigns[i].Reset();
                    friendSigns[i].gameObject.SetActive(false);
                    
                    
                    if (signReset == false) {
                        signReset = true;
                    }
                    
                }
            }
        }
        
        if (signReset == true) {
            // Refills only while ranks remain, that is while lastShownLeaderboardEntry is at most
            // leaderboardEntries; each free sign takes the next rank in turn.
            if (lastShownLeaderboardEntry < leaderboardEntries+1) {
                
                for (int i = 0; i < maxFriendSigns; ++i) {
                    if (friendSigns[i].ScoreSet() == false) {
                        lastShownLeaderboardEntry++;
                        DLeaderboard.Entry lbentry = friendsLeaderboard.GetNthPlayer(lastShownLeaderboardEntry);
                        
                        SetupFriendSign(lbentry, lastShownLeaderboardEntry);
                    }
                }
            }
        }
    }

    private void UpdateDistanceMarkers() {
        // The marker moves on once the run passes the halfway point to the next interval: a marker
        // at 500 moves to 1000 when the current distance exceeds 750.
        if (TFGameMgr.Instance.BikeJump.GetCurrentDistance() > lastDistanceMarkerPos + (distanceMarkerInterval/2)) {
            lastDistanceMarkerPos += distanceMarkerInterval;
            PlaceMarkerAtPosition(distanceMarker, lastDistanceMarkerPos, distanceText);
            distanceBlimpHeightSet = false;
        
        }
        
        if (distanceMarker && distanceBlimpHeightSet == false) {
            if (distanceMarker.transform.position.x - TFGameMgr.Instance.newBike.transform.position.x < distanceNeededToSetMarkerHeight) {
                float newHeight;
                if (GetGroundHeightAtPosition(distanceMarker.transform.position, out newHeight)) {
                    distanceMarker.SetActive(false);
                
                    distanceMarker.transform.position = new Vector3(distanceMarker.transform.position.x, newHeight + blimpHeightFromGround, distanceMarker.transform.position.z);
                    
                    distanceBlimpHeightSet = true;
                    
                    distanceMarker.SetActive(true);
                }
            }
        }
        
        
        // The best-distance blimp is raised at most once per reset, and only when a best distance
        // exists.
        if (pbDistanceMarker && pbSet && pbBlimpHeightSet == false) {
            if (pbDistanceMarker.transform.position.x - TFGameMgr.Instance.newBike.transform.position.x < distanceNeededToSetMarkerHeight) {
                float newHeight;
                if (GetGroundHeightAtPosition(pbDistanceMarker.transform.position, out newHeight)) {
                    pbDistanceMarker.transform.position = new Vector3(pbDistanceMarker.transform.position.x, newHeight + blimpHeightFromGround, pbDistanceMarker.transform.position.z);
                    
                    pbBlimpHeightSet = true;
                    
                    pbDistanceMarker.SetActive(true);
                }
            }
        }
    }
    
	
	private bool GetGroundHeightAtPosition(Vector3 position, out float groundPos) {
        RaycastHit[] hits;
		Vector3 direction = new Vector3(0, -1, 0);
        
		Vector3 startPos = new Vector3(position.x, position.y + 100, 0);
		groundPos = 0.0f;
        
		// Casts downward from 100 units above the point, at z 0, for up to 500 units, ignoring the
		// two named layers; a marker parked at y -20 is probed from y 80 down to -420.
		hits = Physics.RaycastAll(startPos, direction, distanceMarkerInterval, ~((1 << LayerMask.NameToLayer("LandscapeCameraGuide")) | (1 << LayerMask.NameToLayer("landscape"))));
		
		
		// Uses the y of the first element of the hit array; with no hit it returns false and
		// groundPos stays 0.
		for (int i = 0; i < hits.Length; ++i) {
			groundPos = hits[i].point.y;
            return true;
		}
		
		return false;
	}
    
    /// <summary>
    /// Activates the next pooled coin, sends it Reset with timeStep and moves it to position; after
    /// 200 coins the index wraps and the oldest coin is reused. The pool exists only if coinPrefab
    /// was set.
    /// </summary>
    public void SetUpCoin(Vector3 position, float timeStep) {
        
        coinObjects[nextCoin].SetActive(true);
        coinObjects[nextCoin].SendMessage("Reset", timeStep);
        coinObjects[nextCoin].transform.position = position;
        
        ++nextCoin;
        if (nextCoin >= maxObjects) {
            nextCoin = 0;
        }
    }
}
