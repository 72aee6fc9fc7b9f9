/*
 * Runs a start-light sequence. Start shows red only, and StartLights begins the countdown. Update
 * then moves red to amber and amber to green at three-second intervals, playing a sound at each
 * change. At green it disables itself, leaving AreLightsGreen true for other code to poll. Colours
 * are set on the materials' _Emission and _Color properties.
 */
using UnityEngine;

public class TFLights : MonoBehaviour
{
	public enum LightState {waiting, red, amber, green};
	private const float lightChangeTime = 3.0f;

	public MeshRenderer redLight;
	public MeshRenderer amberLight;
	public MeshRenderer greenLight;

	private float timeElapsed;
	private LightState lightState;
	
	// Use this for initialization
	void Start ()
	{
		if ( redLight != null )
		{
			redLight.material.SetColor("_Emission", Color.red);
			redLight.material.SetColor("_Color", Color.red);
		}

		if ( amberLight != null )
		{
			amberLight.material.SetColor("_Emission", Color.clear);
			amberLight.material.SetColor("_Color", Color.clear);
		}

		if ( greenLight != null )
		{
			greenLight.material.SetColor("_Emission", Color.clear);
			greenLight.material.SetColor("_Color", Color.clear);
		}

		timeElapsed = 0.0f;
		lightState = LightState.waiting;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Time accumulates even while waiting, but StartLights zeroes it, so the first change
		// comes three seconds after that call.
		timeElapsed += Time.deltaTime;

		switch ( lightState )
		{
		case LightState.red:

			if ( timeElapsed >= lightChangeTime ) {
				// Subtracting instead of zeroing carries over frame overshoot: 3.02 leaves 0.02
				// toward the next step.
				timeElapsed -= lightChangeTime;
				
				lightState = LightState.amber;
				// The amber stage also recolours the red lamp, and the green stage recolours all
				// three lamps.
				redLight.material.SetColor("_Emission", Color.yellow);
				redLight.material.SetColor("_Color", Color.yellow);
				amberLight.material.SetColor("_Emission", Color.yellow);
				amberLight.material.SetColor("_Color", Color.yellow);
				
				PlayLightSound();
			}
			break;
			
		case LightState.amber:
			
			if ( timeElapsed >= lightChangeTime ) {
				timeElapsed -= lightChangeTime;
				
				lightState = LightState.green;
				redLight.material.SetColor("_Emission", Color.green);
				redLight.material.SetColor("_Color", Color.green);
				amberLight.material.SetColor("_Emission", Color.green);
				amberLight.material.SetColor("_Color", Color.green);
				greenLight.material.SetColor("_Emission", Color.green);
				greenLight.material.SetColor("_Color", Color.green);
				
				PlayLightSound();

				enabled = false;		// finished
			}
			break;
			
		case LightState.green:
		default:
			break;
		}
	}
	
	public void StartLights()
	{
		timeElapsed = 0.0f;
		lightState = LightState.red;
		
		PlayLightSound();
	}

	public bool AreLightsGreen() {
		return lightState == LightState.green;
	}
	
	private void PlayLightSound()
	{
		float pitch = 1.0f;
		// Only green plays at a higher pitch. This goes through the component's audio property, so
		// the object needs an AudioSource.
		switch ( lightState )
		{
		case LightState.red:
			pitch = 1.0f;
			break;
			
		case LightState.amber:
			pitch = 1.0f;
			break;
			
		case LightState.green:
			pitch = 1.5f;
			break;
			
		default:
			break;
		}
		
		audio.pitch = pitch;
		audio.Play();
	}
}
