/// <summary>
/// Holds one patron's mood, successive feed count, and its cooldown and feed timers.
/// </summary>
public class PatronData
{
    public PatronConfigData.Mood mood;
    public int succesiveFeedsCount;
    public float angerCooldown;
    public float blockingCooldown;
    public float feedTime;
}
