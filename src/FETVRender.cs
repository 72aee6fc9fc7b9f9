/*
 * SwitchOn enables the game manager's render camera and disables its during-jump camera; SwitchOff
 * turns the render camera off and the during-jump camera back on.
 */
using UnityEngine;

public class FETVRender : MonoBehaviour {

  public void SwitchOn(float delay)
  {
    Debug.Log("TV On");
    UtilsMonoSceneSingleton<TFGameMgr>.Instance.renderCameraPos.EnableCam(true);
    UtilsMonoSceneSingleton<TFGameMgr>.Instance.duringJumpCamera.enabled = false;
  }

  public void SwitchOff()
  {
    Debug.Log("TV Off");
    UtilsMonoSceneSingleton<TFGameMgr>.Instance.renderCameraPos.EnableCam(false);
    UtilsMonoSceneSingleton<TFGameMgr>.Instance.duringJumpCamera.enabled = true;
  }
}
