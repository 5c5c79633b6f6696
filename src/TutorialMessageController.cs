/*
 * Keeps at most one arrow visible: EnableArrow hides every arrow, then shows the one whose
 * GameObject name matches, if any.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialMessageController : MonoBehaviour
{
    public List<Transform> Arrows = new List<Transform>();
    private Dictionary<string, Transform> _arrows = new Dictionary<string, Transform>();

    private void Awake()
    {
        // Two arrows sharing a name make Dictionary.Add throw here.
        Arrows.ForEach(a => _arrows.Add(a.name, a));
        Arrows.ForEach(a => a.gameObject.SetActive(false));
    }

    public void EnableArrow(string arrowName)
    {
        Arrows.ForEach(a => a.gameObject.SetActive(false));

        if (_arrows.ContainsKey(arrowName))
            _arrows[arrowName].gameObject.SetActive(true);
    }
}
