/*
 * Lays out a virtualised list in which only a window of live entries exists, all cloned from one
 * template LayoutBase. The item count comes from data.Count when data is set, and from Size
 * otherwise. UpdateWindow reconciles windowList with the requested window: entries that fall off
 * one end are reused at the other, missing ones are cloned through CreateListEntry, and leftovers
 * are destroyed. Every entry placed at an index goes through UpdateEntry, which positions it and
 * calls populateEntry. DoMeasure and DoArrange treat every entry as the template's size, so the
 * list spans count times that size along the stacking axis.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class LayoutList : LayoutBase
{
	/// <summary>
	/// Called with an entry and the item index it now shows, so callers can fill in its content.
	/// </summary>
	public delegate void PopulateEntryDelegate(LayoutBase entry, int index);
	public PopulateEntryDelegate populateEntry; 
	
	/// <summary>
	/// When non-null, its Count replaces size as the item count in both UpdateWindow and DoMeasure.
	/// </summary>
	public System.Collections.ICollection data;

	[HideInInspector]
	[SerializeField]
	LayoutBase listEntry;

	[HideInInspector]
	[SerializeField]
	int size = 1;

	/// <summary>
	/// Item count at the last window update; a change in count forces UpdateWindow to rebuild.
	/// </summary>
	int numEntries;

	[SerializeField]
	int windowSize = 1000;

	/// <summary>
	/// The window covers indices windowStart up to but not including windowEnd, and windowList
	/// holds one entry per index in ascending order.
	/// </summary>
	int windowStart;
	int windowEnd;

	LinkedList<LayoutBase> windowList = new LinkedList<LayoutBase>();

	[SerializeField][HideInInspector]
	bool vertical = true;

	#region Size
	[ExposeProperty]
	public int Size
	{
		get
		{
			return size;
		}
		set
		{
			if(value != size)
			{
				size = value;
				// When data is set, the new size has no effect on the window because data.Count
				// takes precedence.
				UpdateWindow();
			}
		}
	}

	public void Repopulate(int size)
	{
		Repopulate(size, 0);
	}

	/// <summary>
	/// A negative size keeps the current size, and updateAll makes entries that are already in
	/// range repopulate too.
	/// </summary>
	public void Repopulate(int size, int start)
	{
		if(size >= 0)
		{
			this.size = size;
		}
		UpdateWindow(start, -1, true);
	}
	#endregion

	#region List Entry
	[ExposeProperty]
	public LayoutBase ListEntry
	{
		get
		{
			return listEntry;
		}
		set
		{
			if(listEntry != value)
			{
				listEntry = value;
			}
		}
	}
	#endregion

	#region Window Start/End
	[ExposeProperty]
	public int WindowStart
	{
		get
		{
			return windowStart;
		}
		set
		{
			if(value != windowStart)
			{
				// UpdateWindow clamps the value, so WindowStart can read back differently from
				// what was set.
				UpdateWindow(value, -1, false);
			}
		}
	}

	[ExposeProperty]
	public int WindowEnd
	{
		get
		{
			return windowEnd;
		}
	}

	[ExposeProperty]
	public int WindowListCount
	{
		get
		{
			return windowList.Count;
		}
	}

	[ExposeProperty]
	public int WindowSize
	{
		get
		{
			return windowSize;
		}
		set
		{
			if(value != windowSize)
			{
				UpdateWindow(-1, value, false);
			}
		}
	}

	[ExposeProperty]
	public LinkedList<LayoutBase> WindowList
	{
		get
		{
			return windowList;
		}
		set
		{
			windowList =  value;
		}
	}

	public void UpdateWindow()
	{
		UpdateWindow(-1, -1, false);
	}
	#endregion

	/// <summary>
	/// Destroys every entry except the template and zeroes the window and count, so the next
	/// UpdateWindow rebuilds from scratch.
	/// </summary>
	public void ResetWindow()
	{
		while(windowList.Count > 0)
		{
			LayoutBase toDel = windowList.First.Value;
			windowList.RemoveFirst();
			windowStart ++;
			if(toDel != listEntry && toDel)
			{
				GameObject.DestroyImmediate(toDel.gameObject);
			}
		}
		windowStart = 0;
		windowEnd = 0;
		numEntries = 0;
		UpdateChildList(true, true);
	}
	
	/// <summary>
	/// A negative setWindowStart or setWindowSize keeps the current value; nothing happens until a
	/// template exists.
	/// </summary>
	public void UpdateWindow(int setWindowStart, int setWindowSize, bool updateAll)
	{

		if(!listEntry)
		{
			return;
		}

		int setSize = size;

		if(data != null)
		{
			setSize = data.Count;
		}

		if(setWindowStart < 0)
		{
			setWindowStart = windowStart;
		}

		if(setWindowSize < 0)
		{
			setWindowSize = windowSize;
		}

		// Skips all work when neither the count nor the window has changed, unless updateAll is
		// set.
		if(updateAll || numEntries != setSize || setWindowStart != windowStart || setWindowSize != windowSize)
		{
			windowSize = setWindowSize;

			// Clamp window start and window end to get the bounds we require
			int newWindowStart = Math.Max(0, setSize - windowSize);
			newWindowStart = Math.Min(newWindowStart, setWindowStart);
			int newWindowEnd =  newWindowStart + windowSize;
			newWindowEnd = Math.Min(newWindowEnd, setSize);

			LinkedListNode<LayoutBase> insertAfter = null;

			// Hide the base template entry if it is not required
			listEntry.Visible = newWindowEnd > newWindowStart ? LayoutBase.Visibility.Visible : LayoutBase.Visibility.Collapsed;
			
			// Entries that stay inside the new window are repopulated here; the walk begins at the
			// old windowStart, and indices below newWindowStart are stepped past without being
			// populated.
			if(updateAll && populateEntry != null)
			{
				// We are updating all so populate all the entries
				LinkedListNode<LayoutBase> itt = windowList.First;
				for(int i = windowStart; i < windowEnd && i < newWindowEnd; i++)
				{
					if(i >= newWindowStart)
					{
						populateEntry(itt.Value, i);
					}
					itt = itt.Next;
				}
			}

			// Only indices outside the old window get an entry here; indices that were already
			// inside leave newEntry null and are left as they are.
			for(int i = newWindowStart; i < newWindowEnd; i ++)
			{
				LayoutBase newEntry = null;
				// For an index before the old window, the tail entry is reused when the window
				// also shrank at the end; insertAfter chains the inserts so the front stays in
				// ascending order.
				if(i < windowStart)
				{
					if(newWindowEnd < windowEnd && windowEnd > windowStart)
					{
						newEntry = windowList.Last.Value;
						windowList.RemoveLast();
						windowEnd--;

					}
					else
					{
						newEntry = CreateListEntry();
					}
					if(insertAfter == null)
					{
						insertAfter = windowList.AddFirst(newEntry);
					}
					else
					{
						insertAfter = windowList.AddAfter(insertAfter, newEntry);
					}
				}
				else if(i >= windowEnd)
				{
					// For an index after the old window, the head entry is reused when the window
					// moved forward, the template is used when the list is empty, and a clone is
					// made otherwise.
					if(newWindowStart > windowStart && windowStart < windowEnd)
					{
						newEntry = windowList.First.Value;
						windowList.RemoveFirst();
						windowStart++;
					}
					else if(windowList.Count == 0)
					{
						newEntry = listEntry;
					}
					else
					{
						newEntry = CreateListEntry();
					}
					insertAfter = windowList.AddLast(newEntry);
				}
				

				if(newEntry != null)
				{
					UpdateEntry(newEntry, i);
				
				}
			}

			// The trimming loops drop entries still outside the new range; if the template is
			// among them it is kept alive and flagged, not destroyed.
			bool deleteTemplate = true;
			while(windowStart < newWindowStart && windowStart < windowEnd)
			{
				LayoutBase toDel = windowList.First.Value;
				windowList.RemoveFirst();
				windowStart ++;
				if(toDel == listEntry)
				{
					deleteTemplate = false;
				}
				else
				{
					RemoveChild(toDel);
					GameObject.DestroyImmediate(toDel.gameObject);
				}
			}
			while(windowEnd > newWindowEnd && windowEnd > windowStart)
			{
				LayoutBase toDel = windowList.Last.Value;
				windowList.RemoveLast();
				windowEnd --;
				if(toDel == listEntry)
				{
					deleteTemplate = false;
				}
				else
				{
					RemoveChild(toDel);
					GameObject.DestroyImmediate(toDel.gameObject);
				}
			}

			// The template takes the place of the first remaining entry, which is then destroyed,
			// so the template stays in use whenever any entry exists.
			if(!deleteTemplate)
			{
				if(windowList.Count > 0)
				{
					LayoutBase toDel = windowList.First.Value;
					windowList.RemoveFirst();
					windowList.AddFirst(listEntry);
				
					UpdateEntry(listEntry, newWindowStart);
					RemoveChild(toDel);
					GameObject.DestroyImmediate(toDel.gameObject);
				}
				else
				{
					listEntry.Visible = LayoutBase.Visibility.Collapsed;
				}
			}

			windowStart = newWindowStart;
			windowEnd = newWindowEnd;

			numEntries = setSize;
		}
	}

	/// <summary>
	/// The clone shares the template's parent and local position, cannot be edited in the
	/// inspector, and is registered through AddChild.
	/// </summary>
	LayoutBase CreateListEntry()
	{
		LayoutBase newEntry = (LayoutBase) GameObject.Instantiate(listEntry);
		newEntry.transform.parent = listEntry.transform.parent;
		newEntry.gameObject.hideFlags = HideFlags.NotEditable;
		newEntry.transform.localPosition = listEntry.transform.localPosition;
		
		AddChild(newEntry);

		return newEntry;
	}

	/// <summary>
	/// ChildOrder records the index that DoArrange uses for placement. Example: vertical, template
	/// height 20, index 3 gives local y = -60.
	/// </summary>
	void UpdateEntry(LayoutBase entry, int index)
	{
		entry.ChildOrder = index;
		entry.Visible = Visibility.Visible;

		if(vertical)
		{
			entry.transform.localPosition = new Vector3(0.0f, -listEntry.requestedSize.y* index, entry.transform.localPosition.z);
		}
		else
		{
			entry.transform.localPosition = new Vector3(listEntry.requestedSize.x * index, 0.0f, entry.transform.localPosition.z);
		}

		if(populateEntry != null)
		{
			populateEntry(entry, index);
		}
	}

	#region Vertical
	[ExposeProperty]
	public bool Vertical
	{
		get
		{
			return vertical;
		}
		set
		{
			if(value != vertical)
			{
				vertical = value;
				InvalidateMeasure();
			}
		}
	}
	#endregion

	/// <summary>
	/// Falls back to the first child as the template. The main-axis size is the template size times
	/// the count, e.g. 20 × 50 = 1000, clamped to the available size.
	/// </summary>
	public override Vector2 DoMeasure (Vector2 availiableSize)
	{

		EnsureChildrenSorted();

		Vector2 requestedSize = new Vector2(0.0f, 0.0f);
		Vector2 requestSize = availiableSize;


		if(listEntry == null && children.Count > 0)
		{
			listEntry = children[0];
		}
		if(listEntry == null)
		{
			return Vector2.zero;
		}

		foreach(LayoutBase child in children)
		{
			child.Measure(availiableSize);

			if(vertical)
			{
				requestedSize.x = Mathf.Max(requestedSize.x, listEntry.requestedSize.x);
			}
			else 
			{
				requestedSize.y = Mathf.Max(requestedSize.y, listEntry.requestedSize.y);
			}
		} 

		int curDataSize = (data != null ? data.Count : Size);

		if(vertical)
		{
			requestedSize.y = listEntry.requestedSize.y * curDataSize;
		}
		else
		{
			requestedSize.x = listEntry.requestedSize.x * curDataSize;
		}

		requestedSize.x = Mathf.Min(requestSize.x, requestedSize.x);
		requestedSize.y = Mathf.Min(requestSize.y, requestedSize.y);


		return requestedSize;
	}

	/// <summary>
	/// Each visible child is placed by its ChildOrder times the template size, with negative y
	/// running down the list, and is stretched at least to the rect's cross-axis size.
	/// </summary>
	public override void DoArrange (Rect rectangle)
	{
		if(listEntry == null)
		{
			return;
		}

		Rect childRectangle = new Rect(rectangle);

		EnsureChildrenSorted();

		
		foreach(LayoutBase child in children)
		{
			if(child && child.Visible != LayoutBase.Visibility.Collapsed)
			{
				if(vertical)
				{
					childRectangle.y = -listEntry.requestedSize.y * child.ChildOrder;
					childRectangle.width = Mathf.Max(child.requestedSize.x, rectangle.width);
					childRectangle.height = child.requestedSize.y;
					
				}
				else
				{
					childRectangle.x = listEntry.requestedSize.x * child.ChildOrder;
					childRectangle.height = Mathf.Max(child.requestedSize.y, rectangle.height);
					childRectangle.width = child.requestedSize.x;
				}
				child.Arrange(childRectangle);
				
			}
		}
	}

	/// <summary>
	/// Inset is the requested size minus margin and padding on both sides; a child that grows past
	/// it, or that was exactly as wide as it and so may have set it, forces a remeasure.
	/// </summary>
	public override void ChildRequestedSizeChanged (LayoutBase child, Vector2 oldSize)
	{
	
		Vector2 inset;
		inset.x = requestedSize.x - Margin.width - Margin.x - Padding.width - Padding.x;
		inset.y = requestedSize.y - Margin.height - Margin.y - Padding.height - Padding.y;

		if(vertical)
		{
			if(child.requestedSize.x > inset.x || oldSize.x == inset.x)
			{
				InvalidateMeasure();
			}
		}
		else
		{
			if(child.requestedSize.y > inset.y || oldSize.y == inset.y)
			{
				InvalidateMeasure();
			}
		}
		InvalidateArrange();
	}


	/// <summary>
	/// Disabling clears the window, and OnEnable rebuilds it.
	/// </summary>
	public void OnDisable()
	{
		ResetWindow();
	}

	public override void OnEnable()
	{
		base.OnEnable();
		UpdateWindow();
	}

	/// <summary>
	/// Saving also clears the window so that cloned entries are removed.
	/// </summary>
	public void OnSave()
	{
		Debug.Log("Resetting list window due to save");
		ResetWindow();
	}
}
