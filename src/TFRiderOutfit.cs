/*
 * Applies an outfit by setting this object's sprite texture to the GUID at the outfit's index in
 * textureGUIDs; it does nothing when there is no sprite.
 */
using UnityEngine;

public class TFRiderOutfit : MonoBehaviour
{
    public string[] textureGUIDs;
	
	// Use this for initialization
	void Start ()
	{   
	}
	
	public void ChangeOutfit( TFBikeSetup.RiderOutfit outfitType )
    {
        SmoothMoves.Sprite sprite = GetComponent<SmoothMoves.Sprite>();
        if( sprite )
        {
            sprite.SetTextureGUID( textureGUIDs[ (int)outfitType ] );
        }
    }
}
