using System.Reflection;

namespace PridaRo.Utils;

/// <summary>
/// The product's name and version, as written into exported reports.
/// </summary>
internal static class ApplicationInfo
{
    public static string ProductName => ReleaseChannel.ProductName;

    public static string VersionString =>
        typeof(ApplicationInfo).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
        ?? typeof(ApplicationInfo).Assembly.GetName().Version?.ToString()
        ?? string.Empty;
}
