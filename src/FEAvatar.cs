/*
 * Shows a player's avatar with picture, name and score. The properties push their values into the
 * text and image components as they are set. NameAlpha and ScoreVisible together decide whether
 * the name and score are shown. Start caches the text shadow materials and reapplies the current
 * alpha.
 */
using UnityEngine;

public class FEAvatar : MonoBehaviour 
{
    public Transform trophyTransform;
    
	public TDQStretch friendAvatar;
	public CCText friendName;
	public CCText scoreText;

	public GameObject hasChallenge;

	private Material shadowMaterial;
	private Material scoreShadowMaterial;

	private bool scoreVisible;
    private int score = 0;
    private User user;
	private float nameAlpha = -1f;
	
    public int Score
    {
		get
		{
		    return score;
		}

		set
		{
		    if(score != value)
		    {
		        score = value;
				
				if(scoreText)
				{
					scoreText.Text = score.ToString();
				}
			}
		}
	}

	public bool ScoreVisible
	{
	    get
	    {
	        return scoreVisible;
	    }

		set
		{
		    scoreVisible = value;
			// The score shows only while it is enabled and the name alpha is non-zero.
			scoreText.gameObject.active = scoreVisible && (nameAlpha != 0);
		}
	}
	
	public float NameAlpha
	{
	    get
	    {
	        return nameAlpha;
	    }

		set
		{
		    // An alpha of 0 hides the name and score. Other values show the name, and the score
		    // when ScoreVisible, and fade their colours and shadow materials.
		    if(nameAlpha != value)
		    {
				if(friendName)
				{	
					friendName.gameObject.active = (value != 0);
				}	

				if(scoreText)
				{
					scoreText.gameObject.active = scoreVisible && (value != 0);
				}			

		        nameAlpha = value;
	
		        // At zero the objects are already hidden, so their colours and shadows keep their
		        // previous alpha.
		        if(nameAlpha != 0)
		        {
					if(friendName)
					{		
						friendName.Color = UtilsColor.ReplaceAlpha(friendName.Color, nameAlpha);
						
						if(shadowMaterial)
						{		
							shadowMaterial.SetColor("_ShadowColor", UtilsColor.ReplaceAlpha(Color.black, nameAlpha));
						}
					}
					
					if(scoreText)
					{
						scoreText.Color = UtilsColor.ReplaceAlpha(scoreText.Color, nameAlpha);
						
						if(scoreShadowMaterial)
						{		
							scoreShadowMaterial.SetColor("_ShadowColor", UtilsColor.ReplaceAlpha(Color.black, nameAlpha));
						}
					}					
		        }
			}
		}
	}

    public User User
    {
		get
		{
		    return user;
		}

		set
		{
			user = value;

			if(friendAvatar)
			{		
				// A null user clears the picture and shows the name "Me".
				friendAvatar.Bitmap = user != null ? user.GetPicture() : null;
			}

			if(friendName)
			{	
				friendName.Text = user != null ? user.name : "Me";
			}
		}
	}
    
    // Use this for initialization
    void Start ()
    {
        if(trophyTransform)
        {
            trophyTransform.gameObject.active = false;
        }

		if(friendName)
		{
			MeshRenderer renderer = friendName.GetComponent<MeshRenderer>();

			shadowMaterial = renderer.material;
		}

		if(scoreText)
		{
			MeshRenderer renderer = scoreText.GetComponent<MeshRenderer>();
			
			scoreShadowMaterial = renderer.material;
			
			scoreText.Text = score.ToString();
		}

		float alphaTemp = nameAlpha;
		// The stored alpha is made different from the target so the setter's change check passes.
		// The setter then applies visibility, colours and shadow alpha with the now-cached
		// materials.
		nameAlpha -= 1.0f;
		NameAlpha = alphaTemp;
	}
}
