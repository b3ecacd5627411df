/*
 * Registers a per-user file type under HKEY_CURRENT_USER\Software\Classes. It creates a ProgId
 * with a description, an icon and an open command that passes the file path to the running
 * executable. It then links the .zglog extension to that ProgId and tells the shell to refresh.
 */
using Microsoft.Win32;
using System.Runtime.Versioning;

namespace PridaRo.Utils;

internal static class LogFileAssociation
{
    internal const string ProgId = "PridaRo.EncryptedLog";

    internal static void EnsureRegistered()
    {
        using (var progId = Registry.CurrentUser.CreateSubKey($"Software\\Classes\\{ProgId}"))
        {
            progId.SetValue(null, "ElmeNex X encrypted operation log");
            using (var icon = progId.CreateSubKey("DefaultIcon"))
                icon.SetValue(null, "\"" + Path.Combine(AppContext.BaseDirectory, "Assets", "zglogs.ico") + "\",0");
            using (var command = progId.CreateSubKey("shell\\open\\command"))
                command.SetValue(null, "\"" + Environment.ProcessPath + "\" \"%1\"");
        }

        // The .zglog extension remains owned by the user's choice. We only add
        // ElmeNex X to its OpenWith list unless the extension is unassigned.
        using var extension = Registry.CurrentUser.CreateSubKey(@"Software\Classes\.zglog");
        using var openWith = extension.CreateSubKey("OpenWithProgids");
        // A value named after the ProgId, with no data and kind None, is enough to list it under
        // Open With.
        openWith.SetValue(ProgId, Array.Empty<byte>(), RegistryValueKind.None);
        // Claims the default only when it is absent, empty, not a string, or already this ProgId.
        if (extension.GetValue(null) is not string current || string.IsNullOrEmpty(current) || current == ProgId)
            extension.SetValue(null, ProgId);
        FileAssociationService.NotifyShell();
    }
}
