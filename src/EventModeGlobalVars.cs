/// <summary>
/// Holds one static flag for level event mode, false by default.
/// </summary>
public class EventModeGlobalVars 
{
  public static bool isLevelEventMode = false;
}
