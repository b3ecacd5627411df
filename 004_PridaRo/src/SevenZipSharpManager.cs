using System.Diagnostics;

namespace PridaRo;

/// <summary>
/// Which 7-Zip engine the archive page writes with: the 7z library through SevenZipSharp
/// (default), or the 7zz console program (Sevenzz) when Use7zz is set.
/// </summary>
internal static class SevenZipSharpManager
{
    public static bool Use7zz { get; set; }
}

/// <summary>
/// The 7zz console program, bundled beside the 7z library (Libs/&lt;arch&gt;/7zz.exe).
/// </summary>
internal static class Sevenzz
{
    private static string ExecutablePath =>
        Path.Combine(Path.GetDirectoryName(PridaRo.Utils.FileUtils.GetSevenZipLibs("Sevenzz"))!,
            OperatingSystem.IsWindows() ? "7zz.exe" : "7zz");

    /// <summary>
    /// Starts 7zz adding (or replacing) the files in the archive under the archive folder
    /// destinationPath, and returns the running process. The files are staged under that folder
    /// so 7zz stores them at the right path; progress reports 100 when 7zz ends, the token kills it.
    /// </summary>
    public static Task<Process> AddFilesToArchive(string archivePath, IProgress<int> progress,
        CancellationToken cancellationToken, List<string> files, string destinationPath)
    {
        string staging = Path.Combine(Path.GetTempPath(), "ElmeNex7zz-" + Guid.NewGuid().ToString("N"));
        string folder = (destinationPath ?? string.Empty).Replace('/', '\\').Trim('\\');
        // A destination that names the entry itself (its file name equals the source file's)
        // stores the file there; otherwise the destination is a folder.
        if (files.Count == 1 && string.Equals(Path.GetFileName(folder), Path.GetFileName(files[0]), StringComparison.OrdinalIgnoreCase))
            folder = Path.GetDirectoryName(folder) ?? string.Empty;
        List<string> relative = new();
        foreach (string file in files)
        {
            string rel = Path.Combine(folder, Path.GetFileName(file));
            string target = Path.Combine(staging, rel);
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            File.Copy(file, target, true);
            relative.Add(rel);
        }

        ProcessStartInfo info = new(ExecutablePath) { WorkingDirectory = staging, UseShellExecute = false, CreateNoWindow = true };
        foreach (string arg in new[] { "u", archivePath }.Concat(relative))
            info.ArgumentList.Add(arg);

        Process process = Process.Start(info)!;
        cancellationToken.Register(() => { try { if (!process.HasExited) process.Kill(); } catch (InvalidOperationException) { } });
        process.EnableRaisingEvents = true;
        process.Exited += (_, _) =>
        {
            progress?.Report(100);
            try { Directory.Delete(staging, true); } catch (IOException) { }
        };
        return Task.FromResult(process);
    }
}
