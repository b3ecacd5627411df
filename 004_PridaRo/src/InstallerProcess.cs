using System.Diagnostics;

namespace PridaRo;

/// <summary>
/// Runs a setup program the archive page has staged (CorePage.btnInstallSetup_Click).
/// </summary>
internal static class InstallerProcess
{
    /// <summary>
    /// Starts the setup through the shell (so it may ask for elevation), in its own folder, and
    /// completes when it exits.
    /// </summary>
    public static async Task RunAsync(string installerPath)
    {
        using Process process = Process.Start(new ProcessStartInfo(installerPath)
        {
            UseShellExecute = true,
            WorkingDirectory = Path.GetDirectoryName(installerPath) ?? string.Empty
        })!;
        await process.WaitForExitAsync();
    }
}
