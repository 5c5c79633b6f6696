    /*
     * Spawns graffiti prefabs from a GraffitiStorage onto GraffityPosition slots and keeps the
     * instances in Graffities so they can be leveled or reset together. Initialize loads the
     * storage from Resources when none was injected and resolves once its name map is built.
     * SpawnGraffiti then either creates a new graffiti on a free slot or advances the one already
     * there. It reports reaching the last level or the difficulty threshold through a single
     * callback, at most once per call.
     */
    using System;
    using System.Collections.Generic;
    using RSG;
    using UnityEngine;

public class GraffitiManager : IGraffitiManager
{
    public List<GameObject> Graffities = new List<GameObject>();


    [Inject]
    public GraffitiStorage Storage { get; set; }

    /// <summary>
    /// An injected storage resolves at once without being initialized here. Otherwise the loaded
    /// asset's Initialize rejects this promise on error, and on success clears Graffities before
    /// resolving.
    /// </summary>
    public IPromise Initialize()
    {
        Debug.Log("Graffiti Manager [Initialize]");

        var promise = new Promise();

        if (Storage == null)
        {
            Storage = Resources.Load<GraffitiStorage>("GraffitiStorage");
            Storage.Initialize()
                .Catch(ex =>
                {
                    Debug.Log(ex.Message);
                    promise.Reject(ex);
                })
                .Done(() =>
                {
                    Graffities.Clear();
                    promise.Resolve();
                });
        }
        else
        {
            promise.Resolve();
        }


        return promise;
    }

    /// <summary>
    /// Resets each controller that is still alive, skipping destroyed entries, then empties the
    /// list; the GameObjects themselves are not destroyed here.
    /// </summary>
    public void Reset()
    {
        if (Graffities.Count > 0)
        {
            Graffities.ForEach(g =>
            {
                if (g != null)
                {
                    var controller = g.GetComponent<GraffitiController>();
                    controller.Reset();
                }
            });
            Graffities.Clear();
        }
    }

    /// <summary>
    /// This and the two methods below walk Graffities in order and apply one level choice to each
    /// tracked instance's controller.
    /// </summary>
    public void SetRandomGraffitiLevels()
    {
        for (int i = 0; i < Graffities.Count; i++)
        {
            GraffitiController controller = Graffities[i].GetComponent<GraffitiController>();
            controller.SetRandomLevel();
        }
    }

    public void SetFirstGraffitiLevel()
    {
        for (int i = 0; i < Graffities.Count; i++)
        {
            GraffitiController controller = Graffities[i].GetComponent<GraffitiController>();
            controller.SetFirstLevel();
        }
    }

    public void SetLastGraffitiLevel()
    {
        for (int i = 0; i < Graffities.Count; i++)
        {
            GraffitiController controller = Graffities[i].GetComponent<GraffitiController>();
            controller.SetLastLevel();
        }
    }


    /// <summary>
    /// An empty graffitiName picks a random prefab. The default difficulty of -1 is met by any
    /// level of zero or more, so the forced completion below runs unless a higher difficulty is
    /// given.
    /// </summary>
    public void SpawnGraffiti(GraffityPosition targetPosition, string graffitiName = "", Action onLastLevel = null, int difficulty = -1)
    {
        if (targetPosition != null)
        {
            // Both callbacks below share this local flag, so onLastLevel fires at most once for
            // this call even if the next-level path and the forced-completion path both report.
            var lastLevelNotified = false;
            if (targetPosition.Occupied == false)
            {

                GameObject go ;
                if (graffitiName != string.Empty)
                {
                    go = Storage.Get(graffitiName);
                }
                else
                {
                    go = Storage.GetRandom();
                }

                if (go != null)
                {
                    // Instantiated as a child of the slot's transform and added to Graffities
                    // before the null check.
                    var graffitiObject = UnityEngine.Object.Instantiate(go, targetPosition.transform) as GameObject;
                    Graffities.Add(graffitiObject);

                    if (graffitiObject != null)
                    {
                        var controller = graffitiObject.GetComponent<GraffitiController>();
                        // The slot becomes Occupied only when the controller's initialize callback
                        // runs; until then it still counts as free.
                        controller.Initialize(targetPosition, () => { targetPosition.Occupied = true; });
                        // Linking the controller to the slot lets later spawns on this slot
                        // advance it, and lets the difficulty check below read its level.
                        targetPosition.GraffitiController = controller;
                        targetPosition.UpdateMask();
                    }
                    else
                    {
                        Debug.Log("graffiti is null!");
                    }
                }
                else
                {
                    Debug.Log("prefab from storage is null!");
                }
            }
            else
            {
                Debug.Log("Target is occupied! level:" + targetPosition.GraffitiController.GetGraffitiLevel());
                targetPosition.GraffitiController.ShowNextLevel(() =>
                {
                    if (onLastLevel != null && !lastLevelNotified)
                    {
                        lastLevelNotified = true;
                        onLastLevel();
                    }
                });
            }

            // This check runs after either branch, so even a newly spawned graffiti whose level
            // already meets the difficulty is completed at once. For example, difficulty 2 with
            // level 2 forces completion.
            if (targetPosition.GraffitiController != null && targetPosition.GraffitiController.GetGraffitiLevel() >= difficulty)
            {
                targetPosition.GraffitiController.ForceCompleteGraffiti(() =>
                {
                    if (onLastLevel != null && !lastLevelNotified)
                    {
                        lastLevelNotified = true;
                        onLastLevel();
                    }
                });
                    
            }
        }
        else
        {
            Debug.Log("position is null!");
        }
    }
}
