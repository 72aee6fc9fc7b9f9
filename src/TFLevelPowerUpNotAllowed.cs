/*
 * Component holding a power-up type list, with no behaviour of its own.
 */
using UnityEngine;

public class TFLevelPowerUpNotAllowed : MonoBehaviour
{
	public TFPowerUpBase.powerUpType[] notAllowed;
}
