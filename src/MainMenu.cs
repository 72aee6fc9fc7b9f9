/*
 * Initializes the social system when the menu awakes and holds two serialized fields.
 */
using UnityEngine;


public class MainMenu : MonoBehaviour
{
	public Texture2D		FacebookButtonTexture;
	public string			MagicToken = string.Empty;
	
	void Awake()
	{
		SocialSystemManager.Initialize();
	}

}
