using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace PridaRo.Utils;

/// <summary>
/// Windows' own view of a file type's default handler, as FileAssociationService reads and sets it.
/// </summary>
internal static class WindowsFileAssociation
{
    private const int ASSOCSTR_PROGID = 20;

    [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
    private static extern int AssocQueryString(int flags, int str, string assoc, string? extra, StringBuilder? output, ref uint length);

    /// <summary>The ProgId the shell resolves for the extension (UserChoice first, then the Classes default), or null.</summary>
    internal static string? EffectiveProgId(string extension)
    {
        uint length = 0;
        if (AssocQueryString(0, ASSOCSTR_PROGID, extension, null, null, ref length) != 1 || length == 0) return null; // S_FALSE gives the size
        var output = new StringBuilder((int)length);
        return AssocQueryString(0, ASSOCSTR_PROGID, extension, null, output, ref length) == 0 ? output.ToString() : null;
    }

    /// <summary>Makes progId the per-user Classes default of the extension.</summary>
    internal static void SetDefault(string extension, string progId)
    {
        using var key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\" + extension);
        key.SetValue(null, progId);
    }
}
