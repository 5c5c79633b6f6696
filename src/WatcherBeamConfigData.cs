/*
 * Holds the settings of one watcher beam: start angle, idle and warning times, blink count, spread
 * and sweep timing, sweep count and angle, close delays, width and length parameters, and whether
 * it picks a random table. It reports its table name and id to the config system.
 */
using TabTale;
using UnityEngine;

public class WatcherBeamConfigData : IConfigData
{
    public string id;

    public bool picksRandomTable;

    /// <summary>
    /// Has no initializer, so it starts at 0, just as picksRandomTable starts false.
    /// </summary>
    public float startAngle;
    public float idleTime = 1;
    public float warningTime = 3;
    public int numberOfBlinks = 3;
    public float spreadTime = 2;
    public float widthParam = 0.3f;
    public float lengthParam = 0.8f;
    public float spreadToSweepDelay = 3;
    public float beamCloseDelay = 1;
    public int numberOfSweeps = 1;
    public float sweepTime = 5;
    public float sweepAngle = 120;
    public float delayBetweenSweeps = 1;
    public float closeTime = 1;

    public string GetTableName()
    {
        return "watcher_beam_config";
    }

    public string GetId()
    {
        return id;
    }

    public string ToLogString()
    {
        return this.ToString();
    }

    public bool IsBlob()
    {
        return true;
    }
    
    public IConfigData Clone()
    {
        // Every field is a number, bool or string, and each one declared above is copied, so the
        // clone shares no state with the original.
        var newData = new WatcherBeamConfigData();
        newData.id = id;
        newData.idleTime = idleTime;
        newData.warningTime = warningTime;
        newData.numberOfBlinks = numberOfBlinks;
        newData.spreadTime = spreadTime;
        newData.widthParam = widthParam;
        newData.lengthParam = lengthParam;
        newData.spreadToSweepDelay = spreadToSweepDelay;
        newData.beamCloseDelay = beamCloseDelay;
        newData.numberOfSweeps = numberOfSweeps;
        newData.sweepTime = sweepTime;
        newData.sweepAngle = sweepAngle;
        newData.picksRandomTable = picksRandomTable;
        newData.startAngle = startAngle;
        newData.delayBetweenSweeps = delayBetweenSweeps;
        newData.closeTime = closeTime;
        return newData;
    }
}
