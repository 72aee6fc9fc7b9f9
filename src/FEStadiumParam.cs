/*
 * Holds one obstacle count for a stadium menu, keeps it between per-type bounds, saves it to
 * TDPlayerPrefs under "Stat" plus the stat name, and shows it as "X" plus the count. The three
 * static tables are indexed by the stat's integer value, and every non-bus count is capped by how
 * many buses the linked busParam holds. Each change made through the buttons or NumItems calls
 * levelStadium.UpdateAllParams.
 */
using UnityEngine;

/// <summary>
/// This represents one randomisation param within a stadium.
/// </summary>
public class FEStadiumParam : MonoBehaviour 
{
  public FELevelStadium levelStadium;
  public FEStadiumParam busParam;
  public enum Stats 
  {
    Busses = 0,
    FireRings = 1,
	  PanesOfGlass,

    Max
  }

  /// <summary>
  /// Row order matches Stats: index 0 is buses, 1 is fire rings and 2 is panes of glass.
  /// </summary>
  static private int[] minObstacles = { 8, 0, 0 };
  static private int[] maxObstacles = { 25, 5, 3 };
  static private int[] busesPerStat = { 0, 5, 7 };
  /// <summary>
  /// Bits per stat: 6 bits hold 0 to 63, which covers the bus maximum of 25; 3 bits hold up to 7
  /// for the 5 rings; 2 bits hold up to 3 for the 3 panes.
  /// </summary>
  static private int[] numPackedBits = { 6, 3, 2 };

  public Stats stat;
  public CCText text;

  public FEEnableDisableButton decButton;
  public FEEnableDisableButton incButton;
  
  private bool showIncDecButtons = true;
  public bool ShowIncDecButtons
  {
    get
    {
      return showIncDecButtons;
    }
    set
    {
      if(value == showIncDecButtons)
      {
        return;
      }
      showIncDecButtons = value;
      // While the component is disabled, OnEnable applies the stored visibility later instead.
      if(enabled)
      {
        UpdateIncDecVisibility();
      }
    }
  }
 
  private void OnEnable()
  {
    UpdateIncDecVisibility();
  }
  
  private void UpdateIncDecVisibility()
  {
    decButton.gameObject.SetActive(showIncDecButtons);
    incButton.gameObject.SetActive(showIncDecButtons);
  }

  private int statValue;
  public int NumItems
  {
    set
    {
      if(value!=statValue)
      {
        // Out-of-range values are ignored rather than clamped, so statValue keeps its old value.
        if (value > GetMaxObstaclesInMenu()) return;
        if (value < GetMinObstacles(stat)) return;
        statValue = value;
        levelStadium.UpdateAllParams();
      }
    }
    get
    {
      return statValue;
    }
  }
  public int NumBits
  {
    get { return numPackedBits[(int)stat]; }
  }
  public int linkedMultiplier = 5;

  public void OnInc(UIUser user)
  {
    if (statValue >= GetMaxObstaclesInMenu()) return;
    UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayBtnClick();
    FEPulseOnPress.DoPulse(user.Pressed);
    statValue++;
    levelStadium.UpdateAllParams();
  }
  public void OnDec(UIUser user)
  {
    if (statValue <= GetMinObstacles(stat)) return;
    UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayBtnClick();
    FEPulseOnPress.DoPulse(user.Pressed);
    statValue--;
    levelStadium.UpdateAllParams();
  }

  private string GetKey()
  {
    return "Stat" + stat.ToString();
  }
  public void UpdateState()
  {
    // Clamping to the maximum runs before clamping to the minimum, so if the bus limit falls below
    // the minimum, the minimum wins.
    if(statValue > GetMaxObstaclesInMenu())
    {
      statValue = GetMaxObstaclesInMenu();
    }
    incButton.ButtonEnabled = statValue < GetMaxObstaclesInMenu();

    if(statValue < GetMinObstacles(stat))
    {
      statValue = GetMinObstacles(stat);
    }
    decButton.ButtonEnabled = statValue > GetMinObstacles(stat);

    int oldVal = TDPlayerPrefs.GetInt(GetKey(), 0);
    if(oldVal != statValue)
    {
      TDPlayerPrefs.SetInt(GetKey(), statValue);
    }
    
    text.Text = "X" + statValue;
  }

	/// 
	/// Load the saved count before any param's Start reads it.
	///
  void Awake()
  {
    statValue = TDPlayerPrefs.GetInt(GetKey(), 0);
  }

	/// 
	/// Start this instance.
	///
	void Start () 
  {
    SetupBtn();
  }

	/// 
	/// Setups the button.
	///
  public void SetupBtn()
  {
    statValue = TDPlayerPrefs.GetInt(GetKey(), 0);
    UpdateState();
  }

  private int GetMaxObstaclesInMenu()
  {
    if ((int)stat == 0)
    {
      return maxObstacles[(int)stat];
    }
    if (busParam != null)
    {
      // Integer division: with 12 buses, fire rings get 12 / 5 = 2 and panes get 12 / 7 = 1, and
      // the table maximum then caps the result.
      int maxForBuses = busParam.NumItems / GetBusesPerObstacle(stat); 
      if (maxForBuses > GetMaxObstacles(stat))
      {
        return GetMaxObstacles(stat);        
      }
            
      return maxForBuses;
    }
    // Without a bus param, a non-bus stat's maximum is 0.
    return 0;
  }
  public static int GetMinObstacles(FEStadiumParam.Stats type)
  {
    return minObstacles[(int)type];
  }
  public static int GetMaxObstacles(FEStadiumParam.Stats type)
  {
    return maxObstacles[(int)type];
  }
  public static int GetBusesPerObstacle(FEStadiumParam.Stats type)
  {
    return busesPerStat[(int)type];
  }
}
