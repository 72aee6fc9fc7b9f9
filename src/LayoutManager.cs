/*
 * A singleton that queues layouts needing measure or arrange and settles them in LateUpdate: all
 * measures first, then all arranges. Each pass repeatedly takes the queued layout nearest the
 * hierarchy root, so parents resolve before their children. A pass ends only when GetTop finds
 * nothing, so each Measure or Arrange call must lead to the layout leaving its queue.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class LayoutManager : UtilsMonoSingleton<LayoutManager>
{
	List<LayoutBase> needsMeasure = new List<LayoutBase>();
	List<LayoutBase> needsArrange = new List<LayoutBase>();

	Dictionary<LayoutBase, int> levels = new Dictionary<LayoutBase, int>();

	public void RemoveMeasure(LayoutBase remove)
	{
		needsMeasure.Remove(remove);
	}
	
	public void AddMeasure(LayoutBase add)
	{
		needsMeasure.Add(add);
	}
	
	public void RemoveArrange(LayoutBase remove)
	{
		needsArrange.Remove(remove);
	}
	
	public void AddArrange(LayoutBase add)
	{
		needsArrange.Add(add);
	}

	/// <summary>
	/// Depth is the number of Parent links up to a root and is cached in levels for the pass; the
	/// smallest depth wins, and on a tie the earliest entry wins.
	/// </summary>
	LayoutBase GetTop(List<LayoutBase> collection)
	{
		int currentLevel = int.MaxValue;
		LayoutBase currentTop = null;

		if(collection.Count > 0)
		{
			foreach(LayoutBase lb in collection)
			{
				if(lb)
				{
					int level;
					if(!levels.ContainsKey(lb))
					{
						level = 0;
						for(LayoutBase parent = lb.Parent; parent != null; parent = parent.Parent)
						{
							level ++;
						}
						levels[lb] = level;
					}
					else 
					{
						level = levels[lb];
					}
					

					
					if(level < currentLevel)
					{
						currentTop = lb;
						currentLevel = level;
					}
				}
				else if(currentTop == null)
				{
					currentTop = lb;
				}
			}

		}
		return currentTop;
	} 

	public override void Init ()
	{
	}

	public void DoUpdate()
	{
		LateUpdate();
	}

	/// <summary>
	/// Static guard that makes reentrant calls, such as DoUpdate during a pass, return at once; the
	/// finally block clears it even if a pass throws.
	/// </summary>
	static bool updating = false;

	public void LateUpdate()
	{
		if(updating)
		{
			return;
		}
		updating = true;
		try{
		// clear the level cache used for sorting by hierarchy distance
		levels.Clear();

		// Do measure pass on layouts
		LayoutBase nextOutOfDateMeasure = GetTop(needsMeasure);
		while(nextOutOfDateMeasure != null)
		{
			Vector2 availSize;
			// Roots get unbounded space; other layouts reuse the size their parent last offered
			// them.
			if(nextOutOfDateMeasure.isRoot)
			{
				availSize = new Vector2(float.MaxValue, float.MaxValue);
			}
			else
			{
				availSize = nextOutOfDateMeasure.lastAvaliableSize;
			}

			nextOutOfDateMeasure.Measure(availSize);
			nextOutOfDateMeasure = GetTop(needsMeasure);
		}
		needsMeasure.Clear();

		// Do arrange on layouts
		LayoutBase nextOutOfDateArrange = GetTop(needsArrange);
		while(nextOutOfDateArrange != null)
		{
			Rect lastArrange;

			LayoutBase parent = nextOutOfDateArrange.Parent;
		
			// Parentless layouts are arranged at the origin with their own requested size.
			if(parent == null)
			{
				lastArrange = new Rect(0.0f, 0.0f, nextOutOfDateArrange.requestedSize.x, nextOutOfDateArrange.requestedSize.y);
			}
			else
			{
				lastArrange = nextOutOfDateArrange.lastArrange;
			}
			nextOutOfDateArrange.Arrange(lastArrange);
			
			nextOutOfDateArrange = GetTop(needsArrange);
		}
		needsArrange.Clear();
		
		// Measures queued during the arrange pass stay queued for the next frame and are only
		// logged here.
		nextOutOfDateMeasure = GetTop(needsMeasure);
		if(nextOutOfDateMeasure)
		{
			Debug.Log("Finish measure pass but new items '"+ nextOutOfDateMeasure.name + " still require measure");
		}
		} finally
		{
			updating = false;
		}

	}	
}
