/*
 * Trigger that measures the forward speed of a rigidbody passing through it and shows that speed
 * in mph on a message object attached to ScooterSteve. Update counts time after the message is
 * shown and calls CompleteScore once totalMessageTime has passed. The trigger disables itself
 * after one hit, and Reset re-enables it and recreates or resets the message.
 */
using UnityEngine;

public class TFMessage : MonoBehaviour {
	/// <summary>
	/// Seconds a message stays up before Update calls CompleteScore.
	/// </summary>
	private const float totalMessageTime = 1.0f;
	
	public GameObject messagePrefab;
	
	// Private
	private float messageTime;
	private bool displayingMessage;
	private MessageObject2 messageScript;
	private GameObject message;
	private CCText text;
	
	void Start () 
	{
		displayingMessage = false;
		messageTime = 0;
		CreateMessage();
	}
	
	void Update () 
	{
		if (displayingMessage)
		{
			messageTime += Time.deltaTime;
			if(messageTime >= totalMessageTime)
			{
                if (messageScript)
                {
                    messageScript.CompleteScore();
                }
                displayingMessage = false;
			}
		}
	}
	
	void OnTriggerEnter (Collider collider) 
	{
		if(collider.rigidbody != null)
		{
			// Only the velocity component along the body's own forward axis counts, so sideways or
			// backward motion lowers or negates the reading.
			float velocityInDirection = Vector3.Dot(collider.rigidbody.velocity, collider.rigidbody.transform.forward);
			// Converts metres per second to miles per hour, e.g. 10 m/s becomes 22.37, shown as
			// "22 mph".
			velocityInDirection *= 2.237f;
			DisplayMessage(velocityInDirection);
			// Disabling the collider limits the trigger to one reading until Reset turns it back
			// on.
			gameObject.collider.enabled = false;	
		}
	}
	
	void SetLayerRecursively(Transform obj, int layer)
	{
		obj.gameObject.layer = layer;
		
		for(int i = 0; i < obj.childCount; ++i)
		{
			SetLayerRecursively(obj.GetChild(i), layer);
		}
	}

	void DisplayMessage(float speedMPH)
	{
		if(messagePrefab != null)
		{
			if (message)
			{
				messageScript.ShowScore();
			}
			
			messageTime = 0;
			displayingMessage = true;

			if (text)
			{
				text.Text = speedMPH.ToString("F0") + " mph";
			}
		}
	}
	
	public void Reset()
	{
		if(!collider.enabled)
		{
			collider.enabled = true;
		}

		if (message == null)
		{
			CreateMessage ();
		}

		if(messageScript)
		{
			messageScript.Reset();
		}
	}
	
	void CreateMessage()
	{
		// A message object with the matching name is reused, so repeated calls do not spawn
		// duplicates.
		GameObject existing = GameObject.Find ("Message Object " + this.name );
		if (existing)
		{
			message = existing;
		}
		else
		{
			message = Instantiate(messagePrefab, transform.position, transform.localRotation) as GameObject;
			message.name = "Message Object " + this.name;
		}

		messageScript = message.GetComponent<MessageObject2>();

		Transform txtTransform = message.transform.Find("Text Mesh");
		if (txtTransform != null)
		{
			text = txtTransform.gameObject.GetComponent<CCText>();
		}
		
		// Parenting at zero local offset makes the message follow ScooterSteve rather than stay at
		// the trigger.
		message.transform.parent = GameObject.Find("ScooterSteve").transform;
		message.transform.localPosition = Vector3.zero;
	}

}
