/*
 * Saves and loads pickup layouts for the current level as text named after its level name key plus
 * "Pickups". SavePickUpFile writes TFPickupMgr's pickups as "x,y,z,type;" records to a file under
 * Application.dataPath/Bike/Resources. LoadPickupFile reads that text back through Resources.Load
 * by name. It passes each record to TFPickupMgr.SetPickUpPosition in order.
 */
using UnityEngine;
using System.IO;
using System.Globalization;

public class TFPickFile : UtilsMonoSingleton<TFPickFile>
{
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}
	
	public override void Init()
	{
	}
	
	public void LoadPickupFile( bool clearPrevious = false )
	{
		if ( clearPrevious )
		{
			// Clears the manager's pickups first only when asked.
			UtilsMonoSingleton<TFPickupMgr>.Instance.ClearAndResetPickups();
		}
		
		string pickFile = GetAssetName();
		
		TextAsset asset = Resources.Load( pickFile ) as TextAsset;
		// A missing asset leaves the pickups as they are.
		if (asset)
		{
			SetPointsFromFile( asset.text );
			Resources.UnloadAsset(asset);
		}	
	}
		
	public void SavePickUpFile()
	{
		string path = GetFilenameString();
		StreamWriter writer = new StreamWriter(path);

		string pointList = GetPointList();
		
		writer.Write( pointList );
		writer.Flush();
		writer.Close();
	}
	
	/// <summary>
	/// Project-relative form of the path that GetFilenameString builds from Application.dataPath.
	/// </summary>
	public string GetPath()
	{
		string path;
		TFLevelDefinition lDef = UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel;
		path = "Assets/Bike/Resources/" + lDef.GetLevelNameKey() + "Pickups.txt";
		return path;
	}
    private string GetFilenameString()
	{
		string filename;
		TFLevelDefinition lDef = UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel;
		filename = Application.dataPath + "/Bike/Resources/" + lDef.GetLevelNameKey();
		filename += "Pickups.txt";
		return filename;
	}
	
	private string GetAssetName()
	{
		string filename;
		TFLevelDefinition lDef = UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel;
		filename = lDef.GetLevelNameKey();
		filename += "Pickups";
		
		return filename;
	}
	
	/// <summary>
	/// Format is "x,y,z,type;" per pickup, e.g. "1.5,2,0,3;". Floats use the invariant culture, so
	/// the decimal separator is always a dot.
	/// </summary>
	private string GetPointList()
	{
		string points = string.Empty;
		UtilsMonoSingleton<TFPickupMgr>.Instance.SetupPickups();
		int size = UtilsMonoSingleton<TFPickupMgr>.Instance.GetNumPickUps();
		for (int i = 0; i < size; i++ )
		{	
			string value;
			Vector3 vPos = UtilsMonoSingleton<TFPickupMgr>.Instance.GetPickUpPosition( i );
			TFPickuUp.PickUpType pType = UtilsMonoSingleton<TFPickupMgr>.Instance.GetPickUpType( i );
			int typeVal = (int)pType;
			
			value = vPos.x.ToString( CultureInfo.InvariantCulture ) + ","; 
			value += vPos.y.ToString( CultureInfo.InvariantCulture ) + ","; 
			value += vPos.z.ToString( CultureInfo.InvariantCulture ) + ","; 
			value += typeVal.ToString() + ";";
			points += value;
		}		
		
		return points;
	}

	private void SetPointsFromFile(string points)
	{		
		string temp = string.Empty;
		Vector3 pos = new Vector3( 0,0,0 );
		TFPickuUp.PickUpType pType = TFPickuUp.PickUpType.Red;
		int i = 0;
		int pNum = 0;
		// Characters build up in temp; a comma ends a field and a semicolon ends a record. Fields
		// 0 to 2 set x, y, z and field 3 the type; later fields are ignored. E.g. "1.5,2,0,3;"
		// gives position (1.5,2,0) with type 3. Text after the last semicolon is dropped.
		for (int c = 0; c < points.Length; c++)
		{
			if (points[c] == ',' || points[c] == ';')
			{	
				if ( i < 3 )
				{
					pos = SetCoordinate( i, double.Parse( temp, CultureInfo.InvariantCulture ), pos );
				}
				else if ( i == 3 )
				{
					// The type is parsed with the current culture, while coordinates use the
					// invariant one; non-numeric text throws.
					int iVal = int.Parse( temp );
					pType = (TFPickuUp.PickUpType)iVal;
				}
				
				if (points[c] == ',')
				{
					i++;
				}
				else
				{
					i = 0;
					// pos and pType carry over, so a record with fewer fields keeps the previous
					// record's values. The semicolon's character offset c is passed along with
					// record index pNum.
					UtilsMonoSingleton<TFPickupMgr>.Instance.SetPickUpPosition( pNum, pos, c, pType );
					pNum++;
					temp = string.Empty;
				}
				temp = string.Empty;
			}
			else
			{
				temp += points[c];
			}
		}
	}
	
	/// <summary>
	/// Returns pos with one axis replaced; an index outside 0 to 2 returns it unchanged.
	/// </summary>
	Vector3 SetCoordinate( int coordinate, double val, Vector3 pos )
	{
		Vector3 newPos = new Vector3( pos.x, pos.y, pos.z );
		switch( coordinate )
		{
		case 0:
			newPos.x = (float)val;
			break;
		case 1:
			newPos.y = (float)val;
			break;
		case 2:
			newPos.z = (float)val;
			break;
		default:
			break;
		}
		return newPos;
	}
}
