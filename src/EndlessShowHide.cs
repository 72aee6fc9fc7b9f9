using UnityEngine;

public class EndlessShowHide : MonoBehaviour
{
    public bool showInEndless = true;

	// Use this for initialization
	void Awake ()
    {
        // Runs in Awake so hidden objects never run their own Start.
        gameObject.SetActive(showInEndless);
	}
}
