/*
 * Relays a cancel from a UIUser to receiver as the named message.
 */
using UnityEngine;

public class FESendMessageOnCancel : MonoBehaviour 
{
	public string message;
	public GameObject receiver;
	
	void OnCancel(UIUser user)
   	{
       receiver.SendMessage(message, user);
   }
}
