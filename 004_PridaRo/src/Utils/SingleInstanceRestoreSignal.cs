/*
 * Lets a second launch ask the running instance to restore its window, through a named auto-reset
 * event in the session's Local namespace. Signal sets the event and ignores any error.
 * StartListening waits forever on a thread-pool thread and runs the action on that thread for each
 * signal.
 */
using Microsoft.UI.Windowing;

namespace PridaRo.Utils;

internal static class SingleInstanceRestoreSignal
{
    private const string EventName = @"Local\PridaRo.RestoreMainWindow.Alpha";

    public static void Signal()
    {
        try
        {
            using EventWaitHandle signal = new(false, EventResetMode.AutoReset, EventName);
            signal.Set();
        }
        catch
        {
        }
    }

    public static void StartListening(Action restoreAction)
    {
        _ = Task.Run(() =>
        {
            using EventWaitHandle signal = new(false, EventResetMode.AutoReset, EventName);
            while (true)
            {
                signal.WaitOne();
                restoreAction?.Invoke();
            }
        });
    }
}
