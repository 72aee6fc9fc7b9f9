/*
 * Applies cosmetic and physical choices to the rider rig. SetBike swaps body and wheel sprites on
 * the bone animation and the ragdoll, then sizes the wheel and sphere colliders from the bike
 * definition. SetSteve switches the rider materials and walks the ragdoll sprite tree to change
 * its atlas. Texture names are cached, so a repeated SetBike with the same textures skips the
 * swaps but still reapplies the physics values. Outfit-indexed arrays follow the RiderOutfit
 * order.
 */
using UnityEngine;
using SmoothMoves;
using Sprite = SmoothMoves.Sprite;
public class TFBikeSetup : MonoBehaviour {

	/// <summary>
	/// Atlas holding both the default sprites and the replacement ones named by bike definitions.
	/// </summary>
	const string bikeAtlasName = "SledAtlas";

	//Ragdolls
	public BoneAnimation scooterSteveBoneAnim = null;
	public Sprite ragdollBike = null;
	public Sprite ragdollWheelFront = null;
	public Sprite ragdollWheelBack = null;
	public TextureAtlas bikeAtlas = null;

	//Physics
	public WheelCollider frontWheelCollider = null;
	public WheelCollider backWheelCollider = null;
	public SphereCollider frontSphereCollider = null;
	public SphereCollider backSphereCollider = null;
	public SphereCollider ragdollFrontSphereCollider = null;
	public SphereCollider ragdollBackSphereCollider = null;

	//Ragdoll
	public Sprite ragdollBody;

	//Steve
	public enum RiderOutfit
	{
		normal,
		premium,
		secondary,
		skeleton,
		max
	}

	public TextureAtlas[] steveAtlases;
	public TextureAtlas[] headAtlases;

	private RiderOutfit currentOutfit;
	/// <summary>
	/// Starts null, so the first SetBike with a named texture always swaps.
	/// </summary>
	private string currentBodyTexture;
	private string currentWheelTexture;
	private string defaultBodyTexture = "Sled1";
	private string defaultWheelTexture = "Bike_Dirt_Wheel";




	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetBike(TFBikeDefinition bike)
	{
		// The bone is restored first so each swap starts from the default sprite,
		// defaultBodyTexture.
		if (currentBodyTexture != bike.bodyTexture)
		{
			//Restore
			scooterSteveBoneAnim.RestoreBoneTexture("Bike");
			
			Debug.Log("Swap " + bike.bodyTexture);
			ragdollBike.SetTextureGUID(UtilsMonoSingleton<TFTextureManager>.Instance.GetGUID(bike.bodyTexture));
			scooterSteveBoneAnim.SwapBoneTexture("Bike", bikeAtlasName, defaultBodyTexture, bikeAtlasName, bike.bodyTexture);
			currentBodyTexture = bike.bodyTexture;
		}

		if (currentWheelTexture != bike.wheelTexture)
		{
			// An empty name leaves the bones and ragdoll wheels unchanged but is still recorded,
			// so switching back to a named texture swaps again.
			if (bike.wheelTexture.Length > 0)
			{
				//Restore Front
				scooterSteveBoneAnim.RestoreBoneTexture("Wheel Front");
				
				//Restore Back
				scooterSteveBoneAnim.RestoreBoneTexture("Wheel Back");

				//Ragdoll: Swap
				ragdollWheelFront.SetTextureGUID(UtilsMonoSingleton<TFTextureManager>.Instance.GetGUID(bike.wheelTexture));
				ragdollWheelBack.SetTextureGUID(UtilsMonoSingleton<TFTextureManager>.Instance.GetGUID(bike.wheelTexture));
				
				//Front: Swap
				scooterSteveBoneAnim.SwapBoneTexture("Wheel Front", bikeAtlasName, defaultWheelTexture, bikeAtlasName, bike.wheelTexture);
				
				//Back: Swap
				scooterSteveBoneAnim.SwapBoneTexture("Wheel Back", bikeAtlasName, defaultWheelTexture, bikeAtlasName, bike.wheelTexture);
			}
			currentWheelTexture = bike.wheelTexture;
		}

		//Physics
		frontWheelCollider.radius = bike.wheelRadius;
		frontWheelCollider.suspensionDistance = bike.FrontSuspensionDistance;
		backWheelCollider.radius = bike.wheelRadius;
		backWheelCollider.suspensionDistance = bike.RearSuspensionDistance;
		// Sphere colliders sit 0.01 inside the wheel radius and ragdoll ones are scaled by 100, so
		// a radius of 0.5 gives 0.49 and 50.
		frontSphereCollider.radius = bike.wheelRadius - 0.01f;
		backSphereCollider.radius = bike.wheelRadius - 0.01f;
		if (ragdollFrontSphereCollider != null)
		{
			ragdollFrontSphereCollider.radius = bike.wheelRadius * Mathf.Sqrt(10000);	//Something to do with scaling
		}
		if (ragdollBackSphereCollider != null)
		{
			ragdollBackSphereCollider.radius = bike.wheelRadius * Mathf.Sqrt(10000);
		}
	}

	public RiderOutfit GetCurrentOutfit()
	{
		return currentOutfit;
	}

	public void SetSteve(RiderOutfit outfitType)
	{
		currentOutfit = outfitType;
		SetRagdollBoneTexture(ragdollBody, currentOutfit);
		// Index 0 holds the base material being swapped out; outfitType indexes both atlas arrays,
		// which need an entry for each outfit used.
		scooterSteveBoneAnim.SwapMaterial(steveAtlases[0].material, steveAtlases[(int)outfitType].material);
		scooterSteveBoneAnim.SwapMaterial(headAtlases[0].material, headAtlases[(int)outfitType].material);
	}

	/// <summary>
	/// Walks the ragdoll depth-first. Only sprites with TFRiderOutfit change atlas, and the walk
	/// continues only through children that carry a Sprite.
	/// </summary>
	void SetRagdollBoneTexture(Sprite ragdollBone, RiderOutfit outfitType)
	{
		//Change
		TFRiderOutfit riderOutfit = ragdollBone.GetComponent<TFRiderOutfit>();
		if (riderOutfit)
		{
			ragdollBone.SetAtlas(steveAtlases[(int)outfitType]);
			riderOutfit.ChangeOutfit(outfitType);
		}
		
		//Change children
		for (int x = 0; x < ragdollBone.transform.childCount; x++)
		{
			Transform child = ragdollBone.transform.GetChild(x);
			Sprite sprite = child.GetComponent<Sprite>();
			if (sprite)
			{
				SetRagdollBoneTexture(sprite, outfitType);
			}
		}
	}

	public TextureAtlas GetHeadAtlas()
	{
		return headAtlases[(int)currentOutfit];
	}
	
	/// <summary>
	/// Indexed by RiderOutfit, with four entries for normal, premium, secondary and skeleton.
	/// </summary>
	private string[] ragdollHeadPrefix = new string[]{"Steve/Heads/Profile/", "Premium/Heads/Profile/", "Secondary/Heads/Profile/", "Skeleton/Heads/Profile/"};
	
	public string GetRagdollHeadPrefix()
	{
		return ragdollHeadPrefix[(int)currentOutfit];
	}
}
