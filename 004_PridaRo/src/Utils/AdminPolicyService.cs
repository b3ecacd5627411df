/*
 * Answers whether a setting key is centrally managed and, for enforced keys, which value it is
 * pinned to. It reads these answers from a static ordinal-keyed dictionary of AdminPolicySetting
 * entries. Every query first calls EnsureLoaded, which runs Refresh once. Refresh swaps in an
 * empty dictionary under SyncRoot and clears ActivePolicyPath. Members of the built-in
 * Administrators group bypass every query, which then reports nothing as managed. LoadPolicy holds
 * the file contract: JSON with schemaVersion 1 and a settings object keyed by preference name.
 */
using System.Linq;
using System.Security.Principal;
using System.Text.Json;

namespace PridaRo.Utils;

/// <summary>Administrative policy values supported by the current runtime version.</summary>
public enum AdminPolicyMode
{
    Unlocked,
    Locked,
    Enforced
}

/// <summary>A centrally managed ElmeNex X setting.</summary>
public sealed class AdminPolicySetting
{
    public AdminPolicyMode Mode { get; init; }
    public string Value { get; init; }
}

/// <summary>
/// Holds the versioned file-based administrative policy contract.
/// </summary>
public static class AdminPolicyService
{
    private const string PolicyFileName = "admin-policy.json";
    private static readonly object SyncRoot = new();
    /// <summary>
    /// Ordinal keys make lookups case-sensitive, so "Theme" and "theme" are separate settings.
    /// </summary>
    private static IReadOnlyDictionary<string, AdminPolicySetting> settings = new Dictionary<string, AdminPolicySetting>(StringComparer.Ordinal);
    private static bool isLoaded;

    public static string ActivePolicyPath { get; private set; }

    /// <summary>Resets managed settings to an empty policy.</summary>
    public static void Refresh()
    {
        lock (SyncRoot)
        {
            settings = new Dictionary<string, AdminPolicySetting>(StringComparer.Ordinal);
            string activePolicyPath = null;
            ActivePolicyPath = activePolicyPath;
            isLoaded = true;
        }
    }

    /// <summary>
    /// Returns true only for a non-administrator whose key has a Locked or Enforced entry; Unlocked
    /// entries and absent keys both count as unmanaged.
    /// </summary>
    public static bool IsManaged(string key)
    {
        EnsureLoaded();
        return !IsCurrentUserAdministrator &&
               settings.TryGetValue(key, out AdminPolicySetting setting) &&
               setting.Mode != AdminPolicyMode.Unlocked;
    }

    /// <summary>Elevated users can adjust settings and are never constrained by policy.</summary>
    public static bool IsCurrentUserAdministrator
    {
        get
        {
            // Membership is checked twice, first through the principal's role test and then by
            // scanning the token's group SIDs for the built-in Administrators SID, so either match
            // grants the bypass. A platform without Windows identities yields false.
            try
            {
                using WindowsIdentity identity = WindowsIdentity.GetCurrent();
                if (new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator))
                {
                    return true;
                }

                return identity.Groups?.OfType<SecurityIdentifier>().Any(group =>
                    group.IsWellKnown(WellKnownSidType.BuiltinAdministratorsSid)) == true;
            }
            catch (PlatformNotSupportedException)
            {
                return false;
            }
        }
    }

    public static bool HasManagedSettings
    {
        get
        {
            EnsureLoaded();
            return !IsCurrentUserAdministrator && settings.Values.Any(setting => setting.Mode != AdminPolicyMode.Unlocked);
        }
    }

    /// <summary>Returns the current value for an enforced setting.</summary>
    public static bool TryGetEnforcedValue(string key, out string value)
    {
        EnsureLoaded();
        // Requires Enforced mode and a non-null stored value. A Locked entry returns false with
        // value null, so callers still need IsManaged to decide whether to disable a control.
        if (!IsCurrentUserAdministrator &&
            settings.TryGetValue(key, out AdminPolicySetting setting) &&
            setting.Mode == AdminPolicyMode.Enforced &&
            setting.Value is not null)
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
    /// The machine-wide path is tried before the application directory, and the first file that
    /// exists decides the result. A wrong schema version, a missing settings object, or an I/O or
    /// JSON error returns an empty policy instead of trying the next path. activePolicyPath is set
    /// only when parsing succeeds.
    /// </summary>
    private static IReadOnlyDictionary<string, AdminPolicySetting> LoadPolicy(out string activePolicyPath)
    {
        activePolicyPath = null;
        foreach (string path in GetPolicyPaths())
        {
            if (!File.Exists(path))
            {
                continue;
            }

            try
            {
                using JsonDocument document = JsonDocument.Parse(File.ReadAllText(path));
                JsonElement root = document.RootElement;
                if (!root.TryGetProperty("schemaVersion", out JsonElement schemaVersion) || schemaVersion.GetInt32() != 1 ||
                    !root.TryGetProperty("settings", out JsonElement policySettings) ||
                    policySettings.ValueKind != JsonValueKind.Object)
                {
                    return new Dictionary<string, AdminPolicySetting>(StringComparer.Ordinal);
                }

                Dictionary<string, AdminPolicySetting> parsed = new(StringComparer.Ordinal);
                foreach (JsonProperty property in policySettings.EnumerateObject())
                {
                    // An entry that is not an object, or that lacks a recognizable string mode, is
                    // skipped on its own, so one malformed entry does not discard the rest.
                    if (property.Value.ValueKind != JsonValueKind.Object ||
                        !property.Value.TryGetProperty("mode", out JsonElement modeValue) ||
                        modeValue.ValueKind != JsonValueKind.String ||
                        !TryParseMode(modeValue.GetString(), out AdminPolicyMode mode))
                    {
                        continue;
                    }

                    string value = null;
                    if (mode == AdminPolicyMode.Enforced)
                    {
                        // An Enforced entry without a scalar value is dropped entirely rather than
                        // kept as Locked.
                        if (!property.Value.TryGetProperty("value", out JsonElement enforcedValue) ||
                            enforcedValue.ValueKind is JsonValueKind.Object or JsonValueKind.Array or JsonValueKind.Null)
                        {
                            continue;
                        }

                        // Strings are stored unquoted, while other scalars keep their JSON text:
                        // true becomes "true" and 5 becomes "5".
                        value = enforcedValue.ValueKind == JsonValueKind.String
                            ? enforcedValue.GetString()
                            : enforcedValue.GetRawText();
                    }

                    // A repeated property name overwrites the earlier entry, so the last one wins.
                    parsed[property.Name] = new AdminPolicySetting { Mode = mode, Value = value };
                }

                activePolicyPath = path;
                return parsed;
            }
            catch (Exception exception) when (exception is IOException or JsonException)
            {
                // Unreadable or invalid managed configuration falls back to local preferences.
                return new Dictionary<string, AdminPolicySetting>(StringComparer.Ordinal);
            }
        }

        return new Dictionary<string, AdminPolicySetting>(StringComparer.Ordinal);
    }

    private static IEnumerable<string> GetPolicyPaths()
    {
        string machinePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        if (!string.IsNullOrWhiteSpace(machinePath))
        {
            yield return Path.Combine(machinePath, "ElmeNex X", PolicyFileName);
        }

        yield return Path.Combine(AppContext.BaseDirectory, PolicyFileName);
    }

    /// <summary>
    /// The input is trimmed and lower-cased, so " Locked " maps to Locked; null or unknown text
    /// returns false.
    /// </summary>
    private static bool TryParseMode(string value, out AdminPolicyMode mode)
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
