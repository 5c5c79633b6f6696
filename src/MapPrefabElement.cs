using UnityEngine;
using System.Collections.Generic;

public class MapPrefabElement : MonoBehaviour {
    public List<LevelStation> levels;
    public float height;
    public float heightOffset;

    /// <summary>
    /// Numbers this section's stations after all previously added levels, then adds them to
    /// allLevels (its gate stations to allGates), so sections must be processed in path order.
    /// </summary>
    public void SetLevelNumbers(List<GameObject> allLevels, List<GameObject> allGates, int[] gateIndexes) {

        allLevels.ForEach(l => Debug.Log ("level: " + l)); 
        Debug.Log ("door config index: " + LevelLoader.doorConfigData.index);
        Debug.Log ("door config id: " + LevelLoader.doorConfigData.id);

        int doorIndex = LevelLoader.doorConfigData.index;
        int levelsPerMapInt = (int)LevelLoader.LevelsPerMap;


        // Door 1 starts at level 1 and door 2 at LevelsPerMap+1; doorIndex 0 would give a start
        // below 1.
        int currentPathLevel = (doorIndex - 1) * levelsPerMapInt +1; //This is the first level of path in current prefab : It starts with the value 1 --- D1 -> L1

        int lastLevel=0;
        int currentPrefabLevel = 0;
        for (int i = 0; i < levels.Count; i++) {//The number of levels in the current prefab

            if (levels[i].isGate) { allGates.Add(levels[i].gameObject); continue; }
            // Because allLevels grows by one each pass, lastLevel climbs by one per station;
            // levelindex stays zero-based and the label one-based.
            lastLevel = currentPathLevel + allLevels.Count;
            currentPrefabLevel = lastLevel - 1;

                levels[i].levelindex =currentPrefabLevel;

                levels[i].buttonText.text = "Level " + lastLevel.ToString();

                UnityEngine.UI.Text levelNum = levels[i].LockedLevelNumber;
                if (levelNum != null)
                    levelNum.text = lastLevel.ToString();

                Rect r = levels[i].gameObject.transform.FindChild("LevelButton").GetComponent<RectTransform>().rect;
                r.width = 145f;
                r.height = 145f;

            allLevels.Add(levels[i].gameObject);

        }
    }
}
