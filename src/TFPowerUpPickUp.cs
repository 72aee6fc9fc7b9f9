/*
 * A trigger pickup that grants a power-up to the rider. When a collider with a rigidbody named
 * ScooterSteve enters, the pickup's type picks the matching component. An existing one is
 * refuelled; otherwise one is added and activated. Other types do nothing.
 */
using UnityEngine;

public class TFPowerUpPickUp : MonoBehaviour {

	public TFPowerUpBase.powerUpType powerUp;
	
	// Use this for initialization
	void Start () {
        
	}

    void Update() { }

    void OnTriggerEnter( Collider collider )
	{
		if(collider.rigidbody && collider.name.Equals("ScooterSteve")) {	
            switch( powerUp ) {
			    case TFPowerUpBase.powerUpType.rocket: {
				    TFPowerUpRocket rocket = collider.GetComponent<TFPowerUpRocket>();
				    if(rocket) {
					    rocket.ReFuel();
				    } else {
                        rocket = collider.gameObject.AddComponent<TFPowerUpRocket>();
					    rocket.Activate(true);					
					    // Only the rocket asks the game manager to set up the power-up button when
					    // it is first added.
					    TFGameMgr.Instance.SetUpPowerUpBtn();
				    }		
				    break;
                }
			
			    case TFPowerUpBase.powerUpType.slowmo: {
				    TFPowerUpSlowMo slowMo = collider.GetComponent<TFPowerUpSlowMo>();
				    if(slowMo) {
					    slowMo.ReFuel();
				    } else {
					    slowMo = collider.gameObject.AddComponent<TFPowerUpSlowMo>();
					    slowMo.Activate(true);
				    }
				    break;
                }
			
			    case TFPowerUpBase.powerUpType.magnet: {
				    TFPowerUpMagnet magnet = collider.GetComponent<TFPowerUpMagnet>();
				    if(magnet) {
					    magnet.ReFuel();
				    } else {
					    magnet = collider.gameObject.AddComponent<TFPowerUpMagnet>();
					    magnet.Activate(true);
				    }
				    break;
                }
			
			    default:
				    break;
		    }
		}
	}
}
