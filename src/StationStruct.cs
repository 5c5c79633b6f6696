using System;

[Serializable]
public class StationStruct
{
}
