using strange.extensions.context.impl;

namespace TabTale
{
	/// <summary>
	/// The first scene's context root. Its Awake creates the game's context, which binds everything,
	/// and launches it, which runs the StartCommand. It is kept across scene loads, so the views of
	/// every later scene register with the same context.
	/// </summary>
	public class GameRoot : ContextView
	{
		void Awake()
		{
			DontDestroyOnLoad(gameObject);
			var gameContext = new GameContext(this);
			context = gameContext;
			gameContext.Launch();
		}
	}
}
