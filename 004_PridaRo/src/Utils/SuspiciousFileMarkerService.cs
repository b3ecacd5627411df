/*
 * Flags archive entries whose file names look suspicious by giving them marker colors. Markers
 * come from a JSON preference string and are merged with a fixed set of built-in markers. The
 * merged list is written straight back, so after loading the stored JSON holds it. Match walks the
 * enabled markers in list order and returns the first hit; Apply copies that marker's brushes onto
 * an entry or clears them. Reload replaces the list as a whole, so changes to the stored JSON take
 * effect only after Reload or a new instance.
 */
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using PridaRo.Models;

namespace PridaRo.Utils;

public sealed class SuspiciousFileMarkerService
{
    /// <summary>
    /// Final extensions treated as runnable; the ExecutableScript and DisguisedExecutableScript
    /// rules check the name's last extension against these.
    /// </summary>
    private static readonly string[] ExecutableExtensions =
    {
        ".exe", ".pif", ".bat", ".cmd", ".com", ".scr", ".vbs", ".js"
    };

    /// <summary>
    /// Extensions that mark a name as disguised when they appear anywhere in a name ending in an
    /// executable extension, as in "photo.jpg.exe".
    /// </summary>
    private static readonly string[] DisguiseExtensions =
    {
        ".txt", ".doc", ".jpg", ".gif", ".zip", ".rar", ".ace", ".rtf", ".wri"
    };

    private readonly PrefUtilsIni prefs;
    /// <summary>
    /// Reassigned by Reload rather than edited in place; Markers hands out the current list as a
    /// read-only view.
    /// </summary>
    private List<SuspiciousFileMarker> markers;

    public SuspiciousFileMarkerService(PrefUtilsIni prefs)
    {
        this.prefs = prefs;
        // Loading also rewrites the stored preference with the merged list.
        this.markers = LoadMarkers(prefs);
    }

    public IReadOnlyList<SuspiciousFileMarker> Markers => markers;

    public static List<SuspiciousFileMarker> LoadMarkers(PrefUtilsIni prefs)
    {
        List<SuspiciousFileMarker>? loaded = null;
        // JSON that fails to parse is treated as an empty list, so the save below replaces the
        // stored text with the built-in markers alone.
        try
        {
            if (!string.IsNullOrWhiteSpace(prefs.SecuritySuspiciousFileMarkersJson))
            {
                loaded = JsonConvert.DeserializeObject<List<SuspiciousFileMarker>>(prefs.SecuritySuspiciousFileMarkersJson);
            }
        }
        catch
        {
            loaded = null;
        }

        // Covers JSON such as "null", which deserializes to a null list without throwing.
        List<SuspiciousFileMarker> merged = MergeBuiltInMarkers(loaded ?? new List<SuspiciousFileMarker>());
        SaveMarkers(prefs, merged);
        return merged;
    }

    public static void SaveMarkers(PrefUtilsIni prefs, IEnumerable<SuspiciousFileMarker> markers)
    {
        // Compact single-line JSON, so the whole list fits in one preference value.
        prefs.SecuritySuspiciousFileMarkersJson = JsonConvert.SerializeObject(markers, Formatting.None);
    }

    public void Reload()
    {
        markers = LoadMarkers(prefs);
    }

    public SuspiciousFileMarker? Match(string? fileName)
    {
        // The feature switch is read on every call, so turning it off stops matching without a
        // reload.
        if (!prefs.SecurityEnableSuspiciousFileMarker || string.IsNullOrWhiteSpace(fileName))
        {
            return null;
        }

        // Only the last path segment is compared: "dir/sub/readme.txt" becomes "readme.txt", so
        // patterns never need a path.
        string name = Path.GetFileName(fileName);
        // The first enabled marker wins. Built-ins sit first after merging, so they take
        // precedence over user markers that match the same name. Null entries are skipped.
        foreach (SuspiciousFileMarker marker in markers.Where(m => m?.IsEnabled == true))
        {
            if (Matches(marker, name))
            {
                return marker;
            }
        }

        return null;
    }

    public void Apply(ArcEntry entry)
    {
        // Directories are never marked, and old marker state is cleared so the entry keeps no
        // stale colors.
        if (entry == null || entry.IsDirectory)
        {
            Clear(entry);
            return;
        }

        SuspiciousFileMarker? marker = Match(entry.Filename);
        if (marker == null)
        {
            Clear(entry);
            return;
        }

        entry.HasMarker = true;
        entry.MarkerBackground = marker.BackgroundBrush;
        entry.MarkerForeground = marker.ForegroundBrush;
    }

    public void Apply(IEnumerable<ArcEntry>? entries)
    {
        // A null sequence is a no-op.
        if (entries == null)
        {
            return;
        }

        foreach (ArcEntry entry in entries)
        {
            Apply(entry);
        }
    }

    private static void Clear(ArcEntry? entry)
    {
        if (entry == null)
        {
            return;
        }

        entry.HasMarker = false;
        entry.MarkerBackground = null;
        entry.MarkerForeground = null;
    }

    /// <summary>
    /// Yields one entry per default marker, in default order. The stored copy is used when it is
    /// built-in with the same pattern (case-insensitive) and match type, so stored settings such as
    /// colors or the enabled flag persist. User markers follow in stored order. Stored built-ins
    /// matching no default are dropped.
    /// </summary>
    private static List<SuspiciousFileMarker> MergeBuiltInMarkers(List<SuspiciousFileMarker> loaded)
    {
        List<SuspiciousFileMarker> merged = new();
        foreach (SuspiciousFileMarker builtIn in CreateDefaultMarkers())
        {
            SuspiciousFileMarker? stored = loaded.FirstOrDefault(m =>
                m.IsBuiltIn
                && string.Equals(m.Pattern, builtIn.Pattern, StringComparison.OrdinalIgnoreCase)
                && m.MatchType == builtIn.MatchType);
            merged.Add(stored ?? builtIn);
        }

        merged.AddRange(loaded.Where(m => !m.IsBuiltIn));
        return merged;
    }

    /// <summary>
    /// Builds new instances on each call. Colors are "#AARRGGBB" strings. BuiltInRule patterns are
    /// rule keys read by MatchesBuiltInRule, not file patterns.
    /// </summary>
    public static List<SuspiciousFileMarker> CreateDefaultMarkers()
    {
        return new List<SuspiciousFileMarker>
        {
            new()
            {
                Name = "Disguised executable or script",
                Pattern = "DisguisedExecutableScript",
                MatchType = SuspiciousFileMarkerMatchType.BuiltInRule,
                BackgroundColor = "#FFFFFF00",
                ForegroundColor = "#FFFF0000",
                IsEnabled = true,
                IsBuiltIn = true
            },
            new()
            {
                Name = "Embedded VBS or JS extension",
                Pattern = "EmbeddedScriptExtension",
                MatchType = SuspiciousFileMarkerMatchType.BuiltInRule,
                BackgroundColor = "#FFFFFF00",
                ForegroundColor = "#FFFF0000",
                IsEnabled = true,
                IsBuiltIn = true
            },
            new()
            {
                Name = "CLSID or folder spoofing",
                Pattern = "ClsidFolderSpoofing",
                MatchType = SuspiciousFileMarkerMatchType.BuiltInRule,
                BackgroundColor = "#FF000000",
                ForegroundColor = "#FF00FF00",
                IsEnabled = true,
                IsBuiltIn = true
            },
            new()
            {
                Name = "Setup executable",
                Pattern = "setup.exe",
                MatchType = SuspiciousFileMarkerMatchType.ExactName,
                BackgroundColor = "#FF0000FF",
                ForegroundColor = "#FFFFFF00",
                IsEnabled = true,
                IsBuiltIn = true
            },
            new()
            {
                Name = "ReadMe text file",
                Pattern = "readme.txt",
                MatchType = SuspiciousFileMarkerMatchType.ExactName,
                BackgroundColor = "#FFFF0000",
                ForegroundColor = "#FFFFFF00",
                IsEnabled = true,
                IsBuiltIn = true
            },
            new()
            {
                Name = "Windows executable or script",
                Pattern = "ExecutableScript",
                MatchType = SuspiciousFileMarkerMatchType.BuiltInRule,
                BackgroundColor = "#FFFFFF00",
                ForegroundColor = "#FFFF0000",
                IsEnabled = true,
                IsBuiltIn = true
            }
        };
    }

    private static bool Matches(SuspiciousFileMarker marker, string fileName)
    {
        string name = fileName ?? string.Empty;
        // Path.GetExtension keeps the dot and only the last extension: "x.tar.gz" gives ".gz", so
        // an Extension marker for "tar.gz" never matches.
        string extension = Path.GetExtension(name);
        switch (marker.MatchType)
        {
            case SuspiciousFileMarkerMatchType.ExactName:
                return string.Equals(name, marker.Pattern, StringComparison.OrdinalIgnoreCase);
            case SuspiciousFileMarkerMatchType.Extension:
                return string.Equals(extension, NormalizeExtension(marker.Pattern), StringComparison.OrdinalIgnoreCase);
            case SuspiciousFileMarkerMatchType.Wildcard:
                return WildcardMatches(name, marker.Pattern);
            case SuspiciousFileMarkerMatchType.BuiltInRule:
                return MatchesBuiltInRule(marker.Pattern, name);
            // Unrecognised match types match nothing.
            default:
                return false;
        }
    }

    /// <summary>
    /// Rule keys are compared case-insensitively; an unknown key returns false.
    /// </summary>
    private static bool MatchesBuiltInRule(string rule, string fileName)
    {
        string name = fileName ?? string.Empty;
        string lowerName = name.ToLowerInvariant();
        string extension = Path.GetExtension(lowerName);

        if (string.Equals(rule, "ExecutableScript", StringComparison.OrdinalIgnoreCase))
        {
            return ExecutableExtensions.Contains(extension, StringComparer.OrdinalIgnoreCase);
        }

        if (string.Equals(rule, "DisguisedExecutableScript", StringComparison.OrdinalIgnoreCase))
        {
            // The disguise check is a plain substring test anywhere in the name, so
            // "my.txtfile.exe" matches as well as "photo.jpg.exe".
            return ExecutableExtensions.Contains(extension, StringComparer.OrdinalIgnoreCase)
                && DisguiseExtensions.Any(disguise => lowerName.Contains(disguise, StringComparison.OrdinalIgnoreCase));
        }

        if (string.Equals(rule, "EmbeddedScriptExtension", StringComparison.OrdinalIgnoreCase))
        {
            // A dot must follow the script extension: "run.vbs" alone misses this rule, while
            // "run.vbs.txt" or "a.js.exe" hit it.
            return lowerName.Contains(".vbs.", StringComparison.OrdinalIgnoreCase)
                || lowerName.Contains(".js.", StringComparison.OrdinalIgnoreCase);
        }

        if (string.Equals(rule, "ClsidFolderSpoofing", StringComparison.OrdinalIgnoreCase))
        {
            // A braced extension such as ".{abc}" counts as spoofing; the length test makes the
            // extension hold at least a dot, a brace and one more character before indexing.
            return string.Equals(extension, ".folder", StringComparison.OrdinalIgnoreCase)
                || (extension.Length > 2 && extension[1] == '{' && extension.EndsWith("}", StringComparison.Ordinal));
        }

        return false;
    }

    /// <summary>
    /// "exe" and " .exe " both become ".exe". A blank value gives "", which equals the extension of
    /// names that have none.
    /// </summary>
    private static string NormalizeExtension(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return string.Empty;
        }

        var trimmed = value.Trim();
        return trimmed.StartsWith(".", StringComparison.Ordinal) ? trimmed : "." + trimmed;
    }

    private static bool WildcardMatches(string value, string wildcard)
    {
        if (string.IsNullOrWhiteSpace(wildcard))
        {
            return false;
        }

        // Escaping first makes every other regex character literal; then the escaped * and ?
        // become .* and ., and the anchors force a whole-name match: "*.tmp" turns into
        // "^.*\.tmp$", matching "A.TMP" but not "a.tmp.bak".
        var pattern = "^" + Regex.Escape(wildcard.Trim())
            .Replace("\\*", ".*")
            .Replace("\\?", ".") + "$";
        return Regex.IsMatch(value ?? string.Empty, pattern, RegexOptions.IgnoreCase);
    }
}
