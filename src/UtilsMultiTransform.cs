/*
 * Sets this object's position to one of its listed target transforms, matched by name or index,
 * either at once or through a Go tween. TweenTo by name or index uses no delay, quad in-out easing
 * and half a second. Each move or tween first stops the tween this holder started, so it runs at
 * most one such tween. The static Broadcast calls collect every holder and apply the same position
 * name to each.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds named positions (the transforms listed, by their names) and moves or tweens this object to
/// one of them. The Broadcast calls do it for every UtilsMultiTransform that has the named position.
/// </summary>
public class UtilsMultiTransform : MonoBehaviour
{
	public Transform[] transforms;

	AbstractGoTween tween;

	/// <summary>
	/// Returns the first listed transform with a matching name; later duplicates are never reached,
	/// and an unknown name gives null.
	/// </summary>
	Transform Get(string positionName)
	{
		if (transforms != null)
		{
			foreach (Transform t in transforms)
			{
				if (t != null && t.name == positionName)
				{
					return t;
				}
			}
		}
		return null;
	}

	public bool HasTransform(string positionName)
	{
		return Get(positionName) != null;
	}

	public void MoveTo(string positionName)
	{
		Transform target = Get(positionName);
		if (target != null)
		{
			MoveTo(target);
		}
	}

	/// <summary>
	/// Unlike the name overload, the index is used as given, so it must lie within transforms.
	/// </summary>
	public void MoveTo(int index)
	{
		MoveTo(transforms[index]);
	}

	void MoveTo(Transform target)
	{
		// The running tween is stopped first, or it would keep pulling the object away from the
		// position just set.
		StopTween();
		transform.position = target.position;
	}

	public void TweenTo(string positionName)
	{
		TweenTo(Get(positionName), 0f, GoEaseType.QuadInOut, 0.5f, null);
	}

	public void TweenTo(int index)
	{
		TweenTo(transforms[index], 0f, GoEaseType.QuadInOut, 0.5f, null);
	}

	void TweenTo(Transform target, float delay, GoEaseType easeType, float duration, Action<AbstractGoTween> onComplete)
	{
		if (target == null)
		{
			return;
		}
		StopTween();
		GoTweenConfig config = new GoTweenConfig().position(target.position).setDelay(delay).setEaseType(easeType);
		if (onComplete != null)
		{
			config.onComplete(onComplete);
		}
		tween = Go.to(transform, duration, config);
	}

	void StopTween()
	{
		if (tween != null)
		{
			tween.destroy();
			tween = null;
		}
	}

	static List<UtilsMultiTransform> All(bool includeInactive)
	{
		// With includeInactive, Resources.FindObjectsOfTypeAll also returns inactive objects;
		// FindObjectsOfType returns only active ones.
		UnityEngine.Object[] found = includeInactive ? Resources.FindObjectsOfTypeAll(typeof(UtilsMultiTransform)) : FindObjectsOfType(typeof(UtilsMultiTransform));
		List<UtilsMultiTransform> all = new List<UtilsMultiTransform>();
		foreach (UnityEngine.Object o in found)
		{
			all.Add((UtilsMultiTransform)o);
		}
		return all;
	}

	public static void BroadcastMoveTo(string positionName, bool includeInactive)
	{
		foreach (UtilsMultiTransform multi in All(includeInactive))
		{
			multi.MoveTo(positionName);
		}
	}

	/// <summary>
	/// Tweens every holder of the position; onComplete(userData) is called once, when the last tween ends.
	/// </summary>
	public static void BroadcastTweenTo(string positionName, Action<object> onComplete, object userData, float delay, GoEaseType easeType, float duration)
	{
		// Counts the tweens started. Each completion lowers it, so with three holders the third
		// completion takes it from 1 to 0 and calls onComplete.
		int running = 0;
		foreach (UtilsMultiTransform multi in All(false))
		{
			Transform target = multi.Get(positionName);
			if (target != null)
			{
				running++;
				multi.TweenTo(target, delay, easeType, duration, t =>
				{
					if (--running == 0 && onComplete != null)
					{
						onComplete(userData);
					}
				});
			}
		}
		// No holder had the position, so onComplete is called at once.
		if (running == 0 && onComplete != null)
		{
			onComplete(userData);
		}
	}
}
