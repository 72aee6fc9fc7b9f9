using UnityEngine;

///<summary>
/// This places the object at the top of the pop up and scales it to the pop up height
///</summary>
public class FETopOfPopUpPosition : MonoBehaviour
{
	public LayerMask maskedLayer;
	public LayerMask unMaskedLayer;
	private int masked;
	private int unMasked;

	/// <summary>
	/// Returns the index of the highest set bit, so a single-layer mask 1&lt;&lt;8 gives layer 8.
	/// It returns -1 for an empty mask.
	/// </summary>
	int GetPowerOfTwo (int p)
	{
		int power = -1;

		while (p > 0) {
			power++;
			p >>= 1;
		}

		return power;
	}

	// Use this for initialization
	void Start ()
	{
		masked = GetPowerOfTwo ((int)maskedLayer);
		unMasked = GetPowerOfTwo ((int)unMaskedLayer);
	}
	
	// Update is called once per frame
	void LateUpdate ()
	{
		var pos = transform.localPosition;
		pos.y = UtilsMonoSceneSingleton<FEPopUp>.Instance.Height / 2;
		transform.localPosition = pos;

		// The scale grows with the half-height and stops at 1 once the popup is 800 units tall; a
		// 400 tall popup gives 0.5.
		float f = Mathf.Min (1, pos.y / 400.0f);
		transform.localScale = new Vector3 (f, f, 1);

		// The object moves from the masked layer to the unmasked one only while it is on the
		// masked layer.
		if (this.gameObject.layer == this.masked) {
			UtilsLayer.MoveToLayer (this.transform, this.unMasked);
		}
	}
}
