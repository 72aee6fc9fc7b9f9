/*
 * In Awake, clones every child of copyChildren under this object and copies the active flags
 * through each cloned hierarchy.
 */
using UnityEngine;

public class TFDuplicateChildren : MonoBehaviour
{
	public GameObject copyChildren;
	
	void Awake()
	{
		if (!copyChildren)
		{
			return;
		}

		Transform tfCopyChildren = copyChildren.transform;
		
		Vector3 startPos = transform.position;
		
		//Move back for calculations
		transform.position = Vector3.zero;
		
		//Create duplicates
		for (int x = 0; x < tfCopyChildren.GetChildCount(); x++)
		{
			GameObject newCloud = Instantiate(tfCopyChildren.GetChild(x).gameObject) as GameObject;
			DuplicateActiveState(newCloud, tfCopyChildren.GetChild(x).gameObject);
			newCloud.transform.parent = transform;
		}
		
		//Restore final positions
		transform.position = startPos;
	}

	public static void DuplicateActiveState(GameObject Dst, GameObject Src)
	{
		// The node's own flag is copied before the child-count check, so on a mismatch that node
		// is set but its subtree is skipped.
		Dst.active = Src.active;
		int iSrc = Src.transform.GetChildCount();
		
		if (Dst.transform.GetChildCount() != iSrc)
		{
			Debug.LogError("DuplicateActiveState called on differing hierarchies, aborting.");
			return;
		}
		
		for (int i = 0; i < iSrc; ++i)
		{
			DuplicateActiveState(Dst.transform.GetChild(i).gameObject, Src.transform.GetChild(i).gameObject);
		}
	}
}
