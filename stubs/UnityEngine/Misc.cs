// Stand-in for the engine API (UnityEngine.Assertions, UnityEngine.Profiling, UnityEngine.Analytics, UnityEngine.Purchasing, UnityEditor): the namespaces that scripts import, each held by one type with no used members.

namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
}

namespace UnityEditor
{
    public static class EditorApplication
    {
    }
}
