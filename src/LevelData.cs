/// <summary>
/// The state of the level being played, built from its config: time left, the star thresholds and
/// the stars earned so far.
/// </summary>
public class LevelData
{
    public LevelConfigData config;

    public float levelTimeLeft;
    public int currentTime;

    /// <summary>
    /// Meals for the first star, needed to win, and for the last star, the most that count.
    /// </summary>
    public int minScore;
    public int maxScore;

    /// <summary>
    /// The meals each star needs, in order; currentStarIndex points at the next one to earn.
    /// </summary>
    public int[] pointsUntilNextStar;
    public int maxStars;
    public int currentStarIndex;
    public int starsEarned;

    public int reviveCounter;

    /// <summary>
    /// Length of the power-up shown on the HUD timer; set when a power-up starts.
    /// </summary>
    public float powerUpTime;

    /// <summary>
    /// How long the objective message stays up before it slides out.
    /// </summary>
    public float delayBeforeAnimOutObjectiveMsg = 3f;

    public LevelData(LevelConfigData level)
    {
        config = level;
        levelTimeLeft = level.timer;
        currentTime = (int)level.timer;
        minScore = level.oneStarScore;
        maxScore = level.threeStarsScore;
        pointsUntilNextStar = new int[] { level.oneStarScore, level.twoStarsScore, level.threeStarsScore };
        maxStars = pointsUntilNextStar.Length;
    }
}
