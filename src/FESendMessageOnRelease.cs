/*
 * Relays a release from a UIUser to receiver as the named message.
 */
using UnityEngine;

public class FESendMessageOnRelease : MonoBehaviour 
{
	public string message;
	public GameObject receiver;
	
	void OnRelease(UIUser user)
   	{
       receiver.SendMessage(message, user);
   }
}
