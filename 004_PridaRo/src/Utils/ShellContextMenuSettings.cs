/*
 * Builds the list of context-menu commands for the settings UI from the same embedded catalog and
 * stores a per-command on/off flag under the current user's registry key. Titles are in Italian or
 * English, chosen from the UI culture unless the registry overrides it. SetEnabled accepts only
 * ids that GetCommands returns.
 */
using System.Globalization;
using Microsoft.Win32;

namespace PridaRo.Utils;

internal static class ShellContextMenuSettings
{
    internal const string RegistryPath = @"Software\ElmeNex X Alpha\ContextMenu";

    internal static IReadOnlyList<Command> GetCommands()
    {
        bool italian = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "it";
        using RegistryKey? root = Registry.CurrentUser.OpenSubKey(RegistryPath);
        // Only a stored value of exactly "it" or "en" overrides the culture; any other value keeps
        // the culture-based choice.
        if (root?.GetValue("Language") is string language && language is "it" or "en")
            italian = language == "it";

        using Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(
            "PridaRo.ShellContextMenu.Commands.tsv") ?? throw new InvalidOperationException(
                StringUtils.GetResString("dlgOptContextMenuCatalogMissing"));
        using var reader = new StreamReader(stream);
        var commands = new List<Command>();
        string? line;
        while ((line = reader.ReadLine()) != null)
        {
            if (string.IsNullOrWhiteSpace(line)) continue;
            string[] fields = line.Split('\t');
            if (fields.Length != 4)
                throw new InvalidDataException(StringUtils.GetResString("dlgOptContextMenuCatalogInvalid"));
            if (fields[0] == "convert-czip" || fields[3] == "obfuscate" || fields[3] == "deobfuscate")
                continue;
            // Field 1 holds the Italian title and field 2 the English one. The placeholders are
            // replaced with readable labels.
            string title = fields[italian ? 1 : 2]
                .Replace("{folder}", italian ? "[cartella archivio]" : "[archive folder]")
                .Replace("{zip}", italian ? "[nome].zip" : "[name].zip");
            commands.Add(new Command(fields[0], title));
        }
        return commands;
    }

    internal static bool IsEnabled(string id)
    {
        using RegistryKey? commands = Registry.CurrentUser.OpenSubKey(
            RegistryPath + "\\Commands");
        // A missing key, a missing value or a non-integer value all count as enabled; only a
        // stored integer 0 disables the command.
        return commands?.GetValue(id) is not int value || value != 0;
    }

    internal static void SetEnabled(string id, bool enabled)
    {
        bool known = false;
        // GetCommands rereads the catalog and the registry on every call.
        foreach (Command command in GetCommands())
        {
            if (command.Id == id) { known = true; break; }
        }
        if (!known) throw new ArgumentOutOfRangeException(nameof(id));
        using RegistryKey commands = Registry.CurrentUser.CreateSubKey(RegistryPath + "\\Commands");
        commands.SetValue(id, enabled ? 1 : 0, RegistryValueKind.DWord);
    }

    internal sealed record Command(string Id, string Title);
}
