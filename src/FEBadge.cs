/*
 * A number badge whose child objects are shown only when Number is above zero, with the label
 * capped at 99.
 */
using UnityEngine;

public class FEBadge : MonoBehaviour
{
	public CCText text;
	private int number = 0;

	public int Number
	{
	    get
		{
		    return number;
		}

		set
		{ 
		    if(number != value)
		    {
		        number = value;
		    }
		    
			bool badgeVisible = number > 0;
		   
			// Visibility is reapplied on every set, even when the value is unchanged.
			foreach(Transform child in transform)
			{
				child.gameObject.SetActive(badgeVisible);
			}

			if(text)
			{
				int value2 = value;

				// For example, 150 displays as "99". The stored number stays 150.
				if(value2 > 99)
				{
					value2 = 99;
				}

				text.Text = value2.ToString();
			}
		}
	}

	public void OnEnable ()
	{
	}

	public void OnDisable ()
	{
	}
}
