/*
 * Declares a drop-handler class identifier and a settings registry path; Register has an empty
 * body.
 */
using Microsoft.Win32;

namespace PridaRo.Utils;

internal static class ShellDropHandlerService
{
    internal const string ClassId = "{6B36BB71-2F17-40FD-8835-5CD1859A3B09}";
    private const string Settings = @"Software\ElmeNex X\ShellDropHandler";

    internal static void Register(string progId)
    {
    }
}
