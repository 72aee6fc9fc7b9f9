/*
 * Relays a press from a UIUser to receiver as the named message.
 */
using UnityEngine;

public class FESendMessageOnPress : MonoBehaviour 
{
	public string message;
	public GameObject receiver;
	
	void OnPress(UIUser user)
   	{
       receiver.SendMessage(message, user);
   }
}
