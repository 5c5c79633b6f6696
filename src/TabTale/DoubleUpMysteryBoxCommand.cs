using strange.extensions.command.impl;

namespace TabTale
{
	/// <summary>
	/// Gives an opened mystery box's rewards once more, after its video was watched.
	/// </summary>
	public class DoubleUpMysteryBoxCommand : Command
	{
		[Inject] public MysteryBoxData data { get; set; }
		[Inject] public CollectGameElementsSignal collectGameElementsSignal { get; set; }

		public override void Execute()
		{
			if (data != null && data.rewards != null && data.rewards.Count > 0)
				collectGameElementsSignal.Dispatch(data.rewards.Clone());
		}
	}
}
