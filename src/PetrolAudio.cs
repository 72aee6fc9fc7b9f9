using UnityEngine;

public class PetrolAudio : MonoBehaviour
{
  private const string petrolSound = "FuelCan";
  private const float petrolSoundTime = 0.14f;

  private float timeToPetrolPlay;

  public ParticleSystem petrolGainedParticles;

  // Use this for initialization
  void Start()
  {
    timeToPetrolPlay = 0;
  }

  // Update is called once per frame
  void Update()
  {
    // The timer keeps running only while the fuel particles emit. Once they stop, the timer is
    // reset and this component disables itself.
    if (petrolGainedParticles.isPlaying && petrolGainedParticles.emissionRate > 0)
    {
      if (timeToPetrolPlay > 0)
      {
        timeToPetrolPlay -= Time.deltaTime;
        if (timeToPetrolPlay <= 0 && UtilsMonoSceneSingleton<TFSoundMgr>.Exists())
        {
          // When the timer runs out the fuel-can sound plays again, every 0.14 s, but only while
          // the sound manager exists.
          UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayFESound(petrolSound);
          timeToPetrolPlay = petrolSoundTime;
        }
      }
      else if (UtilsMonoSceneSingleton<TFSoundMgr>.Exists())
      {
        UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayFESound(petrolSound);
        timeToPetrolPlay = petrolSoundTime;
      }
    }
    else if (timeToPetrolPlay != 0)
    {
      timeToPetrolPlay = 0;
      enabled = false;
    }
  }
}
