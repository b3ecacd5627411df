using Microsoft.UI.Xaml.Media;
using System;

namespace PridaRo.Utils;

// Hooks for the host UI; the defaults do nothing, so operations also run without a main window.
internal static class OperationEnvironment
{
    /// <summary>
    /// Hooks for the host UI; each default does nothing, so callers never need a null check.
    /// </summary>
    internal static Func<Microsoft.UI.Xaml.Window?> Window { get; set; } = () => null;
    internal static Action BeginOperation { get; set; } = () => { };
    internal static Action EndOperation { get; set; } = () => { };
    internal static Func<string, ImageSource?> ArchiveIcon { get; set; } = _ => null;
    internal static Action<int, string, string> SecurityWarning { get; set; } = (_, _, _) => { };
    internal static Action<string> SecurityAttention { get; set; } = _ => { };
}
