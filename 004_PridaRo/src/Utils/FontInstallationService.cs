/*
 * Installs font files by running an embedded Windows PowerShell script and reporting per-file
 * outcomes. InstallAsync hashes each file into a JSON manifest in the staging folder and prepends
 * variable assignments to the script. When installing system-wide, it starts the script elevated.
 * The script checks the manifest hash, then copies, loads and registers each font. The two sides
 * share three staging files: the manifest, a progress file that gains one byte per processed entry
 * and is polled for progress, and a result file holding either a JSON array of success flags or an
 * error text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace PridaRo.Utils
{
    /// <summary>
    /// Installs selected font files without writing an external script to disk.
    /// </summary>
    internal static class FontInstallationService
    {
        /// <summary>
        /// Expects $manifestPath, $resultPath, $progressPath, $expectedHash and $systemWide to be
        /// defined by the preamble. A failure inside one entry is caught and recorded as Success =
        /// false, after unloading the font and deleting only a file this run created. Every entry
        /// still writes a progress byte, so the count matches the manifest. Errors outside the loop
        /// write the exception text and exit with code 1. At the end, a font-change message is
        /// broadcast with SMTO_ABORTIFHUNG and a 1000 ms timeout.
        /// </summary>
        internal const string InstallScript = """
# The app may inherit PowerShell 7's module path. Use Windows PowerShell's own modules.
$env:PSModulePath = [IO.Path]::Combine($PSHOME, 'Modules')
$ErrorActionPreference = 'Stop'
try {
    if ((Get-FileHash -LiteralPath $manifestPath -Algorithm SHA256).Hash -ne $expectedHash) { throw 'Invalid manifest' }
    $entries = Get-Content -LiteralPath $manifestPath -Raw -Encoding UTF8 | ConvertFrom-Json
    Add-Type -TypeDefinition @'
using System;
using System.Runtime.InteropServices;
public static class ZgxFontNative {
    [DllImport("gdi32.dll", CharSet = CharSet.Unicode)] public static extern int AddFontResourceW(string path);
    [DllImport("gdi32.dll", CharSet = CharSet.Unicode)] public static extern bool RemoveFontResourceW(string path);
    [DllImport("user32.dll", CharSet = CharSet.Unicode)] public static extern IntPtr SendMessageTimeoutW(IntPtr hwnd, uint msg, UIntPtr wparam, IntPtr lparam, uint flags, uint timeout, out UIntPtr result);
}
'@
    if ($systemWide) {
        $folder = Join-Path $env:windir 'Fonts'
        $registry = [Microsoft.Win32.Registry]::LocalMachine.CreateSubKey('SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts')
    } else {
        $folder = Join-Path ([Environment]::GetFolderPath('LocalApplicationData')) 'Microsoft\Windows\Fonts'
        $registry = [Microsoft.Win32.Registry]::CurrentUser.CreateSubKey('SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts')
    }
    [IO.Directory]::CreateDirectory($folder) | Out-Null
    $results = @()
    $progress = [IO.File]::Open($progressPath, [IO.FileMode]::Append, [IO.FileAccess]::Write, [IO.FileShare]::ReadWrite)
    try {
        foreach ($entry in $entries) {
            $created = $false
            $loaded = $false
            $success = $false
            $destination = $null
            try {
                $extension = [IO.Path]::GetExtension($entry.Path).ToLowerInvariant()
                if ($extension -ne '.ttf' -and $extension -ne '.otf') { throw 'Invalid font extension' }
                # Read and hash the same bytes that will be written, avoiding a second source read.
                $bytes = [IO.File]::ReadAllBytes($entry.Path)
                $sha = [Security.Cryptography.SHA256]::Create()
                try { $hash = [BitConverter]::ToString($sha.ComputeHash($bytes)).Replace('-', '') } finally { $sha.Dispose() }
                if ($hash -ne $entry.Hash) { throw 'Invalid font payload' }
                # Content based filenames prevent replacing another font with the same basename.
                $filename = 'ZGFont-' + $hash + $extension
                $destination = Join-Path $folder $filename
                if (!(Test-Path -LiteralPath $destination)) {
                    $output = [IO.File]::Open($destination, [IO.FileMode]::CreateNew, [IO.FileAccess]::Write, [IO.FileShare]::None)
                    $created = $true
                    try { $output.Write($bytes, 0, $bytes.Length) } finally { $output.Dispose() }
                } elseif ((Get-FileHash -LiteralPath $destination -Algorithm SHA256).Hash -ne $hash) { throw 'Destination mismatch' }
                if ([ZgxFontNative]::AddFontResourceW($destination) -eq 0) { throw 'Invalid font resource' }
                $loaded = $true
                $type = if ($extension -eq '.otf') { 'OpenType' } else { 'TrueType' }
                $valueName = [IO.Path]::GetFileNameWithoutExtension($entry.Path) + ' [' + $hash + '] (' + $type + ')'
                $value = if ($systemWide) { $filename } else { $destination }
                $registry.SetValue($valueName, $value, [Microsoft.Win32.RegistryValueKind]::String)
                $success = $true
            } catch {
                if ($loaded) { [ZgxFontNative]::RemoveFontResourceW($destination) | Out-Null }
                if ($created -and $destination) { Remove-Item -LiteralPath $destination -ErrorAction SilentlyContinue }
            }
            $results += @{ Success = $success }
            $progress.WriteByte(1)
            $progress.Flush()
        }
    } finally { $progress.Dispose(); $registry.Dispose() }
    $broadcastResult = [UIntPtr]::Zero
    [ZgxFontNative]::SendMessageTimeoutW([IntPtr]0xffff, 0x001D, [UIntPtr]::Zero, [IntPtr]::Zero, 2, 1000, [ref]$broadcastResult) | Out-Null
    [IO.File]::WriteAllText($resultPath, (ConvertTo-Json -InputObject @($results) -Compress), [Text.Encoding]::UTF8)
    exit 0
} catch {
    [IO.File]::WriteAllText($resultPath, $_.Exception.ToString(), [Text.Encoding]::UTF8)
    exit 1
}
""";

        /// <summary>
        /// Installs the given font files and returns per-font installation results.
        /// </summary>
        public static async Task<List<InstallResult>> InstallAsync(
            IReadOnlyList<string> files,
            bool systemWide,
            string stagingFolder,
            Action<int> reportProgress = null)
        {
            // All three staging files live in the caller's folder, and the same paths are passed
            // to the script through the preamble.
            string manifestPath = Path.Combine(stagingFolder, "manifest.json");
            string resultPath = Path.Combine(stagingFolder, "result.json");
            string progressPath = Path.Combine(stagingFolder, "progress.bin");
            // Truncates the progress file first, so bytes left over from an earlier run are not
            // counted as progress.
            File.WriteAllBytes(progressPath, []);
            // Each file is read and hashed here, in uppercase hex, the same form the script
            // computes before it writes the font.
            var manifest = files.Select(path => new
            {
                Path = path,
                Hash = Convert.ToHexString(SHA256.HashData(File.ReadAllBytes(path)))
            }).ToArray();
            // UTF-8 without a BOM, which the script reads with Get-Content -Encoding UTF8.
            File.WriteAllText(manifestPath, JsonSerializer.Serialize(manifest), new UTF8Encoding(false));
            // Hashes the bytes actually on disk, so the script refuses a manifest that changed
            // between this write and its own read.
            string manifestHash = Convert.ToHexString(SHA256.HashData(File.ReadAllBytes(manifestPath)));
            // Paths are embedded as base64 so PowerShell does not interpret any characters they contain.
            string preamble =
                $"$manifestPath = [Text.Encoding]::UTF8.GetString([Convert]::FromBase64String('{Convert.ToBase64String(Encoding.UTF8.GetBytes(manifestPath))}'))\n" +
                $"$resultPath = [Text.Encoding]::UTF8.GetString([Convert]::FromBase64String('{Convert.ToBase64String(Encoding.UTF8.GetBytes(resultPath))}'))\n" +
                $"$progressPath = [Text.Encoding]::UTF8.GetString([Convert]::FromBase64String('{Convert.ToBase64String(Encoding.UTF8.GetBytes(progressPath))}'))\n" +
                $"$expectedHash = '{manifestHash}'\n" +
                $"$systemWide = ${(systemWide ? "true" : "false")}\n";
            // The preamble goes first so every variable exists before InstallScript references it.
            string script = preamble + InstallScript;
            // The absolute path under the System folder selects Windows PowerShell 5.1 rather than
            // whatever powershell is first on PATH. -EncodedCommand takes base64 of UTF-16LE text,
            // hence Encoding.Unicode. UseShellExecute must be true for the runas verb, so only
            // system-wide installs request elevation.
            var startInfo = new ProcessStartInfo
            {
                FileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "WindowsPowerShell", "v1.0", "powershell.exe"),
                Arguments = "-NoProfile -NonInteractive -EncodedCommand " +
                            Convert.ToBase64String(Encoding.Unicode.GetBytes(script)),
                UseShellExecute = systemWide,
                Verb = systemWide ? "runas" : string.Empty,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden
            };

            // Process.Start can return null, for example when an existing process is reused; that
            // case is turned into an IOException.
            using var process = Process.Start(startInfo)
                ?? throw new IOException(StringUtils.GetResString("fontInstallerStartFailed"));
            // Progress is tracked by file length: each byte is one processed entry. With 3 files
            // and a 2-byte file, the reported count is 2. The Math.Min clamp keeps the count at or
            // below files.Count.
            var exitTask = process.WaitForExitAsync();
            int completed = 0;
            while (!exitTask.IsCompleted)
            {
                int currentProgress = (int)Math.Min(files.Count, new FileInfo(progressPath).Length);
                // Reports only increases, so the callback never sees the same or a smaller count
                // twice.
                if (currentProgress > completed)
                {
                    completed = currentProgress;
                    reportProgress?.Invoke(completed);
                }
                // Wakes after 100 ms or as soon as the process exits, whichever comes first.
                await Task.WhenAny(exitTask, Task.Delay(100));
            }
            // Awaits the completed task so that any exception from waiting is observed.
            await exitTask;
            // On exit code 1 the script has written the exception text into the result file, so
            // that text becomes the IOException message. The generic resource string is used only
            // when no result file exists.
            if (process.ExitCode != 0 || !File.Exists(resultPath))
            {
                throw new IOException(File.Exists(resultPath)
                    ? File.ReadAllText(resultPath)
                    : StringUtils.GetResString("fontInstallerFailed"));
            }

            string json = File.ReadAllText(resultPath);
            // Deserializes the array of { Success } objects. A count different from the input
            // means the results cannot be matched to the files by index.
            var results = JsonSerializer.Deserialize<List<InstallResult>>(json);
            if (results == null || results.Count != files.Count)
            {
                throw new IOException(StringUtils.GetResString("fontInstallerIncomplete"));
            }
            // If the process finished before a poll saw every byte, for example in under 100 ms,
            // this sends one final report with the full count.
            if (completed < results.Count) reportProgress?.Invoke(results.Count);
            return results;
        }

        /// <summary>
        /// Installation result serialized by the PowerShell helper.
        /// </summary>
        internal sealed class InstallResult { public bool Success { get; set; } }
    }
}
