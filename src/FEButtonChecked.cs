/*
 * Swaps a quad's bitmap between checked and unchecked images. At Start it matches the button's
 * initial check state. ExecuteInEditMode makes Start run in the editor too.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class FEButtonChecked : MonoBehaviour
{
	public TDBitmap uncheckedBitmap;
	public TDBitmap checkedBitmap;

	public GameObject animate;
	
	private TDQStretch quad;
	private UIButtonCheck check;

	void Start()
	{		   
		quad = gameObject.GetComponent<TDQStretch>();
		check = gameObject.GetComponent<UIButtonCheck>();

        // Without a UIButtonCheck, the initial bitmap is left as authored.
        if (check)
        {
            if (check.IsChecked)
            {
                OnCheck();
            }
            else
            {
                OnUncheck();
            }
        }
	}

	private void OnUncheck()
	{		
		if(quad)
		{	
			quad.Bitmap = uncheckedBitmap;
		}			
	}
	
	private void OnCheck()
	{		

		if(quad)
		{	
			quad.Bitmap = checkedBitmap;
		}		
	} 	

	private void Update()
	{
	}
}
