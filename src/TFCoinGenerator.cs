using UnityEngine;

public class TFCoinGenerator : MonoBehaviour
{
	private const int numberCoins = 40;
	
	public GameObject coinPrefab;
	
	public GameObject[] coins;
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	public void Init(GameObject coinPrefab)
	{
		// Each call builds a fresh pool of 40 inactive coins; the parameter shadows the coinPrefab
		// field, which is left unchanged.
		coins = new GameObject[numberCoins];
		
		for( int i=0; i<numberCoins; ++i )
		{
			coins[i] = Instantiate(coinPrefab) as GameObject;
			coins[i].SetActive(false);
		}
	}
}
