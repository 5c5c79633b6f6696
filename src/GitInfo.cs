using System.Linq;
using System.Reflection;

/// <summary>
/// The source control state the build was made from: the build writes the branch, the commit and
/// the date into the assembly's metadata.
/// </summary>
public static class GitInfo
{
    public static string GetBranch()
    {
        return Get("GitBranch");
    }

    public static string GetCommit()
    {
        return Get("GitCommit");
    }

    public static string GetDate()
    {
        return Get("GitDate");
    }

    private static string Get(string key)
    {
        var entry = typeof(GitInfo).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().FirstOrDefault(a => a.Key == key);
        return entry != null && !string.IsNullOrEmpty(entry.Value) ? entry.Value : "unknown";
    }
}
