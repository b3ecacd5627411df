namespace PridaRo.Utils;

/// <summary>
/// Holds replaceable hooks for icons, security notices, the window and operation start and end,
/// each defaulting to a no-op or null so callers need no checks.
/// </summary>
internal static class OperationEnvironment
{
    internal static Func<string, Microsoft.UI.Xaml.Media.ImageSource?> ArchiveIcon { get; set; } = _ => null;

    internal static Action<int, string, string> SecurityWarning { get; set; } = (_, _, _) => { };
    internal static Action<string> SecurityAttention { get; set; } = _ => { };

    internal static Func<Microsoft.UI.Xaml.Window?> Window { get; set; } = () => null;

    internal static Action BeginOperation { get; set; } = () => { };
    internal static Action EndOperation { get; set; } = () => { };
}
