/*
 * Drives the watcher's beam through its states in levels 12 and 17 and checks that a hero in the
 * beam ends the level caught. PlayWarning plays the warning animator's states by hand so the beam
 * can leave WARNING_OPEN. Each test calls it right after asserting that state.
 */
using TabTale;
using UnityEngine;
using Xunit;

public class WatcherTests
{
	/// <summary>The warning bubble's animation, as its animator would play it: the mark appears, blinks, and the bubble hides.</summary>
	internal static void PlayWarning(WatcherBeam beam)
	{
		// Each state runs for 0.2 s of frames before the next is played.
		foreach (var state in new[] { "Mark Appearing", "Decide", "Bubble Hidden" })
		{
			beam.warningAnimator.Play(state);
			World.Run(0.2f);
		}
	}

	[Fact]
	public void TheWatchersBeamWarnsSpreadsAndSweepsAndAHeroInItIsCaught()
	{
		var context = LevelScene.Load("12");
		var failed = LevelScene.Failures(context);
		LevelScene.StartGameplay();
		LevelScene.WalkToPatron(0);
		var beam = Game.game.watcherBeam;
		Assert.Equal(WatcherBeam.State.IDLE, beam.state);

		// Four seconds after the hero reaches the first patron, the beam has moved from IDLE to
		// WARNING_OPEN.
		World.Run(4);
		Assert.Equal(WatcherBeam.State.WARNING_OPEN, beam.state);
		PlayWarning(beam);
		Assert.Equal(WatcherBeam.State.SPREADING, beam.state);
		Assert.True(beam.normalBeam.cone.beamActive);
		World.Run(2);
		Assert.Equal(WatcherBeam.State.SWEEPING, beam.state);
		// There is no failure yet when the sweep starts; the catch comes within the next 3 s, and
		// exactly one FAIL_CAUGHT is recorded.
		Assert.Empty(failed);

		World.Run(3);
		Assert.Equal(new[] { Game.LevelEndCause.FAIL_CAUGHT }, failed);
		Assert.Equal(Game.CaughtBy.WATCHER, Game.game.coughtBy);
	}

	[Fact]
	public void AnAngryPatronAlertsTheWatcherWhoseAlertBeamAimsAtIt()
	{
		var context = LevelScene.Load("17");
		var failed = LevelScene.Failures(context);
		LevelScene.StartGameplay();
		Patron alerting = null;
		// The listener records which patron the AlertWatcher signal carries, so the test can tie
		// the alert to the patron the hero walked to.
		context.Get<AlertWatcher>().AddListener(p => alerting = p);
		var patron = LevelScene.WalkToPatron(0);
		World.Run(2.5f);
		Assert.Equal(patron, alerting);
		var beam = Game.game.watcherBeam;
		Assert.Equal(patron, beam.lastTargetedPatron);
		Assert.Equal(WatcherBeam.State.WARNING_OPEN, beam.state);
		// The alert beam is active while the warning is open, and the beam's last target is the
		// alerting patron.
		Assert.True(beam.alertBeam.gameObject.activeSelf);

		PlayWarning(beam);
		World.Run(3);
		Assert.Equal(new[] { Game.LevelEndCause.FAIL_CAUGHT }, failed);
	}
}
