// Stand-in for the coroutine Job helper: Job.Make wraps an enumerator and runs it as a coroutine on a hidden
// host behaviour kept across scene loads. The work starts on the frame after Start (or after Make with
// shouldStart); Start on a running job does nothing. Kill stops the work at its next step. OnJobComplete fires
// once per run, with true when the job was killed.
using System;
using System.Collections;
using UnityEngine;

public class Job
{
    public event Action<bool> OnJobComplete;

    static JobHost s_host;
    readonly IEnumerator _work;
    bool _running, _killed;
    int _run;

    Job(IEnumerator work, bool shouldStart)
    {
        _work = work;
        if (shouldStart) Start();
    }

    public static Job Make(IEnumerator work, bool shouldStart = true) => new Job(work, shouldStart);

    public void Start()
    {
        if (_running && s_host != null) return;
        if (s_host == null)
        {
            var go = new GameObject("Jobs") { hideFlags = HideFlags.HideAndDontSave };
            UnityEngine.Object.DontDestroyOnLoad(go);
            s_host = go.AddComponent<JobHost>();
        }
        _running = true;
        _killed = false;
        s_host.StartCoroutine(Run(++_run));
    }

    public void Kill()
    {
        if (!_running) return;
        _running = false;
        _killed = true;
    }

    IEnumerator Run(int run)
    {
        yield return null;
        while (run == _run && _running)
        {
            bool more;
            try { more = _work.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (more) yield return _work.Current;
            else if (run == _run) _running = false;
        }
        OnJobComplete?.Invoke(run != _run || _killed);
    }

    sealed class JobHost : MonoBehaviour { }
}
