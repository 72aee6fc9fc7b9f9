using UnityEngine;

/// <summary>
/// For actively ignoring input during stunt handling. This is used in the stunt code, but nothing consumes it.
/// 
/// When in ScooterSteve StuntTrigger, SetIgnoreUserInput sets StuntInputIgnore.gameobject as active so I know a stunt is being processed
/// </summary>
public class StuntInputIgnore : MonoBehaviour 
{
}
