/*
 * Reads an admin policy JSON file, caches its per-key modes and values, and answers whether a
 * setting is managed and which value it is forced to. Each public query first calls EnsureLoaded,
 * so the file is read lazily on first use; Refresh reads it again on demand. Candidate paths are
 * tried in order and the first existing file alone decides the policy: an invalid or unreadable
 * file yields an empty policy rather than a fallback to the next path. Every query treats the
 * current user as unmanaged when IsCurrentUserAdministrator is true, and that check runs again on
 * each call.
 */
using System.Security.Principal;
using System.Text.Json;

namespace PridaRo.Utils;

/// <summary>
/// One policy entry; Value is set only for Enforced entries, and LoadPolicy drops any Enforced
/// entry that lacks a usable value.
/// </summary>
public sealed class AdminPolicySetting
{
    public AdminPolicyMode Mode { get; init; }
    public string? Value { get; init; }
}

public static class AdminPolicyService
{
    private const string PolicyFileName = "admin-policy.json";
    private static readonly object SyncRoot = new();
    /// <summary>
    /// Read by EnsureLoaded outside the lock; settings is swapped as a whole new dictionary rather
    /// than mutated, so a reader sees either the old map or the new one.
    /// </summary>
    private static bool isLoaded;
    /// <summary>
    /// Ordinal comparer: keys are case-sensitive, so "Theme" and "theme" are separate settings.
    /// </summary>
    private static IReadOnlyDictionary<string, AdminPolicySetting> settings = new Dictionary<string, AdminPolicySetting>(StringComparer.Ordinal);

    /// <summary>
    /// Stays null when no candidate file exists or the first existing one was rejected or
    /// unreadable.
    /// </summary>
    public static string? ActivePolicyPath { get; private set; }

    /// <summary>
    /// Reloads the cache under the lock from the first admin-policy.json found and marks it loaded.
    /// </summary>
    public static void Refresh()
    {
        lock (SyncRoot)
        {
            settings = LoadPolicy(out string? activePolicyPath);
            ActivePolicyPath = activePolicyPath;
            isLoaded = true;
        }
    }

    /// <summary>
    /// True for Locked and Enforced entries; false for administrators, for absent keys and for
    /// Unlocked entries.
    /// </summary>
    public static bool IsManaged(string key)
    {
        EnsureLoaded();

        return !IsCurrentUserAdministrator
            && settings.TryGetValue(key, out AdminPolicySetting? setting)
            && setting.Mode != AdminPolicyMode.Unlocked;
    }

    /// <summary>
    /// Checks role membership first, then scans the token's group SIDs for the well-known built-in
    /// Administrators SID as a second way to return true. Off Windows,
    /// PlatformNotSupportedException makes this false, so the policy applies.
    /// </summary>
    public static bool IsCurrentUserAdministrator
    {
        get
        {
            try
            {
                using WindowsIdentity identity = WindowsIdentity.GetCurrent();

                if (new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator))
                {
                    return true;
                }

                if (identity.Groups is not null)
                {
                    foreach (IdentityReference group in identity.Groups)
                    {
                        if (group is SecurityIdentifier sid
                            && sid.IsWellKnown(WellKnownSidType.BuiltinAdministratorsSid))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            catch (PlatformNotSupportedException)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// True when at least one cached entry is not Unlocked and the user is not an administrator; an
    /// empty policy gives false.
    /// </summary>
    public static bool HasManagedSettings
    {
        get
        {
            EnsureLoaded();

            if (IsCurrentUserAdministrator)
            {
                return false;
            }

            foreach (AdminPolicySetting setting in settings.Values)
            {
                if (setting.Mode != AdminPolicyMode.Unlocked)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Only Enforced entries give a value; Locked entries return false with null. Non-string JSON
    /// values arrive as raw text, so a value of 30 comes back as "30".
    /// </summary>
    public static bool TryGetEnforcedValue(string key, out string? value)
    {
        EnsureLoaded();

        if (!IsCurrentUserAdministrator
            && settings.TryGetValue(key, out AdminPolicySetting? setting)
            && setting.Mode == AdminPolicyMode.Enforced
            && setting.Value is not null)
        {
            value = setting.Value;
            return true;
        }

        value = null;
        return false;
    }

    private static void EnsureLoaded()
    {
        if (!isLoaded)
        {
            Refresh();
        }
    }

    /// <summary>
    /// Walks GetPolicyPaths in order and stops at the first file that exists. A bad schema, an
    /// IOException or a JsonException returns an empty map at once, without trying later paths, and
    /// leaves activePolicyPath null.
    /// </summary>
    private static IReadOnlyDictionary<string, AdminPolicySetting> LoadPolicy(out string? activePolicyPath)
    {
        activePolicyPath = null;

        foreach (string candidatePath in GetPolicyPaths())
        {
            if (!File.Exists(candidatePath))
            {
                continue;
            }

            try
            {
                using JsonDocument document = JsonDocument.Parse(File.ReadAllText(candidatePath));
                JsonElement root = document.RootElement;

                // The file needs schemaVersion 1 and a settings object; anything else disables the
                // whole policy.
                if (!root.TryGetProperty("schemaVersion", out JsonElement schemaVersion)
                    || schemaVersion.GetInt32() != 1
                    || !root.TryGetProperty("settings", out JsonElement settingsElement)
                    || settingsElement.ValueKind != JsonValueKind.Object)
                {
                    return new Dictionary<string, AdminPolicySetting>(StringComparer.Ordinal);
                }

                Dictionary<string, AdminPolicySetting> loadedSettings = new(StringComparer.Ordinal);

                foreach (JsonProperty property in settingsElement.EnumerateObject())
                {
                    // Entries that are not JSON objects are skipped individually; the rest of the
                    // file still loads.
                    if (property.Value.ValueKind != JsonValueKind.Object)
                    {
                        continue;
                    }

                    // A missing, non-string or unknown mode drops just this entry.
                    if (!property.Value.TryGetProperty("mode", out JsonElement modeElement)
                        || modeElement.ValueKind != JsonValueKind.String
                        || !TryParseMode(modeElement.GetString(), out AdminPolicyMode mode))
                    {
                        continue;
                    }

                    string? value = null;

                    if (mode == AdminPolicyMode.Enforced)
                    {
                        // Enforced entries need a scalar value; a missing, object, array or null
                        // value drops the entry.
                        if (!property.Value.TryGetProperty("value", out JsonElement valueElement)
                            || valueElement.ValueKind is JsonValueKind.Object or JsonValueKind.Array or JsonValueKind.Null)
                        {
                            continue;
                        }

                        // Strings lose their quotes ("dark" gives dark), while numbers and
                        // booleans keep their JSON text (true gives "true").
                        value = valueElement.ValueKind == JsonValueKind.String
                            ? valueElement.GetString()
                            : valueElement.GetRawText();
                    }

                    // The indexer means a repeated key in the file keeps the last occurrence
                    // instead of throwing.
                    loadedSettings[property.Name] = new AdminPolicySetting { Mode = mode, Value = value };
                }

                activePolicyPath = candidatePath;
                return loadedSettings;
            }
            catch (IOException)
            {
                return new Dictionary<string, AdminPolicySetting>(StringComparer.Ordinal);
            }
            catch (JsonException)
            {
                return new Dictionary<string, AdminPolicySetting>(StringComparer.Ordinal);
            }
        }

        return new Dictionary<string, AdminPolicySetting>(StringComparer.Ordinal);
    }

    /// <summary>
    /// Machine-wide location first (a product subfolder of the common application data folder),
    /// then the application's own directory.
    /// </summary>
    private static IEnumerable<string> GetPolicyPaths()
    {
        string commonApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        // Skipped when the OS reports no common application data folder.
        if (!string.IsNullOrWhiteSpace(commonApplicationData))
        {
            yield return Path.Combine(commonApplicationData, "ElmeNex X", PolicyFileName);
        }

        yield return Path.Combine(AppContext.BaseDirectory, PolicyFileName);
    }

    /// <summary>
    /// Trims and lowercases first, so " Locked " parses; unrecognised text returns false with
    /// Unlocked as the placeholder out value.
    /// </summary>
    private static bool TryParseMode(string? value, out AdminPolicyMode mode)
    {
        switch (value?.Trim().ToLowerInvariant())
        {
            case "unlocked":
                mode = AdminPolicyMode.Unlocked;
                return true;
            case "locked":
                mode = AdminPolicyMode.Locked;
                return true;
            case "enforced":
                mode = AdminPolicyMode.Enforced;
                return true;
            default:
                mode = AdminPolicyMode.Unlocked;
                return false;
        }
    }
}
