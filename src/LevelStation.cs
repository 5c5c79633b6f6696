using TabTale;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Map pin for a level or gate. It opens the matching details view when tapped.
/// </summary>
public class LevelStation : GameView
{
    public int levelindex;
    public Button button;
    public Text buttonText;
    public GameObject stars;
    public Image star1;
    public Image star2;
    public Image star3;
    public GameObject unlockGiftBoxSpawnPoint;
    public GameObject threeStarLights;

    public bool isGate;
    public int gateStars; //number of stars earned from all levels in this gate
    public int gateRequirements; //max number of stars to earn in the gate levels

    public Image InnerImage;
    public Text LockedLevelNumber;

    [HideInInspector]
    public string unlockGiftGroupId;
    [HideInInspector]
    public GameObject unlockGiftBox;

    [HideInInspector]
    public bool unlockSeen;

    [HideInInspector]
    public MapUI mapUI;

    bool useNewUI;


    [Injection.Inject]
    public IGUIManager GuiManager { get; set; }

    public void SetMapUI(MapUI m)
    {
        mapUI = m;
    }

    public void OnClickHandlerShowPreLevelPopup()
    {
        // Taps are ignored while the map pin is animating.
        if (mapUI._isPinInAnimation) return;

        // Gates always open the gate popup. Levels open the old popup unless useNewUI is set, and
        // nothing here sets it, so it stays false.
        if (isGate)
            mapUI.ShowGatePopup(this);
        else
            if (!useNewUI)
            mapUI.ShowPreLevelPopup(this);
        else
            {
                // The cast fails if the window registered as "Level" is not a LevelWindow.
                LevelWindow w = (LevelWindow)GuiManager.GetWindowController("Level");
                w.FillContent(this);
                GuiManager.ShowWindow("Level");
            } 
            
    }

    public void DisplayGateNumbers()
    {
        stars.SetActive(false);
        buttonText.text = gateStars + "/" + gateRequirements;
        buttonText.resizeTextForBestFit = true;
        buttonText.resizeTextMaxSize = 65;
        buttonText.rectTransform.localPosition = new Vector3(0, 85, 0);
    }

    /// <summary>
    /// Both the star count and the progress must reach their limits. gateIndexes is indexed by
    /// levelindex, so it must hold that index.
    /// </summary>
    public bool IsGateUnlocked(int levelProgress, int[] gateIndexes)
    {
        if(gateStars >= gateRequirements && levelProgress >= gateIndexes[levelindex])
        {
            return true;
        }else
        {
            return false;
        }
    }

    public void LevelCompleted()
    {
        LockedLevelNumber.gameObject.SetActive(false);
    }

    public void LevelNotCompleted()
    {
        buttonText.gameObject.SetActive(false);
    }

    public void CurrentLevel()
    {
        buttonText.gameObject.SetActive(false);
    }
}
