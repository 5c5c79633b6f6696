/*
 * Describes one level for the "level_config" table: game mode, timer, phase and client goals, star
 * thresholds, and timing ranges for the principal, patron disappearance and respawn. It also holds
 * power-up timing, tutorial steps, patrons with locators, beam times, intervention points, food
 * and hunger. Clone rebuilds every list in a new object, but how deeply it copies differs per
 * field. PatronDescription pairs a patron name with its locator and clones both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TabTale;
using Range = TabTale.Range;

public class PatronDescription {
    public string			patronName = String.Empty;
    public LocatorDescription	location = new LocatorDescription();
    
    
    public PatronDescription()
    {
    }

    public PatronDescription Clone()
    {
        PatronDescription obj = new PatronDescription();
        
        obj.patronName = patronName;
        obj.location = location.Clone();
        
        return obj;
    }      
}

public class LevelConfigData : IConfigData
{	
    	public string			id;
    	
    public GameDefinitions.GameModes gameMode;
    public float timer;
    public int minFinishedPhases;//count of phases that player needs to complete to win the level
    public int minAngeredClients;
    public int oneStarScore;
    public int twoStarsScore;
    public int threeStarsScore;
    public Range principalFirstAppearance;
    public Range principalAppearInterval;
    /// <summary>
    /// Max appearnaces per fight.
    /// </summary>
    public int principalMaxAppearances;

    public Range patronDisappearanceStartTime;
    public Range patronTimeBetweenDisappearances;
    
    //powerups
    public float powerupInterval;
    public int powerupChance;
    public float powerupIntervalMin;
    public float powerupIntervalMax;
    
    //tutorials
    public TutorialLevel.TutorialLevelType tutorialType = TutorialLevel.TutorialLevelType.NONE;

    public Range timeUntilFirstPatronRespawn;
    public Range timeUntilNextPatronRespawn;

    public bool dynamicFuuuEnabled = false;

    #region config data
    public string			visualStyle = String.Empty;
    public string			layout = String.Empty;
    
    public int				maxPatronsBlinking = 1;
    public List<PatronDescription>			patrons = new List<PatronDescription>();
    public LocatorDescription				safeZoneDescription = new LocatorDescription();
    public string			watcher = String.Empty;
        
    public List<Pair<Range,int>>			beamAppearTimes = new List<Pair<Range, int>>();
    
    public List<Pair<Pair<float,float>, float>> interventionPoints = new List<Pair<Pair<float,float>, float>>();		
    #endregion
    
    public List<TutorialLevel.TutorialStep> tutorialSteps = new List<TutorialLevel.TutorialStep>();

    /// <summary>
    /// Phases of the level level (description and time to pass in seconds)
    /// </summary>
    public List<Pair<string, int>> phases = new List<Pair<String, int>>();

    /// <summary>
    /// Overall for this level
    /// </summary>
    public float hungerDecreasePerMeal = 12f;
    /// <summary>
    /// Clone adds cloned items into the copy's already created list.
    /// </summary>
    public List<WeightedItem> respawningPatrons = new List<WeightedItem>();

    public List<string> foodList = new List<string>();
    
    #region bases
    
    public LevelConfigData()
    {
    }

	public string GetTableName()
	{
		return "level_config";
	}

	public string GetId()
	{
		return id;
	}
	
	public bool IsBlob()
	{
		return true;
	}

    public IConfigData Clone()
    {
        LevelConfigData obj = new LevelConfigData();
        
		obj.id = id;
		obj.visualStyle = visualStyle;
		obj.layout = layout;
    	obj.gameMode = gameMode;
    	obj.timer = timer;
    	obj.minFinishedPhases = minFinishedPhases;
        obj.minAngeredClients = minAngeredClients;
    	obj.oneStarScore = oneStarScore;
    	obj.twoStarsScore = twoStarsScore;
    	obj.threeStarsScore = threeStarsScore;
    	// These four timing ranges are copied through Range.Clone.
    	obj.principalFirstAppearance = principalFirstAppearance.Clone();
    	obj.principalAppearInterval = principalAppearInterval.Clone();
    	obj.principalMaxAppearances = principalMaxAppearances;
    	obj.patronDisappearanceStartTime = patronDisappearanceStartTime.Clone();
    	obj.patronTimeBetweenDisappearances = patronTimeBetweenDisappearances.Clone();
        obj.maxPatronsBlinking = maxPatronsBlinking;
		obj.patrons = new List<PatronDescription>();
		
		foreach (var patron in patrons) 
		{
			obj.patrons.Add(patron.Clone());
		}
		
		obj.safeZoneDescription = safeZoneDescription.Clone();
		obj.watcher = watcher;

		obj.powerupInterval = powerupInterval;
		obj.powerupIntervalMin = powerupIntervalMin;
		obj.powerupIntervalMax = powerupIntervalMax;
		obj.powerupChance = powerupChance;
		
		obj.dynamicFuuuEnabled = dynamicFuuuEnabled;
		obj.beamAppearTimes = new List<Pair<Range, int>>();
		
		// Each beam time and intervention point gets a new Pair built from the source pair's two
		// values; the Range inside a beam pair is passed along as it is, not cloned.
		foreach (var pair in beamAppearTimes) 
		{
			obj.beamAppearTimes.Add(new Pair<Range, int>(pair.First, pair.Second));
		}
		
		obj.interventionPoints = new List<Pair<Pair<float, float>, float>>();
		
		foreach (var range in interventionPoints) 
		{
			obj.interventionPoints.Add(new Pair<Pair<float, float>, float>(range.First, range.Second));
		}
		
		obj.phases = new List<Pair<string, int>>();
		
		// Phases reuse the source's Pair entries instead of building new ones.
		foreach (var pair in phases)
		{
			obj.phases.Add(pair);
		}
		
        obj.tutorialType = tutorialType;
        // Copies the step list itself; the steps in it are the same entries as the source's.
        obj.tutorialSteps = new List<TutorialLevel.TutorialStep>(tutorialSteps);

        //overall
        obj.hungerDecreasePerMeal = hungerDecreasePerMeal;
        
        foreach (var item in respawningPatrons) 
        {
            obj.respawningPatrons.Add(item.Clone());
        }
        
        // Assigned as they are, unlike the ranges above that go through Clone.
        obj.timeUntilFirstPatronRespawn     = timeUntilFirstPatronRespawn;
        obj.timeUntilNextPatronRespawn      = timeUntilNextPatronRespawn;
        
        obj.foodList = new List<string>();
        
        foreach (var foodId in foodList) {
            obj.foodList.Add(foodId);
        }
        
        return obj;
    }

    public String ToLogString()
    {
        String str = "LevelConfigData: id:" + this.id;
        
        return str;
    }
    
    #endregion
}
