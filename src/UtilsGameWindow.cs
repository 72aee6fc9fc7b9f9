using UnityEngine;

public class UtilsGameWindow
{
	public UtilsGameWindow ()
	{
	}
	
	
	/// <summary>
	/// Gets the size of the game window
	/// </summary>
	/// <returns>
	/// The Size in Vector2
	/// </returns>
	public static Vector2 Size
	{
	    get
		{
			return new Vector2(Screen.width, Screen.height);
		}
	}
	
	public static float GetDPI()
	{
		// Screen.dpi is 0 when the platform cannot report it, so 160 stands in to avoid dividing
		// by zero.
		float dpi = Screen.dpi == 0? 160f: Screen.dpi;
		return dpi;
	}
	
	public static Vector2 SizeInInches
	{
		get
		{
			return Size/GetDPI();
		}
	}
	
	public static Vector2 SizeInmm
	{
		get
		{
			// 25.4 millimetres per inch.
			return (Size/GetDPI())*25.4f;
		}
	}
	
	public static float GetWorldUnitsPerInch(Camera camera)
	{
	    //we calculate world units by getting the viewport and getting the 
		//distance from 1 edge to another
		Vector3 min = camera.ViewportToWorldPoint(Vector3.zero);
				                                
		// The distance from viewport (0,0) to (1,0) is the world width of the camera's rect.
		Vector3 max = camera.ViewportToWorldPoint(new Vector3(1, 0));  
		
		float width = (max - min).magnitude;
		
		max = camera.ViewportToWorldPoint(new Vector3(0, 1));
		
		float d = camera.rect.width;
		
		// Scales up to a full screen width when the camera covers only part of the screen; a rect
		// width of 0 divides by zero.
		width = width / d;
		
		//now we have a worldunits per inch
		return width / SizeInInches.x;
	}
}
