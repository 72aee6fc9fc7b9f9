/*
 * Runs the loading splash. It checks device support and rotates localized loading tips on a
 * real-time timer while a scene loads additively. Once FirstScene reports the close, it fires a
 * PlayMaker event, fades its plane and text, and destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class SplashScreen : MonoBehaviour {
	Texture2D tex;
	public CCText smallFont;
	public Material mat;
	public TextAsset splashImage;
	public TDQMaterial plane;
	public string loadScene;
	public float changeMessageEvery = 5f;
	public CCText message;
	public int numMessages;
	public GameObject notSupported;
	public CCText notSupportedReason;
	public GameObject normalLogo;
	public GameObject endlessLogo;
	long displayed = 0;
	float lastUpdateTime;
	float alpha = 1f;
	bool triggeredFSM = false;

	void Awake()
	{
		// When the count is missing or not a number, TryParse leaves numMessages at 0.
		int.TryParse(Language.Get("LoadingNumPhrases"), out numMessages);
		UpdateMessage();
	}

	void UpdateMessage()
	{
		lastUpdateTime = Time.realtimeSinceStartup;
		smallFont.gameObject.SetActive(false);
		message.gameObject.SetActive(true);

		string denyReason = TFMetrics.DeviceSupported();
		if(denyReason != null)
		{
			if(notSupportedReason)
				notSupportedReason.Text = denyReason;
			notSupported.SetActive(true);
			message.gameObject.SetActive(false);
			return;
		}
		notSupported.SetActive(false);

		int showOneWeWentThru = Random.Range(1, numMessages+1);

		if(showOneWeWentThru > 0)
		{
			// Walks forward from a random tip, wrapping past numMessages back to 1 and skipping
			// tips already flagged in displayed. The first unflagged tip is flagged and shown if
			// the language has its key. Example: with 3 tips, a pick of 2 and tip 2 already seen,
			// tip 3 shows. Flags are never cleared, so once every tip is seen the generic Loading
			// text is used.
			int confirmedEnd = showOneWeWentThru;
			do
			{
				if((displayed & (1 << confirmedEnd)) != 0)
				{
					if(++confirmedEnd > numMessages)
						confirmedEnd = 1;
				}
				else
				{
					displayed |= 1 << (confirmedEnd & 31);
					string key = "Loading_" + confirmedEnd;
					if(Language.Has(key))
					{
						message.Text = Language.Get(key);
						return;
					}
				}
				
			} while(confirmedEnd != showOneWeWentThru);
		}

		message.Text = Language.Get("Loading");
	}

	void Start()
	{
		smallFont.gameObject.SetActive(true);
		// Reverses the toggle done in Awake, so the small-font view shows until the first tip
		// rotation.
		message.gameObject.SetActive(false);
		lastUpdateTime = Time.realtimeSinceStartup;
		DontDestroyOnLoad(gameObject);

		if(TFMetrics.DeviceSupported() == null)
			StartCoroutine(DoLoad());
		else
			Debug.Log("Device not supported");
	}

	System.Collections.IEnumerator DoLoad()
	{
		Debug.Log("Load " + loadScene);
		yield return Application.LoadLevelAdditiveAsync(loadScene);
		Debug.Log("GameCircle: MT Loaded");
	}

	public static byte[] LoadPng(string name)
	{
		string filePath = Application.persistentDataPath+"/" + name + ".bytes";
		try
		{
			if (File.Exists(filePath))
			{
				using (FileStream file = System.IO.File.Open(filePath, FileMode.Open))
				{
					byte[] data = new byte[file.Length];
					file.Read(data, 0, data.Length);
					return data;
				}   // END using
			}
		}
		catch(System.Exception e)
		{
			Debug.LogError(e.Message);
		}
		return null;
	}


	// Update is called once per frame
	void Update () {

		if(FirstScene.HasCloseSplashBeenRequestedOrFinished())
		{
			if(!triggeredFSM)
			{
				PlayMakerFSM fsm = GetComponent<PlayMakerFSM>();
				// triggeredFSM is set only when the FSM exists, so the event is retried each frame
				// until one is found.
				if(fsm)
				{
					fsm.SendEvent("GameMgrhideSplashEndless");
					triggeredFSM = true;
					Go.to(UtilsMonoSceneSingleton<FECommonBackground>.Instance, 0.5f, new GoTweenConfig().floatProp("SplashShown", 1f));
				}
			}
			// Alpha drops by half of deltaTime each frame, so it falls from 1 to 0 in about two
			// seconds.
			alpha -= Time.deltaTime/2;
			if(alpha <= 0)
			{
				alpha = 0;
				Destroy(gameObject);
			}

			Color col = new Color(1,1,1,alpha);
			if(plane)
				plane.Color = col;
			message.Color = col;
		}
		else
		{
			float curDelta = Time.realtimeSinceStartup - lastUpdateTime;
			if(curDelta < 0)
			{
				lastUpdateTime = Time.realtimeSinceStartup;
			}

			// On an unsupported device this refreshes every frame, which keeps the reason panel
			// up.
			if(curDelta > changeMessageEvery || TFMetrics.DeviceSupported() != null)
			{
				UpdateMessage();
			}
		}
	}
}
