/*
 * Holds the tuning for one patron kind: type and scoring, meal timing, the meal counts tied to the
 * three moods, blocking, leaving, signalling, several time ranges, and asset and property lists.
 * It reports its table name and id to the config system. Clone builds a field-by-field copy and
 * rebuilds the asset and property lists from their Clone results.
 */
using TabTale;
using UnityEngine;
using System.Collections.Generic;

public class PatronConfigData : IConfigData
{
    public enum Type
    {
        NORMAL,
        ALIEN,
        BABY,
        WIZARD,
        SLEEPER
    };

    /// <summary>
    /// initialMood selects one of these three as the starting value.
    /// </summary>
    public enum Mood
    {
        CALM,
        ANNOYED,
        ANGRY
    };

    public string id;
    public string visual = string.Empty;

    public Type type;
    public int scorePerMeal = 1;
    public float mealDuration = 1f;

    public Mood initialMood;
    public int numMealsCalmToAnnoyed = 2;
    public int numMealsAnnoyedToAngry = 2;

    public float angerCooldown = 5f;

    public int numMealsTilBlock = 3;
    public float blockingDuration = 5.0f;

    public float nextPatronTime = 5.0f;

    public int difficulty = 0;

    public List<AssetData> assets = new List<AssetData>();
    public List<GenericPropertyData> properties = new List<GenericPropertyData>();

    public string defaultHairstyle = string.Empty;

    public bool doublePoints = false;
    public int chanceToChangeFullPoints = 0;
    public int percentChangePoints = 0;

    public bool canLeave = true;
    /// <summary>
    /// Built with the parameterless Range constructor, unlike the other Range fields, which start
    /// as (0, 0).
    /// </summary>
    public Range leaveTime = new Range();

    public Range timeToSignal = new Range(0, 0);
    public float signalDuration = 0;
    public Range timeSpentInvisible = new Range(0, 0);

    public Range timeSpentInClass = new Range(0, 0);
    public Range timeSpentAwake = new Range(0, 0);
    public Range timeSpentAsleep = new Range(0, 0);

    public string GetTableName()
    {
        return "patron_config";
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
        // Reports true; PhaseConfigData is the one config data class here that reports false.
        return true;
    }

    public IConfigData Clone()
    {
        // Number, enum and string fields are assigned directly; they hold no shared mutable state.
        var newData = new PatronConfigData();
        newData.id = id;
        newData.visual = visual;
        newData.type = type;
        newData.scorePerMeal = scorePerMeal;
        newData.mealDuration = mealDuration;
        newData.initialMood = initialMood;
        newData.numMealsCalmToAnnoyed = numMealsCalmToAnnoyed;
        newData.numMealsAnnoyedToAngry = numMealsAnnoyedToAngry;
        newData.numMealsTilBlock = numMealsTilBlock;
        newData.blockingDuration = blockingDuration;
        newData.nextPatronTime = nextPatronTime;
        newData.difficulty = difficulty;
        newData.defaultHairstyle = defaultHairstyle;
        newData.angerCooldown = angerCooldown;
        newData.doublePoints = doublePoints;
        newData.chanceToChangeFullPoints = chanceToChangeFullPoints;
        newData.percentChangePoints = percentChangePoints;
        newData.canLeave = canLeave;
        newData.leaveTime = leaveTime;
        // These Range values go through Range.Clone, so the copy has its own instances.
        newData.timeToSignal = timeToSignal.Clone();
        newData.signalDuration = signalDuration;
        newData.timeSpentInvisible = timeSpentInvisible.Clone();
        newData.timeSpentInClass = timeSpentInClass.Clone();
        newData.timeSpentAwake = timeSpentAwake.Clone();
        newData.timeSpentAsleep = timeSpentAsleep.Clone();

        // Assets
        newData.assets = new List<AssetData>(assets.Clone());

        // Properties
        newData.properties = new List<GenericPropertyData>(properties.Clone());

        // The asset and property lists above are new lists filled from the Clone results of the
        // originals.
        return newData;
    }
}
