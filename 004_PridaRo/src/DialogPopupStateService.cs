namespace PridaRo;

/// <summary>
/// Counts the content dialogs the archive page has open (a window shows one at a time).
/// </summary>
internal static class DialogPopupStateService
{
    private static int openDialogs;

    public static void NotifyDialogOpening() => Interlocked.Increment(ref openDialogs);

    public static void NotifyDialogClosed() => Interlocked.Decrement(ref openDialogs);
}
