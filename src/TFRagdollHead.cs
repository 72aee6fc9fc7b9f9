using UnityEngine;

/// <summary>
/// The ragdoll's head. It shows the face the rider had when he crashed, tells listeners how far
/// the ragdoll dropped when it first hits something, knows when the ragdoll has settled, and
/// reports and puts out the fire on the ragdoll.
/// </summary>
public class TFRagdollHead : MonoBehaviour
{
	public delegate void RagdollLanded(float dropDistance);
	public static RagdollLanded RagdollLandedEvent = null;

	private const float stoppedSpeed = 0.5f;	// below this speed the ragdoll is still
	private const float settleTime = 0.5f;		// seconds still before it has stopped falling

	private TFRagdollFireParticles fireParticles;
	private float startFallHeight = 0.0f;
	private bool falling = false;
	private bool landed = false;
	private float timeStill = 0.0f;

	void Start()
	{
		fireParticles = FindObjectOfType(typeof(TFRagdollFireParticles)) as TFRagdollFireParticles;
	}

	void FixedUpdate()
	{
		if (!falling)
			return;

		if (rigidbody == null || rigidbody.velocity.magnitude < stoppedSpeed)
			timeStill += Time.deltaTime;
		else
			timeStill = 0.0f;
	}

	void OnCollisionEnter(Collision collision)
	{
		if (falling && !landed)
		{
			landed = true;
			if (RagdollLandedEvent != null)
				RagdollLandedEvent(startFallHeight - transform.position.y);
		}
	}

	// The ragdoll takes over from the rider here: the drop is measured from this height.
	public void SetStartFallPosition()
	{
		startFallHeight = transform.position.y;
		falling = true;
		landed = false;
		timeStill = 0.0f;
	}

	public bool HasStoppedFalling()
	{
		return falling && timeStill > settleTime;
	}

	public void SetInitialExpression(TFRiderFace.ExpressionState expressionState, string textureGUID)
	{
		SmoothMoves.Sprite sprite = GetComponent<SmoothMoves.Sprite>();
		if (sprite != null && textureGUID != null)
		{
			sprite.SetTextureGUID(textureGUID);
		}
	}

	public bool IsOnFire()
	{
		return fireParticles != null && fireParticles.FirePlaying();
	}

	public void ResetFire()
	{
		if (IsOnFire())
		{
			fireParticles.Reset();
		}
	}

	public void Reset()
	{
		falling = false;
		landed = false;
		timeStill = 0.0f;
	}
}
