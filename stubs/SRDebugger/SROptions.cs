// Stand-in for the debug console's options class (SROptions): the QA cheats the corridor's UI reads.
using System;

/// <summary>
/// The options of the debug console: the QA cheats that unlock the map's shop and costume buttons.
/// Setting one tells the PropertyChanged listeners its name.
/// </summary>
public class SROptions
{
    public static readonly SROptions Current = new SROptions();

    public event Action<object, string> PropertyChanged;

    private bool _isShopCheatUsed;
    private bool _isCostumesCheatUsed;

    public bool IsShopCheatUsed
    {
        get { return _isShopCheatUsed; }
        set { _isShopCheatUsed = value; OnPropertyChanged("IsShopCheatUsed"); }
    }

    public bool IsCostumesCheatUsed
    {
        get { return _isCostumesCheatUsed; }
        set { _isCostumesCheatUsed = value; OnPropertyChanged("IsCostumesCheatUsed"); }
    }

    private void OnPropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, propertyName);
        }
    }
}
