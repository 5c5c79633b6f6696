using System;

/// <summary>
/// What the corridor's sign shows for one station: its name and the first and last level numbers
/// of the map behind its door (shown as two digits each).
/// </summary>
[Serializable]
public class StationStruct
{
    public string StationName = string.Empty;
    public int FromLevel = 1;
    public int ToLevel = 20;
}
