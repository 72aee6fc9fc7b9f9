using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows notifications one at a time: the title, the message and the avatars of the two users
/// stay up for displayTime seconds, then the caller's callback gets its user data.
/// </summary>
public class TFAchievementDisplay : UtilsMonoSceneSingleton<TFAchievementDisplay>
{
	public GameObject visual;
	public CCText titleText;
	public CCText messageText;
	public FEAvatar fromAvatar;
	public FEAvatar toAvatar;
	public float displayTime = 3f;

	class Shown
	{
		public string title;
		public string message;
		public User from;
		public User to;
		public System.Action<object> callback;
		public object userData;
	}

	Queue<Shown> queue = new Queue<Shown>();
	Shown current;
	float timeLeft;

	public void DisplayUserNotification(string title, string message, User from, User to, System.Action<object> callback, object userData)
	{
		queue.Enqueue(new Shown { title = title, message = message, from = from, to = to, callback = callback, userData = userData });
	}

	void Update()
	{
		if (current != null)
		{
			timeLeft -= Time.deltaTime;
			if (timeLeft > 0)
			{
				return;
			}
			Shown done = current;
			current = null;
			if (visual != null)
			{
				visual.SetActive(false);
			}
			if (done.callback != null)
			{
				done.callback(done.userData);
			}
		}
		if (queue.Count == 0)
		{
			return;
		}
		current = queue.Dequeue();
		timeLeft = displayTime;
		if (visual != null)
		{
			visual.SetActive(true);
		}
		if (titleText != null)
		{
			titleText.Text = current.title;
		}
		if (messageText != null)
		{
			messageText.Text = current.message;
		}
		if (fromAvatar != null)
		{
			fromAvatar.User = current.from;
		}
		if (toAvatar != null)
		{
			toAvatar.User = current.to;
		}
	}
}
