using System;

/// <summary>
/// One beam a watcher can sweep with, and how likely it is to be picked among the others.
/// </summary>
[Serializable]
public class WatcherBeamDescription
{
    public float weight;
    public WatcherBeamConfigData config;
}
