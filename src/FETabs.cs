/*
 * Builds a tab bar from a fixed set of slot objects. FETabs walks its enabled Tab entries and
 * fills slots: the selected entry always goes into slot 0 and the others into slots 1 onward. Each
 * slot is placed at the running width total. Releasing an FETab calls its parent's TabReleased,
 * which finds the entry's index, redoes the layout and raises tabSelectedEvent.
 */
using System;
using UnityEngine;

// ======================================================================================
[RequireComponent(typeof(BoxCollider))]
[ExecuteInEditMode]
public class FETab : MonoBehaviour
{
	public CCText text;
	public TDQStretch quad;

	private float width;
	private FETabs.Tab tab;


	// ----------------------------------------------------------------------------------
	public float Width
	{
		get { return width; }
	}


	// ----------------------------------------------------------------------------------
	public void SetUpTab(FETabs.Tab tab)
	{
		this.tab = tab;

		if (text)
		{
			text.Text = Language.Get(tab.name);
		}

		if (quad)
		{
			quad.Size = tab.scale;
			quad.Bitmap = tab.bitmap;
		}
	}


	// ----------------------------------------------------------------------------------
	void Init()
	{
		// The width comes from the BoxCollider that RequireComponent adds. It is read again on
		// each enable so a resized collider is picked up.
		BoxCollider collider = base.collider as BoxCollider; 

		width = collider.size.x;
	}


	// ----------------------------------------------------------------------------------
	void Awake()
	{
		Init();
	}


	// ----------------------------------------------------------------------------------
	void OnEnable()
	{
		Init();
	}


	// ----------------------------------------------------------------------------------
	void OnRelease(UIUser user)
	{
		// The owning FETabs must sit on this slot's direct parent.
		FETabs tabs = transform.parent.GetComponent<FETabs>();

		if (tabs)
		{
			tabs.TabReleased(tab);
		}
	}
}


// ======================================================================================
[ExecuteInEditMode]
public class FETabs : MonoBehaviour
{
	// ----------------------------------------------------------------------------------
	public delegate void TabSelectedDelegate(FETabs.Tab tab);
	/// <summary>
	/// Slot 0 is reserved for the selected tab, and the other slots take the remaining enabled tabs
	/// in order.
	/// </summary>
	public FETab[] tabObjects;

	[Serializable]
	public class Tab
	{
		public string name;
		public TDBitmap bitmap;
		public Vector2 scale;
		public bool enabled;
		public int userData;
	}

	// HACK Editor can't serialize custom classes unless they are packed in an array
	public Tab[] tabs = new Tab[0];
	
	/// <summary>
	/// This is an index into tabs, where -1 means nothing is selected.
	/// </summary>
	public int selected = 0;

	public TabSelectedDelegate tabSelectedEvent;


	// ----------------------------------------------------------------------------------
	void OnEnable()
	{
		UpdateState();
	}


	// ----------------------------------------------------------------------------------
	public void UpdateState()
	{
		// x grows in tabs order, not slot order. With enabled A, B, C and selected 1, A goes in
		// slot 1 at x 0, B in slot 0 at A's width, and C in slot 2 after both.
		float x = 0;
		int i = 1;
		bool foundSelected = false;

		for (int t = 0; t < tabs.Length; ++t)
		{
			Tab tab = tabs[t];
			if (!tab.enabled)
			{
				continue;
			}

			// Move the selected tab to the start
			int index = i;
            if (selected == t)
			{
				index = 0;
				foundSelected = true;
			}
			else
			{
				i++;
			}

			// Enabled tabs beyond the number of slots are dropped.
			if (index >= tabObjects.Length)
			{
				break;
			}

			// Position the tab
			Vector3 localPos = tabObjects[index].transform.localPosition;
			localPos.x = x;
			tabObjects[index].transform.localPosition = localPos;

			// Enable the tab
			tabObjects[index].gameObject.SetActive(true);
			
			// Fill it
			tabObjects[index].SetUpTab(tab);

			// Find the x position of the next tab
			x += tabObjects[index].Width;
		}

		// Disable any extra tabs
		for (; i < tabObjects.Length; ++i)
		{
			tabObjects[i].gameObject.SetActive(false);
		}

		// If something wasn't selected, hide the selected slot
		if (!foundSelected && tabObjects.Length > 0)
		{
			tabObjects[0].gameObject.SetActive(false);
		}
	}


	// ----------------------------------------------------------------------------------
	public void TabReleased(Tab tab)
	{
		// This matches entries by reference. If the entry is not found, selected becomes -1 and
		// the event receives null.
		selected = -1;

		for (int i = 0; i < tabs.Length; ++i)
		{
			if (tabs[i] == tab)
			{
				selected = i;
				break;
			}
		}

		UpdateState();

		if (tabSelectedEvent != null)
		{
			tabSelectedEvent(selected == -1 ? null : tab);
		}
	}
}
