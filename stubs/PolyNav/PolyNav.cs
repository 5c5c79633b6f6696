// Stand-in for the PolyNav 2D path-finding library: the map component and the agent. There is no obstacle
// map, so a path is the straight line to the goal: each frame a hidden driver (a coroutine on a host kept
// across scene loads) moves every enabled agent that has a goal toward it at maxSpeed, and calls its
// destination callback with true on arrival (within stoppingDistance). Stop clears the path without calling back.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PolyNav2D : MonoBehaviour
{
    /// <summary>Builds the navigation map; a straight-line stand-in has nothing to build.</summary>
    public void GenerateMap(bool generateMaster) { }
}

public class PolyNavAgent : MonoBehaviour
{
    public PolyNav2D map;
    public float maxSpeed = 3.5f;
    public float stoppingDistance = 0.1f;

    static readonly List<PolyNavAgent> s_moving = new List<PolyNavAgent>();
    static NavHost s_host;
    Vector2? _goal;
    Action<bool> _callback;
    Vector2 _direction;

    public Vector2 position => transform.position;
    public Vector2 movingDirection => _goal.HasValue ? _direction : Vector2.zero;

    /// <summary>Sets the goal; calls back at once (and returns true) when already within stoppingDistance.</summary>
    public bool SetDestination(Vector2 goal, Action<bool> callback)
    {
        Stop();
        if (Vector2.Distance(position, goal) <= stoppingDistance) { callback?.Invoke(true); return true; }
        _goal = goal;
        _callback = callback;
        _direction = (goal - position).normalized;
        s_moving.Add(this);
        if (s_host == null)
        {
            var go = new GameObject("PolyNav") { hideFlags = HideFlags.HideAndDontSave };
            DontDestroyOnLoad(go);
            s_host = go.AddComponent<NavHost>();
            s_host.StartCoroutine(Drive());
        }
        return true;
    }

    public void Stop()
    {
        _goal = null;
        _callback = null;
        s_moving.Remove(this);
    }

    static IEnumerator Drive()
    {
        while (true)
        {
            yield return null;
            foreach (var agent in s_moving.ToArray())
            {
                if (agent == null) s_moving.Remove(agent);
                else if (agent.isActiveAndEnabled) agent.Step();
            }
        }
    }

    void Step()
    {
        var goal = _goal.Value;
        var pos = position;
        _direction = (goal - pos).normalized;
        var next = Vector2.MoveTowards(pos, goal, maxSpeed * Time.deltaTime);
        transform.position = new Vector3(next.x, next.y, transform.position.z);
        if (Vector2.Distance(next, goal) > stoppingDistance) return;
        var callback = _callback;
        Stop();
        try { callback?.Invoke(true); } catch (Exception e) { Debug.LogException(e); }
    }

    sealed class NavHost : MonoBehaviour { }
}
