namespace TabTale
{
	/// <summary>
	/// Drives the level's cleaners.
	/// </summary>
	public interface ICleanerManager
	{
	}
}
