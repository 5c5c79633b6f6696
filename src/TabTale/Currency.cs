namespace TabTale
{
	/// <summary>
	/// The game's currencies, kept in the currency state by these names: coins (SOFT), cash (HARD)
	/// and the test currency a won test match earns.
	/// </summary>
	public enum Currency
	{
		SOFT,
		HARD,
		Tests
	}
}
