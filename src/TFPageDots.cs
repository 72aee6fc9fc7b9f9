/*
 * Draws a row of page-indicator dots as children of this object, also in edit mode: one OtherPage
 * instance per page of the linked TFPages, centred on the object and spaced by Spacing, plus one
 * CurrentPage marker that slides along the row as the scroll position changes. Setting any exposed
 * property rebuilds the affected instances, and while enabled the component follows page-count
 * changes from TFPages. Dots may be hidden through the TFPages skip callback. OnSave destroys all
 * generated instances.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Xml.Serialization;

[ExecuteInEditMode]
public class TFPageDots : MonoBehaviour {
	[HideInInspector][SerializeField]
	TFPages pages;
	
	[HideInInspector][SerializeField]
	GameObject currentPage;
	
	[HideInInspector][SerializeField]
	GameObject otherPage;
	/// <summary>
	/// minPage is only read from pages in OnEnable; numPages is a cached copy refreshed from pages
	/// on every update.
	/// </summary>
	int minPage;
	int maxPage;
	int numPages;
	
	[HideInInspector][SerializeField]
	Vector3 spacing = new Vector3(64, 0, 0);
	
	[HideInInspector][SerializeField]
	GameObject currentPageInstance;
	
	[HideInInspector][SerializeField]
	List<GameObject> otherPageInstances = new List<GameObject>();
	
	/// <summary>
	/// Holds -1 until OnEnable sets it to minPage.
	/// </summary>
	float currentPos = -1;
	
	[ExposeProperty]
	public TFPages Pages
	{
		get
		{
			return pages;
		}
		set
		{
			if(pages != value)
			{
				// Subscriptions only exist while enabled, so unsubscribing is skipped otherwise.
				if(pages && enabled)
				{
					pages.NumPagesChangedCallback -= NumPagesChanged;
				}
				pages = value;
				if(pages)
				{
					numPages = pages.numPages;
					if(enabled)
					{
						pages.NumPagesChangedCallback += NumPagesChanged;
					}
				}
				else
				{
					numPages = 0;
				}
				UpdateInstances(true);
			}
		}
	}
	
	void NumPagesChanged(TFPages pages)
	{
		UpdateInstances(true);
	}

	[ExposeProperty]
	public GameObject CurrentPage
	{
		get
		{
			return currentPage;
		}
		set
		{
			if(value != currentPage)
			{
				RemoveCurrentPage();
				currentPage = value;
				CreateCurrentInstance();
				UpdateInstances(true);
			}
		}
	}
	
	void RemoveCurrentPage()
	{
		if(currentPageInstance)
		{
			DestroyImmediate(currentPageInstance);
			currentPageInstance = null;
		}
	}
	
	[ExposeProperty]
	public GameObject OtherPage
	{
		get
		{
			return otherPage;
		}
		set
		{
			if(value != otherPage)
			{
				RemoveOtherPages();
				otherPage = value;
				UpdateInstances(true);
			}
		}
	}
	
	void RemoveOtherPages()
	{
		if(otherPageInstances.Count > 0)
		{
			foreach(GameObject page in otherPageInstances)
			{
				DestroyImmediate(page);
			}
			otherPageInstances.Clear();
		}
	}
	
	[ExposeProperty]
	public Vector3 Spacing
	{
		get
		{
			return spacing;
		}
		set
		{
			if(spacing != value)
			{
				spacing = value;
				UpdateInstances(true);
			}
		}
	}
	
	public float CurrentPos
	{
		get
		{
			return currentPos;
		}
		set
		{
			OnSetScrollPos(null, value);
		}
	}

	void OnSetScrollPos(TFPages pages, float pos)
	{
		if(currentPos != pos)
		{
			currentPos = pos;
			UpdateInstances(false);
		}
	}
	
	void CreateCurrentInstance()
	{
		if(currentPage && !currentPageInstance)
		{
			currentPageInstance = Instantiate(currentPage) as GameObject;
			currentPageInstance.transform.parent = gameObject.transform;
			// With 3 pages, spacing 64 and currentPos equal to minPage this gives x = -64, the
			// leftmost dot; UpdateInstances recomputes the position with the same layout.
			currentPageInstance.transform.localPosition = -(numPages - 1) * spacing * 0.5f + spacing * (currentPos - minPage) + currentPage.transform.localPosition;
			currentPageInstance.layer = gameObject.layer;
		}
	}
	
	void OnEnable()
	{
		if(pages)
		{
			pages.setScrollPosEvent += OnSetScrollPos;
			minPage = pages.minPage;
		}
		CreateCurrentInstance();

		currentPos = minPage;
		
		if(pages)
		{
			pages.NumPagesChangedCallback += NumPagesChanged;
		}
		
		UpdateInstances(true);
	}
	
	void OnDisable()
	{
		if(pages)
		{
			pages.NumPagesChangedCallback -= NumPagesChanged;
		}
	}
	
	void UpdateInstances(bool forceUpdate)
	{
		// A changed page count upgrades a scroll-only update to a full rebuild.
		if(!forceUpdate && pages && numPages != pages.numPages)
		{
			forceUpdate = true;
		}
		if(pages)
		{
			numPages = pages.numPages;
		}
		if(otherPage)
		{
			if(forceUpdate)
			{
				Vector3 firstPos = -(numPages - 1) * spacing * 0.5f + otherPage.transform.localPosition;
				
				// Instances are only ever added; any beyond numPages stay in the list with
				// shouldActivate left false, so they are deactivated.
				while(otherPageInstances.Count < numPages)
				{
					GameObject page = Instantiate(otherPage) as GameObject;
					page.layer = gameObject.layer;
					page.transform.parent = gameObject.transform;
					otherPageInstances.Add(page);
				}
				
				for(int i = 0; i < otherPageInstances.Count; i++)
				{
					bool shouldActivate = false;
					
					if(i < numPages)
					{
						otherPageInstances[i].transform.localPosition = firstPos + spacing * i;
						
						if(pages)
						{
							// Skip query: the flag is cleared, the callback may set it for page i,
							// and the result is read back right after.
							pages.shouldSkip = false;
							if(pages.shouldSkipPage != null)
							{
								pages.shouldSkipPage(pages, i);
							}
							shouldActivate = !pages.shouldSkip;
						}
						else
						{
							shouldActivate = true;
						}
					}
					
					if(shouldActivate != otherPageInstances[i].gameObject.activeSelf)
					{
						otherPageInstances[i].gameObject.SetActive(shouldActivate);
					}
				}
			}
			
			// The marker is only moved when an OtherPage template is set.
			if(currentPageInstance)
			{
				// With minPage 0, 4 pages and currentPos 1.5, p is 0, so the marker sits centred
				// between the second and third dots.
				float p = currentPos - minPage - (numPages - 1) * 0.5f;
				currentPageInstance.transform.localPosition = p * spacing + currentPage.transform.localPosition;

			}
		}
	}
	
	/// <summary>
	/// Both kinds of instances are destroyed; dots come back on the next forced update, while the
	/// marker is only recreated by OnEnable or by setting CurrentPage.
	/// </summary>
	void OnSave()
	{
		RemoveCurrentPage();
		RemoveOtherPages();
	}
}
