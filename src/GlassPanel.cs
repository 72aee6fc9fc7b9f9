/*
 * Breaks a glass obstacle when the rider's rigidbody, named ScooterSteve, enters its trigger.
 */
using UnityEngine;

public class GlassPanel : TFObstacleTriggerBase 
{
	public ParticleSystem[] glassShards;

	private void Start() 
  {
    InitialiseInstance();
	}

  public override void InitialiseInstance()
  {
    InitialiseScoreMessage(ObstacleType.painOfGlass);
  }

	private void Update() 
  {
    UpdateScoreMessage();
	}

  private void OnTriggerEnter(Collider other)
  {
	  if ((other.attachedRigidbody != null) && (other.attachedRigidbody.name == "ScooterSteve"))
	  {
		  foreach (ParticleSystem ps in glassShards) {
			  ps.Play();
			  // Shards fly at half the rider's speed, so a speed of 10 gives 5.
			  ps.startSpeed = other.attachedRigidbody.velocity.magnitude/2;
		  }

		  UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlaySound("Hazard_GlassBreak", transform, true, 1, 1);
		  renderer.enabled = false;
		  // Hiding the renderer and collider stops later triggers, so the score message fires only
		  // once.
		  collider.enabled = false;
      TriggerScoreMessageAndEvent(Language.Get("Title_Pane_Of_Glass"));
	  }
  }
}
