/*
 * Labels a TFPages scroller with "Series N" for the nearest page, fading the text and its shadow
 * as the scroll moves off a whole page.
 */
using UnityEngine;

public class FELevelSelectUpdatePage : MonoBehaviour
{
	private CCText seriesNo;
	public TFPages pages;

	private Material shadowMaterial;

	// Use this for initialization
	void Start ()
	{
		seriesNo = GetComponent<CCText>();
		MeshRenderer shadowRenderer = seriesNo.GetComponent<MeshRenderer>();
		shadowMaterial = shadowRenderer.material;
	
		if(pages)
		{
			pages.setScrollPosEvent += OnSetScrollPos;
		}
	}

	void OnSetScrollPos(TFPages pages, float page)
	{
		if(!seriesNo)
			return;
		
		int serNum = Mathf.RoundToInt(page);
		seriesNo.Text = "Series " + serNum;
		
		// At page 2.3 it shows series 2 at alpha 0.4; pages outside the scroller's range are
		// hidden.
		float alpha = 1.0f - Mathf.Abs(page - serNum)*2;
		if(serNum < pages.minPage || serNum >= pages.minPage + pages.numPages)
		{
			alpha = 0;
		}
		
		seriesNo.Color = UtilsColor.ReplaceAlpha(seriesNo.Color, alpha);
		shadowMaterial.SetColor("_ShadowColor", UtilsColor.ReplaceAlpha(Color.black, alpha));
	}
}
