/*
 * Queues JSON messages, signs each with a SHA-1 hash, posts them over WWW to a fixed URL and
 * reports replies to each request's callback. Send adds a QueueMember to the queue, or posts it at
 * once when ensureQueue is off and no request of that type is in flight. Update, run every frame,
 * finishes completed requests and then posts the head of the queue if queueBusy is clear. Every
 * post sets queueBusy and any completion clears it, so queued messages go out one after another as
 * replies return.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using EveryplayMiniJSON;
using UnityEngine;

public class UServerConnectionBase : MonoBehaviour {
	
	private void Update()
	{
		// i and j both drop on removal, so the shifted next entry is not skipped and the shrunk
		// list is not overrun.
		for (int i = webRequest.Count, j = 0; j < i; j++)
		{
			WWW w = webRequest[j].www;
			
		    if (w != null && w.isDone == true)
		    {
				// Any completed request clears the flag, including one posted directly rather than
				// from the queue.
				queueBusy = false;
				
				if (webRequest[j].callback != null)
				{
					if (w.error == null || w.error.Length == 0)
					{
						string textOut = w.text;
		        	
						// With a requiredResponse, the raw text must contain it. Otherwise the
						// callback gets false and null without parsing.
						if(webRequest[j].requiredResponse.Length > 0)
						{
							if(w.text.Contains(webRequest[j].requiredResponse))
							{
								try
								{
				        			Dictionary<string, object> o = Json.Deserialize(textOut) as Dictionary<string, object>;
				        			webRequest[j].callback(true, o, webRequest[j].callbackUserData);
								}
								catch (System.Exception e)
								{
									// Logs the exception and then each inner exception in turn;
									// nothing is rethrown.
									do
									{
										UnityEngine.Debug.LogError("Exception caught in UServerConnectionBase Update(): "+e.Message+"\n"+e.StackTrace);
										e = e.InnerException;
									} while(e != null);
									
								}
							}
							else
							{
								webRequest[j].callback(false, null, webRequest[j].callbackUserData);
							}
						}
						else
						{
		        			// A reply that is not a JSON object reaches the callback as null with
		        			// success still true.
		        			Dictionary<string, object> o = Json.Deserialize(textOut) as Dictionary<string, object>;
		        			webRequest[j].callback(true, o, webRequest[j].callbackUserData);
						}
			    	}
				    else
				    {
				    	Debug.LogError("Error returned from web request '"+w.url+":"+w.error);
				        webRequest[j].callback(false, null, webRequest[j].callbackUserData);
				    }
				}
				
				// Completed entries are removed whether or not a callback was set.
				webRequest.RemoveAt(j);
				j--;
				i--;
			}
		}
		
		if (!queueBusy && queue.Count > 0)
		{
			Send(queue[0]);
			queue.RemoveAt(0);
		}
	}
	
	private bool queueBusy = false;	
	
	public struct QueueMember
	{
		public System.Type dataType;
		public object data;
		public LeaderboardCallBack function;
		public object callbackUserData;
		public string requiredResponse;
	}
	
	protected string serverURL = "http://scores.example/stuntmandrive";
	protected string phpURL = "/scoring.php";
		
	private List<QueueMember> queue = new List<QueueMember>();
	// place to record any current webRequests being processed by the server.
	protected List<WebRequest> webRequest = new List<WebRequest>();
	
	/// <summary>
	/// When true, every Send is queued. When false, only types with a request already in flight are
	/// queued.
	/// </summary>
	public bool ensureQueue = true;
    
    private SHA1Managed sHash = new SHA1Managed();
    
    public struct WebRequest
    {
		public System.Type dataType;
        public WWW www;
        public LeaderboardCallBack callback;
		public object callbackUserData;
		public string requiredResponse;
    }
    
    protected void Send(System.Type dataType, object dataToSend, LeaderboardCallBack function, string requiredResponse)
    {
		Send(dataType, dataToSend, function, null, requiredResponse);
	}
	
    protected void Send(object dataToSend, LeaderboardCallBack function, string requiredResponse)
    {
		Send(null, dataToSend, function, null, requiredResponse);
	}
    
    protected void Send(System.Type dataType, object dataToSend, LeaderboardCallBack function, object callbackData, string requiredResponse)
    {
		QueueMember newEntry = new QueueMember();
		
		newEntry.dataType = dataType;
		newEntry.data = dataToSend;
		newEntry.function = function;
		newEntry.requiredResponse = requiredResponse;
		newEntry.callbackUserData = callbackData;
		
		// If we need to send the messsages in order, or if request is already being processed.
		if(ensureQueue == true || IsAlreadyProcessing(dataType))
		{
			// remove any queued messages of same type
			if(dataType != null)
			{
				// Drops older queued messages of the same type so only the newest waits. Messages
				// sent with a null type are never replaced.
				for(int i = 0; i < queue.Count; i++)
				{
					if(queue[i].dataType == dataType)
					{
						queue.RemoveAt(i);
						i--;
					}
				}
			}
			
			queue.Add(newEntry);
		}
		// Otherwise only queue if we are already processing another that has the same dataType.
        else
        {
			Send(newEntry);
        }
    }
    
    protected bool IsAlreadyProcessing(System.Type dataType )
    {
		// A null type never counts as in flight, so untyped messages skip the queue when
		// ensureQueue is false.
		if(dataType == null)
		{
			return false;
		}
		
		foreach(WebRequest request in webRequest)
		{
			if(request.dataType == dataType)
				return true;
		}
		
		return false;
	}
	
    protected void Send(QueueMember dataToSend)
    {    
        queueBusy = true;

	    DateTime Jan1_1900 = new DateTime(1900, 1, 1);
	    
		DateTime currentTime = DateTime.UtcNow;
		TimeSpan timeSinceJan1_1900 = currentTime.Subtract(Jan1_1900);
		
		// Whole minutes since 1900 UTC, XORed with 30 random bits.
		ulong seed = (ulong) timeSinceJan1_1900.TotalMinutes;
		ulong randBits = ((ulong) UnityEngine.Random.Range(0x0, 0x40000000)); // limit to 30 bits to be within range supported by random.
		
		seed = seed ^ randBits;
		
		string sRands = "";
		// Interleaves the low eight hex digits of seed and randBits into a 16-character prefix.
		// For example, seed ending 21 and randBits ending 43 start it "1324".
		for (int j = 0; j < 8; j++)
		{
			sRands += string.Format("{0:x1}", (seed >> j * 4) & 0xf);
			sRands += string.Format("{0:x1}", (randBits >> j * 4) & 0xf);
		}
		
		string obj = sRands + JsonMapper.ToJson(dataToSend.data);
		
		// The localized text is included in the hash but is not sent.
		string toEncrypt = Language.Get("HiSteve") + obj;
		
        // ASCII encoding turns any non-ASCII character into '?' both here and in the posted body.
        byte[] tmpSource = System.Text.Encoding.ASCII.GetBytes(toEncrypt);      
        byte[] tmpHash = sHash.ComputeHash(tmpSource);
		
		string decryptedString = "";
		// SHA-1 gives 20 bytes, written as 40 lowercase hex characters placed ahead of the prefix
		// and JSON.
		foreach (byte b in tmpHash)
		{
		    decryptedString += String.Format("{0:x2}", b);
		}
		
		string postData = decryptedString + obj;
		
		byte[] postBytes = System.Text.Encoding.ASCII.GetBytes(postData);
	
		WebRequest w = new WebRequest();
		
		w.dataType = dataToSend.dataType;
        w.callback = dataToSend.function;
        // Passing post bytes makes WWW send a POST. It starts at once, and Update polls isDone.
        w.www = new WWW(serverURL+phpURL, postBytes);	
				
	    w.requiredResponse = dataToSend.requiredResponse;
		w.callbackUserData = dataToSend.callbackUserData;
		
		webRequest.Add(w);
    }
}
