/*
 * Empty MonoBehaviour whose Start and Update do nothing each frame.
 */
using Prime31;
using EveryplayMiniJSON;
using UnityEngine;

public class UGameCenter : MonoBehaviour {
	
	void Start ()
	{
	}
	
	void Update () {
	
	}
}
