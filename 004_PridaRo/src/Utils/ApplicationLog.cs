/*
 * Appends timestamped, process-tagged lines to a per-user log file and rolls the file over once it
 * grows past a size limit.
 */
namespace PridaRo.Utils;

/// <summary>
/// Writes unhandled exceptions to a no-sensitive-data application log.
/// </summary>
internal static class ApplicationLog
{
    private static readonly object gate = new();

    internal static string LogPath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "ElmeNex X Alpha",
        "Logs",
        "application.log");

    internal static void Write(string message, Exception exception = null)
    {
        // The round-trip "O" format keeps the UTC offset, and the exception's ToString adds its
        // type, message and stack trace on the following lines.
        string line = $"{DateTimeOffset.Now:O} [PID {Environment.ProcessId}] {message}";
        if (exception is not null)
        {
            line += Environment.NewLine + exception;
        }

        try
        {
            // The lock serializes writers inside this process only; other processes writing to the
            // same file are not coordinated.
            lock (gate)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LogPath)!);
                // Once the file exceeds 2 MiB (2,097,152 bytes), it replaces any earlier .previous
                // file and this line starts a fresh log, so at most two files are kept.
                if (File.Exists(LogPath) && new FileInfo(LogPath).Length > 2_097_152)
                {
                    File.Move(LogPath, LogPath + ".previous", overwrite: true);
                }

                File.AppendAllText(LogPath, line + Environment.NewLine);
            }
        }
        catch
        {
            // Logging failure must not hide or amplify the original failure.
        }
    }
}
