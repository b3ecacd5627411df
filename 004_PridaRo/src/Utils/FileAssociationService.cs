/*
 * Manages per-user registry associations between supported archive extensions and the running
 * executable under HKCU Software\Classes. Before it changes an extension, Register saves the
 * earlier state into a backup subkey under SettingsPath: the per-user default value and its kind,
 * whether keys existed, the machine-wide value, any UserChoice ProgId and the icon. Unregister
 * reads that backup to put values back and to delete only keys that were absent before.
 * ApplySelection is the batch entry point that registers, unregisters, records the
 * SelectionConfigured flag and notifies the shell once, while IsAssociated, HasManagedAssociation
 * and GetInitialSelection only read the registry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace PridaRo.Utils;

/// <summary>Explicit, backup-first registration of supported archive formats under the current user.</summary>
internal static class FileAssociationService
{
    /// <summary>
    /// Prefix for class keys, used under both CurrentUser and LocalMachine; extension and ProgId
    /// names are appended directly.
    /// </summary>
    private const string Classes = @"Software\Classes\";
    /// <summary>
    /// Holds the SelectionConfigured flag and one backup subkey per extension.
    /// </summary>
    private const string SettingsPath = @"Software\ElmeNex X Alpha\FileAssociations";
    private static readonly string[] suggestedExtensions = {".zip", ".tz", ".rar", ".tar", ".gz", ".cab", ".bz2", ".z", ".taz", ".tgz", ".7z", ".rpm", ".deb"};
    /// <summary>
    /// These are kept out of SupportedExtensions even when FileUtils.OpenFileFilters lists them,
    /// compared case-insensitively.
    /// </summary>
    private static readonly HashSet<string> excludedExtensions = new(StringComparer.OrdinalIgnoreCase) { ".odt", ".ods", ".odp", ".odg", ".otg", ".otp", ".odm", ".odf", ".odb", ".ots", ".ott", ".oxt", ".docx", ".xlsx", ".pptx", ".exe" };
    internal static IReadOnlyList<string> SuggestedExtensions { get; } = Array.AsReadOnly(suggestedExtensions);
    /// <summary>
    /// Suggested extensions come first in their given order, then open-filter extensions that are
    /// neither suggested nor excluded, sorted case-insensitively; Distinct drops repeats from the
    /// filter list. Example: filters ".ZIP" and ".iso" give ".ZIP" removed by Except and ".iso"
    /// placed after ".deb".
    /// </summary>
    internal static IReadOnlyList<string> SupportedExtensions { get; } = Array.AsReadOnly(suggestedExtensions.Concat(FileUtils.OpenFileFilters.Except(suggestedExtensions, StringComparer.OrdinalIgnoreCase).Where(extension => !excludedExtensions.Contains(extension)).OrderBy(extension => extension, StringComparer.OrdinalIgnoreCase)).Distinct(StringComparer.OrdinalIgnoreCase).ToArray());
    /// <summary>
    /// Both paths are quoted so spaces survive. IsAssociated compares against this exact string, so
    /// if the executable moves, existing registrations read as not associated.
    /// </summary>
    internal static string OpenCommand => $"\"{Environment.ProcessPath}\" \"%1\"";
    /// <summary>
    /// Re-evaluated on each read: the packaged icon file if it exists, otherwise icon index 0 of
    /// the executable.
    /// </summary>
    private static string IconLocation
    {
        get
        {
            string packageIcon = Path.Combine(AppContext.BaseDirectory, "Assets", "fileicon.ico");
            return File.Exists(packageIcon) ? $"\"{packageIcon}\",0" : $"\"{Environment.ProcessPath}\",0";
        }
    }

    /// <summary>
    /// Called only through NotifyShell.
    /// </summary>
    [DllImport("shell32.dll")] private static extern void SHChangeNotify(uint eventId, uint flags, nint item1, nint item2);
    /// <summary>
    /// The leading dot is dropped, so ".tar" maps to "PridaRo.Alpha.Archive.tar".
    /// </summary>
    private static string ProgId(string extension) => $"PridaRo.Alpha.Archive.{extension[1..]}";
    /// <summary>
    /// Per-extension backup key, e.g. ".tar" gives SettingsPath followed by "\tar".
    /// </summary>
    private static string BackupPath(string extension) => $@"{SettingsPath}\{extension[1..]}";
    /// <summary>
    /// When this key holds a ProgId it takes precedence over the Classes default, which is why
    /// IsAssociated checks it first and Register deletes it.
    /// </summary>
    private static string UserChoicePath(string extension) => $@"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\{extension}\UserChoice";

    /// <summary>
    /// Lowercases and rejects anything outside SupportedExtensions, null included, with
    /// ArgumentException, so registry paths are only built from known extensions.
    /// </summary>
    private static string ValidateExtension(string extension)
    {
        extension = extension?.ToLowerInvariant();
        if (!SupportedExtensions.Contains(extension, StringComparer.OrdinalIgnoreCase)) throw new ArgumentException(StringUtils.GetResString("dlgOptFileAssociationUnsupported"), nameof(extension));
        return extension;
    }

    /// <summary>
    /// True only if all three agree: the open command equals OpenCommand, the UserChoice ProgId (or
    /// the Classes default when UserChoice is missing or empty) is this ProgId, and
    /// WindowsFileAssociation.EffectiveProgId reports the same ProgId.
    /// </summary>
    internal static bool IsAssociated(string extension)
    {
        extension = ValidateExtension(extension);
        using var command = Registry.CurrentUser.OpenSubKey(Classes + ProgId(extension) + @"\shell\open\command");
        using var extensionKey = Registry.CurrentUser.OpenSubKey(Classes + extension);
        using var userChoice = Registry.CurrentUser.OpenSubKey(UserChoicePath(extension));
        var effectiveProgId = userChoice?.GetValue("ProgId") as string;
        return string.Equals(command?.GetValue(null) as string, OpenCommand, StringComparison.OrdinalIgnoreCase)
            && string.Equals(string.IsNullOrEmpty(effectiveProgId) ? extensionKey?.GetValue(null) as string : effectiveProgId, ProgId(extension), StringComparison.OrdinalIgnoreCase)
            && string.Equals(WindowsFileAssociation.EffectiveProgId(extension), ProgId(extension), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Once a selection has been saved (flag 1), only currently managed extensions are preselected;
    /// before that, suggested extensions come first, followed by managed ones, without duplicates.
    /// </summary>
    internal static IReadOnlyList<string> GetInitialSelection()
    {
        using var settings = Registry.CurrentUser.OpenSubKey(SettingsPath);
        return settings?.GetValue("SelectionConfigured") is int configured && configured == 1
            ? SupportedExtensions.Where(HasManagedAssociation).ToArray()
            : suggestedExtensions.Concat(SupportedExtensions.Where(HasManagedAssociation)).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
    }

    /// <summary>
    /// Managed means a backup exists. AssociationApplied 1 answers directly; otherwise, for example
    /// after Unregister set it to 0, the registry is checked for either the Classes default or
    /// UserChoice still naming this ProgId.
    /// </summary>
    internal static bool HasManagedAssociation(string extension)
    {
        extension = ValidateExtension(extension);
        using var backup = Registry.CurrentUser.OpenSubKey(BackupPath(extension));
        if (backup?.GetValue("BackupSaved") is null) return false;
        if (backup.GetValue("AssociationApplied") is int applied && applied == 1) return true;
        using var extensionKey = Registry.CurrentUser.OpenSubKey(Classes + extension);
        using var userChoice = Registry.CurrentUser.OpenSubKey(UserChoicePath(extension));
        return string.Equals(extensionKey?.GetValue(null) as string, ProgId(extension), StringComparison.OrdinalIgnoreCase)
            || string.Equals(userChoice?.GetValue("ProgId") as string, ProgId(extension), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Every input is validated when the set is built, so one unsupported extension throws before
    /// any change. The loop runs over SupportedExtensions, so a managed extension missing from the
    /// input gets unregistered. Failures are collected as "ext: message" without stopping the loop,
    /// and an empty list means success.
    /// </summary>
    internal static IReadOnlyList<string> ApplySelection(IEnumerable<string> extensions)
    {
        var selected = new HashSet<string>(extensions.Select(ValidateExtension), StringComparer.OrdinalIgnoreCase);
        var errors = new List<string>();
        foreach (var extension in SupportedExtensions)
        {
            try
            {
                if (selected.Contains(extension)) Register(extension);
                else if (HasManagedAssociation(extension)) Unregister(extension);
            }
            catch (Exception ex) { errors.Add($"{extension}: {ex.Message}"); }
        }
        // The flag is written even when some extensions failed, so GetInitialSelection stops
        // adding suggestions.
        try
        {
            using var settings = Registry.CurrentUser.CreateSubKey(SettingsPath);
            settings.SetValue("SelectionConfigured", 1);
        }
        catch (Exception ex) { errors.Add(ex.Message); }
        // Register and Unregister never notify the shell themselves; only this batch path does.
        NotifyShell();
        return errors;
    }

    /// <summary>
    /// The IconBackupSaved guard makes this run once, so it records the icon from before the first
    /// registration, not this app's. Key presence and value presence are stored separately so
    /// Unregister can tell an empty key from a missing one.
    /// </summary>
    private static void SaveOriginalIcon(RegistryKey backup, RegistryKey fileType)
    {
        if (backup.GetValue("IconBackupSaved") != null) return;
        using var iconKey = fileType?.OpenSubKey("DefaultIcon");
        // Reading without expansion keeps expandable text intact so it can be written back with
        // its original kind.
        var iconValue = iconKey?.GetValue(null, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
        backup.SetValue("PreviousIconKeyPresent", iconKey != null ? 1 : 0);
        backup.SetValue("PreviousIconPresent", iconValue != null ? 1 : 0);
        if (iconValue != null)
        {
            backup.SetValue("PreviousIcon", iconValue);
            backup.SetValue("PreviousIconKind", (int)iconKey!.GetValueKind(""));
        }
        backup.SetValue("IconBackupSaved", 1);
    }

    /// <summary>
    /// The order matters: UserChoice is read before DeleteUserChoice removes it, the backup is
    /// taken once, the applied flag is set, the ProgId keys are written, and only then is the
    /// extension redirected.
    /// </summary>
    internal static void Register(string extension)
    {
        extension = ValidateExtension(extension);
        var progId = ProgId(extension);
        string previousUserChoiceProgId;
        using (var userChoice = Registry.CurrentUser.OpenSubKey(UserChoicePath(extension)))
            previousUserChoiceProgId = userChoice?.GetValue("ProgId") as string;

        using var backup = Registry.CurrentUser.CreateSubKey(BackupPath(extension));
        using (var fileType = Registry.CurrentUser.OpenSubKey(Classes + extension))
        {
            // Only the first registration records prior state; re-registering keeps that first
            // snapshot and only fills in an icon backup if one is missing.
            if (backup.GetValue("BackupSaved") is null)
            {
                var previous = fileType?.GetValue(null, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                backup.SetValue("PreviousExtensionKeyPresent", fileType != null ? 1 : 0);
                // An absent value is stored as "", and its kind is saved only when present, so
                // Unregister can tell an empty default from no default.
                backup.SetValue("PreviousProgId", previous as string ?? "");
                if (previous != null) backup.SetValue("PreviousProgIdKind", (int)fileType!.GetValueKind(""));
                using var machineType = Registry.LocalMachine.OpenSubKey(Classes + extension);
                // The per-user value wins over the machine-wide one; "" when neither exists.
                backup.SetValue("PreviousEffectiveProgId", fileType?.GetValue(null) as string ?? machineType?.GetValue(null) as string ?? "");
                // This ProgId itself is never saved, so restoring cannot point back to this app.
                if (!string.IsNullOrEmpty(previousUserChoiceProgId) && !string.Equals(previousUserChoiceProgId, progId, StringComparison.OrdinalIgnoreCase))
                    backup.SetValue("PreviousUserChoiceProgId", previousUserChoiceProgId);
                SaveOriginalIcon(backup, fileType);
                backup.SetValue("BackupSaved", 1);
            }
            else SaveOriginalIcon(backup, fileType);
        }
        // Set before the writes, so if a later step throws, HasManagedAssociation still reports
        // managed and a later Unregister can clean up.
        backup.SetValue("AssociationApplied", 1);

        using var extensionKey = Registry.CurrentUser.CreateSubKey(Classes + extension);
        using (var progIdKey = Registry.CurrentUser.CreateSubKey(Classes + progId)) progIdKey.SetValue(null, "ElmeNex X " + extension.ToUpperInvariant() + " archive");
        using (var icon = Registry.CurrentUser.CreateSubKey(Classes + progId + @"\DefaultIcon")) icon.SetValue(null, IconLocation);
        using (var command = Registry.CurrentUser.CreateSubKey(Classes + progId + @"\shell\open\command")) command.SetValue(null, OpenCommand);
        // A drop handler is registered only when FileUtils.CanDoAdd allows it; otherwise any one
        // left from an earlier registration is removed.
        if (FileUtils.CanDoAdd(extension)) ShellDropHandlerService.Register(progId);
        else Registry.CurrentUser.DeleteSubKeyTree(Classes + progId + @"\shellex\DropHandler", throwOnMissingSubKey: false);
        using (var openWith = extensionKey.CreateSubKey("OpenWithProgids")) openWith.SetValue(progId, Array.Empty<byte>(), RegistryValueKind.None);
        // Throws IOException if UserChoice survives deletion, which stops before the extension
        // default is changed.
        DeleteUserChoice(extension);
        using (var icon = extensionKey.CreateSubKey("DefaultIcon")) icon.SetValue(null, IconLocation);
        extensionKey.SetValue(null, progId);
        WindowsFileAssociation.SetDefault(extension, progId);
    }

    /// <summary>
    /// Returns silently when the extension is not managed. The backup key is kept, so a later
    /// Register reuses the original snapshot.
    /// </summary>
    internal static void Unregister(string extension)
    {
        extension = ValidateExtension(extension);
        string previousUserChoiceProgId;
        if (!HasManagedAssociation(extension)) return;
        var progId = ProgId(extension);
        using var backup = Registry.CurrentUser.OpenSubKey(BackupPath(extension), writable: true);
        previousUserChoiceProgId = backup.GetValue("PreviousUserChoiceProgId") as string;
        string currentUserChoice;
        using (var userChoice = Registry.CurrentUser.OpenSubKey(UserChoicePath(extension)))
            currentUserChoice = userChoice?.GetValue("ProgId") as string;
        // The current UserChoice is removed unless it already equals the saved earlier one.
        if (!string.IsNullOrEmpty(currentUserChoice) && !string.Equals(currentUserChoice, previousUserChoiceProgId, StringComparison.OrdinalIgnoreCase))
            DeleteUserChoice(extension);
        var removeExtensionKey = false;
        using (var extensionKey = Registry.CurrentUser.CreateSubKey(Classes + extension))
        {
            if (extensionKey != null)
            {
                // A saved UserChoice ProgId takes precedence over the saved Classes default.
                var previousProgId = previousUserChoiceProgId ?? backup.GetValue("PreviousProgId") as string;
                // An empty original default still gets restored when its kind was saved:
                // PreviousProgId "" with PreviousProgIdKind 1 writes "" back as a String value.
                if (!string.IsNullOrEmpty(previousProgId) || (previousUserChoiceProgId is null && backup.GetValue("PreviousProgIdKind") != null))
                {
                    var kind = previousUserChoiceProgId is null && backup.GetValue("PreviousProgIdKind") is int previousKind ? previousKind : 1;
                    extensionKey.SetValue(null, previousProgId, (RegistryValueKind)kind);
                }
                else
                {
                    // With no known prior default, this ProgId is removed and the earlier
                    // effective ProgId is written only if the machine-wide value does not already
                    // supply it.
                    extensionKey.DeleteValue("", false);
                    var previousEffective = backup.GetValue("PreviousEffectiveProgId") as string;
                    using var machine = Registry.LocalMachine.OpenSubKey(Classes + extension);
                    if (!string.IsNullOrEmpty(previousEffective) && !string.Equals(machine?.GetValue(null) as string, previousEffective, StringComparison.OrdinalIgnoreCase))
                        extensionKey.SetValue(null, previousEffective);
                }
                using (var openWith = extensionKey.OpenSubKey("OpenWithProgids", true))
                    openWith?.DeleteValue(progId, throwOnMissingValue: false);
                var removeIcon = false;
                using (var icon = extensionKey.OpenSubKey("DefaultIcon", true))
                {
                    // The icon is changed only if an icon backup exists, restoring the saved value
                    // and kind or removing the default value.
                    if (icon != null && backup.GetValue("IconBackupSaved") != null)
                    {
                        if (backup.GetValue("PreviousIconPresent") is int iconPresent && iconPresent == 1)
                            icon.SetValue(null, backup.GetValue("PreviousIcon"), (RegistryValueKind)(int)backup.GetValue("PreviousIconKind"));
                        else
                            icon.DeleteValue("", throwOnMissingValue: false);

                        // DefaultIcon is deleted only if it did not exist before and nothing else
                        // remains in it.
                        removeIcon = backup.GetValue("PreviousIconKeyPresent") is int iconKeyPresent
                            && iconKeyPresent == 0
                            && icon.ValueCount == 0
                            && icon.SubKeyCount == 0;
                    }
                }
                if (removeIcon)
                    extensionKey.DeleteSubKey("DefaultIcon", throwOnMissingSubKey: false);
                using (var openWith = extensionKey.OpenSubKey("OpenWithProgids"))
                {
                    if (openWith != null && openWith.ValueCount == 0 && openWith.SubKeyCount == 0)
                        extensionKey.DeleteSubKey("OpenWithProgids", throwOnMissingSubKey: false);
                }
                // Checked after child cleanup: the extension key goes only if it was absent before
                // and is now empty.
                removeExtensionKey = backup.GetValue("PreviousExtensionKeyPresent") is int previousExtensionPresent
                    && previousExtensionPresent == 0
                    && extensionKey.ValueCount == 0
                    && extensionKey.SubKeyCount == 0;
            }
        }
        // The ProgId tree, including any drop handler, is removed after the extension key handle
        // is closed.
        Registry.CurrentUser.DeleteSubKeyTree(Classes + progId, throwOnMissingSubKey: false);
        if (removeExtensionKey)
            Registry.CurrentUser.DeleteSubKey(Classes + extension, throwOnMissingSubKey: false);
        // The default is restored from the saved UserChoice ProgId if one exists, otherwise from
        // the earlier effective ProgId; nothing is set when both are empty.
        var restored = !string.IsNullOrEmpty(previousUserChoiceProgId) ? previousUserChoiceProgId : backup.GetValue("PreviousEffectiveProgId") as string;
        if (!string.IsNullOrEmpty(restored)) WindowsFileAssociation.SetDefault(extension, restored!);
        backup.SetValue("AssociationApplied", 0);
    }

    private static void DeleteUserChoice(string extension)
    {
        // Deletion is verified by reopening the key, because a missing key is not reported as an
        // error.
        Registry.CurrentUser.DeleteSubKey(UserChoicePath(extension), throwOnMissingSubKey: false);
        using var remaining = Registry.CurrentUser.OpenSubKey(UserChoicePath(extension));
        if (remaining != null) throw new IOException(string.Format(StringUtils.GetResString("dlgOptFileAssociationRemovalFailed"), extension));
    }

    /// <summary>
    /// Sends a single change notification with both item pointers zero; ApplySelection calls it
    /// after the batch.
    /// </summary>
    internal static void NotifyShell() => SHChangeNotify(0x08000000, 0x1000, nint.Zero, nint.Zero);
}
