/*
 * Scrolls the main texture of one chosen material on this renderer along X, Y or both, at
 * scrollSpeed texture widths per second.
 */
using UnityEngine;

public class AnimateTextureOffset : MonoBehaviour
{
	public enum ScrollDirection {X, Y, Both}

	public ScrollDirection scrollDirection;
	
	public float scrollSpeed = 1f;

	public int materialToAnimate;
	
	private float offset = 0f;
	
	void Update()
	{
		// The %1 keeps a positive-speed offset inside 0..1: 0.9 plus a 0.2 step gives 0.1.
		offset = (offset + Time.deltaTime * scrollSpeed)%1f;
		switch(scrollDirection)
		 {
		case ScrollDirection.X:
			renderer.materials[materialToAnimate].SetTextureOffset("_MainTex", new Vector2(offset, 0));
			break;
		case ScrollDirection.Y:
			renderer.materials[materialToAnimate].SetTextureOffset("_MainTex", new Vector2(0, offset));
			break;
		case ScrollDirection.Both:
			renderer.materials[materialToAnimate].SetTextureOffset("_MainTex", new Vector2(offset, offset));
			break;
		 }
	}
}
