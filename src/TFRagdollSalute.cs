using UnityEngine;

/// <summary>
/// After a crash, once the ragdoll has come to rest, the rider salutes (the salute animation
/// plays once).
/// </summary>
public class TFRagdollSalute : MonoBehaviour
{
	private const string saluteAnimation = "Salute";

	private TFRagdollHead ragdollHead;
	private bool armed = false;
	private bool saluted = false;

	void Start()
	{
		ragdollHead = FindObjectOfType(typeof(TFRagdollHead)) as TFRagdollHead;
	}

	void Update()
	{
		if (!armed || saluted || ragdollHead == null || !ragdollHead.HasStoppedFalling())
			return;

		saluted = true;
		if (animation != null)
		{
			animation.Play(saluteAnimation);
		}
	}

	public void Enable()
	{
		armed = true;
		saluted = false;
	}

	public void Reset()
	{
		armed = false;
		saluted = false;
	}
}
