namespace TabTale
{
	/// <summary>
	/// Runs a patron's graffiti phases, following the patron's own lifecycle.
	/// </summary>
	public interface IPhaseManager
	{
		void Init();
		void PatronAwake(Patron patron);
		void PatronStart();
		void PatronUpdate();
		void PatronOnDestroy();
	}
}
