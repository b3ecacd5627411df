/*
 * Appends one line per call to a single log file: an ISO 8601 round-trip timestamp, the process
 * ID, the message and, if given, the exception text. A file larger than 2 MiB is first renamed to
 * a .previous copy, so at most one older generation survives.
 */
using System;
using System.IO;

namespace PridaRo.Utils;

/// <summary>
/// Minimal file logger writing to the local application data folder.
/// </summary>
internal static class ApplicationLog
{
    /// <summary>
    /// Rebuilt on each access; Write uses it several times per call.
    /// </summary>
    internal static string LogPath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "ElmeNex X Alpha",
        "Logs",
        "application.log");

    internal static void Write(string message, Exception? exception = null)
    {
        string line = $"{DateTimeOffset.Now:O} [PID {Environment.ProcessId}] {message}";

        if (exception is not null)
        {
            line += $"{Environment.NewLine}{exception}";
        }

        try
        {
            // Serializes writers within this process only; the PID tag tells apart lines from
            // different processes sharing the file.
            lock (gate)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LogPath)!);

                // Rotation happens before the append, so the new line always starts a fresh file
                // once the limit is passed, overwriting any earlier .previous.
                if (File.Exists(LogPath) && new FileInfo(LogPath).Length > 2 * 1024 * 1024)
                {
                    File.Move(LogPath, LogPath + ".previous", overwrite: true);
                }

                File.AppendAllText(LogPath, line + Environment.NewLine);
            }
        }
        catch
        {
            // Logging must never break the caller.
        }
    }

    private static readonly object gate = new();
}
