/*
 * Fills an area with a random crowd at start-up. It collects the child transforms as spawn points
 * and shuffles them. A crowdPercentage share of them each get a crowd prefab with a random idle
 * animation, idle speed, shirt colour and head texture. The crowd's ambient sound is stopped when
 * the rider crashes and restarted by Reset.
 */
using UnityEngine;
using SmoothMoves;

public class Crowd : MonoBehaviour 
{
	public GameObject crowdPrefab = null;		
	public Color[] shirtColours;
	public Texture2D[] heads;
	public SmoothMoves.TextureAtlas atlas;
	public TFEnvironmentAudio crowdAudio;
	private Transform[] spawnPoints;		
	public float crowdPercentage = 0.5f;

	public enum CrowdState
	{
		happy,
		dissapointed
	};

	private void Start()
	{	
		// Clamped to 0–1 so that the spawn count below never exceeds the number of spawn points.
		if(crowdPercentage > 1)
		{
			crowdPercentage = 1;
		}
		else if(crowdPercentage < 0)
		{
			crowdPercentage = 0;
		}
	
		int i = 0;
		spawnPoints = new Transform[transform.childCount];
		foreach(Transform child in transform) 
		{
			spawnPoints[i] = child; 
			i++;	
		}							
		
		// The shuffle makes the first N points a random subset, so a partial crowd is spread
		// across the area.
		Reshuffle (spawnPoints);

		// For example, 10 children at 0.5 give RoundToInt(5) = 5 crowd members, in shuffled points
		// 0–4.
		for (int j = 0; j < Mathf.RoundToInt ((transform.childCount * crowdPercentage)); j++)
		{
	
			GameObject crowdMember = Instantiate (crowdPrefab, spawnPoints [j].position, spawnPoints [j].rotation) as GameObject;
			crowdMember.transform.parent = spawnPoints [j];
		 
			// The integer Random.Range excludes its upper bound, so this yields 0 or 1.
			int animClip = Random.Range (0, 2);

			if(animClip == 0)
			{
				crowdMember.animation.Play ("Crowd Idle");
				crowdMember.animation ["Crowd Idle"].speed = Random.Range(0.9f,1.1f);
			}
			else if(animClip == 1)
			{
				crowdMember.animation.Play("Crowd Idle 2");
				crowdMember.animation ["Crowd Idle 2"].speed = Random.Range(0.9f,1.1f);
			}

			// apply colour on their shirt
			SmoothMoves.Sprite body = crowdMember.transform.Find("Sprite Body").GetComponent<SmoothMoves.Sprite>();
			body.SetColor(shirtColours[Random.Range(0, shirtColours.Length)]);
			
			// apply head image
			SmoothMoves.Sprite head = crowdMember.transform.Find("Sprite Body/Sprite Head").GetComponent<SmoothMoves.Sprite>();
			head.SetTextureGUID(TFTextureManager.Instance.GetGUID(heads[Random.Range(0, heads.Length)].name));	
		}
	}
	
	public void RiderCrashed()
	{
		crowdAudio.StopSound(0.0f);
	}

	public void Reset()
	{
		crowdAudio.StartSound();
	}

	private void Reshuffle(Transform[] transforms)
	{
	    for (int a = 0; a < transforms.Length; a++) 
		{
	        Transform tmp = transforms[a];
	        // r can equal a, so an element may stay in place. Every ordering is reachable.
	        int r = Random.Range(a, transforms.Length);
	        transforms[a] = transforms[r];
	        transforms[r] = tmp;
	    }
	}
}
