/*
 * Moves the parallax and sky objects under the object named Main Camera so they travel with it,
 * and gives the sky's TFSkyScale that camera. OnDestroy destroys both along with this component's
 * object.
 */
using UnityEngine;

public class TFBackgroundInit : MonoBehaviour
{
	public GameObject parallax;
	public GameObject sky;
	
	public TFBackgroundInit()
	{
	}
	
	public void GameMgrWakeScenes ()
	{
		TFSkyScale tfSkyScale;
		
		GameObject mainCam = GameObject.Find ("Main Camera");
		
		GameObject objRenderCam = null;
		
		if(mainCam)
		{
			// Assigning a parent keeps the world position, so the old local offset is saved and
			// reapplied to place the object at that same offset from the camera.
			Vector3 pos = parallax.transform.localPosition;
			parallax.transform.parent = mainCam.transform;
			parallax.transform.localPosition = pos;
			if(objRenderCam)
			{ 
				GameObject objParallax = Instantiate(parallax) as GameObject;
				objParallax.transform.parent = objRenderCam.transform;
				UtilsShowHide.MoveToLayer(objParallax.transform, LayerMask.NameToLayer("RenderCamera"));
				UtilsShowHide.MoveToLayer(parallax.transform, LayerMask.NameToLayer("MainCamera"));
			}
			
			if(sky)
			{
				pos = sky.transform.localPosition;
				sky.transform.parent = mainCam.transform;
				sky.transform.localPosition = pos;
				tfSkyScale = sky.GetComponent<TFSkyScale>();
				if(tfSkyScale)
				{
					tfSkyScale.SetCamera(mainCam.camera);
				}
				if(objRenderCam)
				{
					GameObject objSky = Instantiate(sky) as GameObject;
					objSky.transform.parent = objRenderCam.transform;
					UtilsShowHide.MoveToLayer(objSky.transform, LayerMask.NameToLayer("RenderCamera"));
					UtilsShowHide.MoveToLayer(sky.transform, LayerMask.NameToLayer("MainCamera"));
					
					if(objSky)
					{
						tfSkyScale = objSky.GetComponent<TFSkyScale>();
					}
				}
			}
		}
	}
	
	public void OnDestroy()
	{
		if(parallax) Destroy(parallax);
		if(sky) Destroy(sky);
	}
}
