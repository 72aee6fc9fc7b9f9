using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A paged, draggable list. Its child objects are the page entries: the pages in view, from curPage
/// on, are shown on the entries in turn (page p on entry p modulo the entry count), each entry placed
/// spacing apart from the scroll position and sent OnSetUpPage(SetupPage) when it takes a new page.
/// Dragging moves the scroll position with the pointer; dropping settles on the nearest page.
/// </summary>
public class TFPages : MonoBehaviour
{
	/// <summary>
	/// Sent with OnSetUpPage: the page an entry now shows and the list it belongs to.
	/// </summary>
	public class SetupPage
	{
		public int page;
		public TFPages pages;
	}

	public Vector3 spacing = new Vector3(0, -100, 0);
	public int minPage;
	public int numPagesVisibleAtOnce = 1;
	public float curPage;
	/// <summary>How fast ScrollTo closes on its target (fraction per second).</summary>
	public float scrollSpeed = 8f;
	public object userData;

	/// <summary>Set by shouldSkipPage for the page it is asked about.</summary>
	public bool shouldSkip;
	public System.Action<TFPages, int> shouldSkipPage;
	public System.Action<TFPages, float> setScrollPosEvent;
	public System.Action<TFPages> NumPagesChangedCallback;

	int pageCount;
	public int numPages
	{
		get { return pageCount; }
		set
		{
			if (pageCount != value)
			{
				pageCount = value;
				if (NumPagesChangedCallback != null)
				{
					NumPagesChangedCallback(this);
				}
				UpdatePages(false);
			}
		}
	}

	List<int> shownPages = new List<int>();
	bool scrolling;
	float target;
	Vector2 dragStart;
	float dragStartPage;

	float MaxScroll
	{
		get { return minPage + Mathf.Max(0, pageCount - numPagesVisibleAtOnce); }
	}

	void Start()
	{
		UpdatePages(false);
	}

	void Update()
	{
		if (scrolling)
		{
			float pos = Mathf.Lerp(curPage, target, Mathf.Min(1f, Time.deltaTime * scrollSpeed));
			if (Mathf.Abs(pos - target) < 0.001f)
			{
				pos = target;
				scrolling = false;
			}
			SetPos(pos);
		}
	}

	void UpdatePages(bool resend)
	{
		List<Transform> entries = new List<Transform>();
		foreach (Transform child in transform)
		{
			entries.Add(child);
		}
		int n = entries.Count;
		while (shownPages.Count < n)
		{
			shownPages.Add(int.MinValue);
		}
		int first = Mathf.FloorToInt(curPage);
		for (int i = 0; i < n; i++)
		{
			int page = first + ((i - first) % n + n) % n;
			bool inView = page >= minPage && page < minPage + pageCount && page <= first + numPagesVisibleAtOnce;
			if (entries[i].gameObject.activeSelf != inView)
			{
				entries[i].gameObject.SetActive(inView);
			}
			if (!inView)
			{
				shownPages[i] = int.MinValue;
				continue;
			}
			entries[i].localPosition = spacing * (page - curPage);
			if (resend || shownPages[i] != page)
			{
				shownPages[i] = page;
				SetupPage setup = new SetupPage();
				setup.page = page;
				setup.pages = this;
				entries[i].gameObject.SendMessage("OnSetUpPage", setup, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	void SetPos(float pos)
	{
		curPage = pos;
		UpdatePages(false);
		if (setScrollPosEvent != null)
		{
			setScrollPosEvent(this, pos);
		}
	}

	/// <summary>
	/// Every entry is set up again from the current position (e.g. after the number of pages changed).
	/// </summary>
	public void ResetPages()
	{
		scrolling = false;
		for (int i = 0; i < shownPages.Count; i++)
		{
			shownPages[i] = int.MinValue;
		}
		UpdatePages(false);
	}

	/// <summary>
	/// The entries in view are sent OnSetUpPage again (their data changed).
	/// </summary>
	public void ResendOnSetUpPage()
	{
		UpdatePages(true);
	}

	public void SetScrollPos(float pos)
	{
		scrolling = false;
		SetPos(pos);
	}

	/// <summary>
	/// Scrolls over the next frames to pos.
	/// </summary>
	public void ScrollTo(float pos)
	{
		target = pos;
		scrolling = true;
	}

	public void OnDrag(UIUser user)
	{
		user.Dragging = true;
		scrolling = false;
		// Measured from where the press began, so the list keeps up with the pointer.
		dragStart = user.PressedDetails.position;
		dragStartPage = curPage;
	}

	/// <summary>
	/// The pointer's move along one page spacing on screen, in pages, moves the list with it.
	/// </summary>
	public void OnDragUpdate(UIUser user)
	{
		Camera cam = user.PressedDetails.camera;
		if (cam == null)
		{
			return;
		}
		Vector2 step = cam.WorldToScreenPoint(transform.TransformPoint(spacing)) - cam.WorldToScreenPoint(transform.position);
		if (step.sqrMagnitude == 0)
		{
			return;
		}
		float moved = Vector2.Dot(user.Position - dragStart, step) / step.sqrMagnitude;
		SetPos(Mathf.Clamp(dragStartPage - moved, minPage, MaxScroll));
	}

	public void OnDrop(UIUser user)
	{
		ScrollTo(Mathf.Clamp(Mathf.Round(curPage), minPage, MaxScroll));
	}
}
