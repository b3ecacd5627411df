/*
 * Writes a restore script beside a profile backup archive: PowerShell or bash by the chosen kind,
 * or nothing for None. Write takes the script path from GetFileName, builds the text with the
 * builder for that kind, converts bash line endings and saves the file. Each builder fetches
 * localized messages through StringUtils.GetResString, escapes every inserted value for a
 * single-quoted literal and picks a profile root per application. For Firefox and Thunderbird it
 * adds a block that registers the folder in profiles.ini. The generated script finds the archive
 * next to itself, extracts it to a temporary folder, copies data/profile into the target and
 * removes the temporary folder.
 */
using System;
using System.IO;
using System.Text;

namespace PridaRo.Utils;

internal static class ProfileRestoreScriptWriter
{
    /// <summary>
    /// Returns null for None; any other value that is not PowerShell gets ".sh". For example,
    /// "C:\b\firefox.zip" with Bash gives "firefox-restore.sh".
    /// </summary>
    public static string GetFileName(string archivePath, BackupRestoreScript script)
    {
        if (script == BackupRestoreScript.None)
        {
            return null;
        }

        string extension = script == BackupRestoreScript.PowerShell ? ".ps1" : ".sh";
        return Path.GetFileNameWithoutExtension(archivePath) + "-restore" + extension;
    }

    public static void Write(string archivePath, BackupRestoreScript script, string application,
        string processName, string profileFolder)
    {
        if (script == BackupRestoreScript.None)
        {
            return;
        }

        // The script must share the archive's directory, because the generated script finds the
        // archive by file name alone, relative to its own folder.
        string scriptPath = Path.Combine(Path.GetDirectoryName(archivePath), GetFileName(archivePath, script));
        string content = script == BackupRestoreScript.PowerShell
            ? BuildPowerShell(archivePath, application, processName, profileFolder)
            : BuildBash(archivePath, application, processName, profileFolder);
        // Line breaks in the verbatim templates follow the source file, so they may be CRLF. Bash
        // would read the trailing \r as part of each command.
        if (script == BackupRestoreScript.Bash)
        {
            content = content.Replace("\r\n", "\n");
        }

        // The PowerShell script is written with a UTF-8 byte order mark. The bash script gets
        // none, because bytes before "#!" would break the shebang line.
        File.WriteAllText(scriptPath, content, new UTF8Encoding(script == BackupRestoreScript.PowerShell));
    }

    private static string BuildPowerShell(string archivePath, string application, string processName, string folder)
    {
        string archive = EscapePowerShell(Path.GetFileName(archivePath));
        string close = EscapePowerShell(string.Format(StringUtils.GetResString("profileRestoreCloseApplication"), application));
        string missing = EscapePowerShell(StringUtils.GetResString("profileRestoreArchiveMissing"));
        string profile = EscapePowerShell(StringUtils.GetResString("profileRestoreProfileMissing"));
        string completed = EscapePowerShell(string.Format(StringUtils.GetResString("profileRestoreCompleted"), application));
        // Each value is the argument list for Join-Path in the template. The default joins an
        // empty child, so the root is APPDATA itself.
        string target = application switch
        {
            "Firefox" => @"$env:APPDATA 'Mozilla\Firefox\Profiles'",
            "Thunderbird" => @"$env:APPDATA 'Thunderbird\Profiles'",
            "Microsoft Edge" => @"$env:LOCALAPPDATA 'Microsoft\Edge\User Data'",
            "Google Chrome" => @"$env:LOCALAPPDATA 'Google\Chrome\User Data'",
            "Opera" => @"$env:APPDATA 'Opera Software'",
            "Vivaldi" => @"$env:LOCALAPPDATA 'Vivaldi\User Data'",
            _ => "$env:APPDATA ''"
        };
        // The ini file sits in the parent of the Profiles folder. If no "Path=Profiles/<folder>"
        // line exists, the block appends a section with the lowest unused index. For example, with
        // [Profile0] and [Profile1] present, it writes [Profile2].
        bool firefox = application is "Firefox" or "Thunderbird";
        string profilesRegistration = firefox ? $@"
    $relativePath = 'Profiles/{EscapePowerShell(folder)}'
    $ini = Join-Path (Split-Path -Parent $targetRoot) 'profiles.ini'
    if (-not (Test-Path -LiteralPath $ini) -or -not (Select-String -LiteralPath $ini -SimpleMatch ('Path=' + $relativePath) -Quiet)) {{
        $existing = if (Test-Path -LiteralPath $ini) {{ Get-Content -LiteralPath $ini -Raw }} else {{ '' }}
        $index = 0
        while ($existing -match ('(?im)^\[Profile' + $index + '\]$')) {{ $index++ }}
        Add-Content -LiteralPath $ini -Encoding UTF8 -Value (""`n[Profile$index]`nName="" + '{EscapePowerShell(folder)}' + ""`nIsRelative=1`nPath=$relativePath"")
    }}" : string.Empty;

        // With ErrorActionPreference set to Stop, each Write-Error ends the script. The finally
        // block still removes the temporary folder. Braces are doubled because this is an
        // interpolated C# string.
        return $@"# ElmeNex X
$ErrorActionPreference = 'Stop'
if (Get-Process '{EscapePowerShell(processName)}' -ErrorAction SilentlyContinue) {{ Write-Error '{close}' }}
$archive = Join-Path $PSScriptRoot '{archive}'
if (-not (Test-Path -LiteralPath $archive)) {{ Write-Error ('{missing}' + $archive) }}
$temporary = Join-Path ([IO.Path]::GetTempPath()) ('ElmeNexRestore-' + [guid]::NewGuid())
try {{
    Expand-Archive -LiteralPath $archive -DestinationPath $temporary -Force
    $source = Join-Path $temporary 'data\profile'
    if (-not (Test-Path -LiteralPath $source)) {{ Write-Error '{profile}' }}
    $targetRoot = Join-Path {target}
    $target = Join-Path $targetRoot '{EscapePowerShell(folder)}'
    New-Item -ItemType Directory -Force -Path $target | Out-Null
    Copy-Item -Path (Join-Path $source '*') -Destination $target -Recurse -Force
{profilesRegistration}
    Write-Host '{completed}' $target
}}
finally {{ if (Test-Path -LiteralPath $temporary) {{ Remove-Item -LiteralPath $temporary -Recurse -Force }} }}
";
    }

    private static string BuildBash(string archivePath, string application, string processName, string folder)
    {
        string close = EscapeBash(string.Format(StringUtils.GetResString("profileRestoreCloseApplication"), application));
        string unzip = EscapeBash(StringUtils.GetResString("profileRestoreUnzipRequired"));
        string missing = EscapeBash(StringUtils.GetResString("profileRestoreArchiveMissing"));
        string profile = EscapeBash(StringUtils.GetResString("profileRestoreProfileMissing"));
        string completed = EscapeBash(string.Format(StringUtils.GetResString("profileRestoreCompleted"), application));
        // Each entry supplies the arms of the case on "uname -s": macOS, Windows bash
        // environments, and all others. The default has only the catch-all arm.
        string targets = application switch
        {
            "Firefox" => "Darwin) target_root=\"$HOME/Library/Application Support/Firefox/Profiles\" ;;\n  MINGW*|MSYS*|CYGWIN*) target_root=\"$APPDATA/Mozilla/Firefox/Profiles\" ;;\n  *) target_root=\"$HOME/.mozilla/firefox/Profiles\" ;;",
            "Thunderbird" => "Darwin) target_root=\"$HOME/Library/Thunderbird/Profiles\" ;;\n  MINGW*|MSYS*|CYGWIN*) target_root=\"$APPDATA/Thunderbird/Profiles\" ;;\n  *) target_root=\"$HOME/.thunderbird/Profiles\" ;;",
            "Microsoft Edge" => "Darwin) target_root=\"$HOME/Library/Application Support/Microsoft Edge\" ;;\n  MINGW*|MSYS*|CYGWIN*) target_root=\"$LOCALAPPDATA/Microsoft/Edge/User Data\" ;;\n  *) target_root=\"${XDG_CONFIG_HOME:-$HOME/.config}/microsoft-edge\" ;;",
            "Google Chrome" => "Darwin) target_root=\"$HOME/Library/Application Support/Google/Chrome\" ;;\n  MINGW*|MSYS*|CYGWIN*) target_root=\"$LOCALAPPDATA/Google/Chrome/User Data\" ;;\n  *) target_root=\"${XDG_CONFIG_HOME:-$HOME/.config}/google-chrome\" ;;",
            "Opera" => "Darwin) target_root=\"$HOME/Library/Application Support/com.operasoftware.Opera\" ;;\n  MINGW*|MSYS*|CYGWIN*) target_root=\"$APPDATA/Opera Software\" ;;\n  *) target_root=\"${XDG_CONFIG_HOME:-$HOME/.config}/opera\" ;;",
            "Vivaldi" => "Darwin) target_root=\"$HOME/Library/Application Support/Vivaldi\" ;;\n  MINGW*|MSYS*|CYGWIN*) target_root=\"$LOCALAPPDATA/Vivaldi/User Data\" ;;\n  *) target_root=\"${XDG_CONFIG_HOME:-$HOME/.config}/vivaldi\" ;;",
            _ => "*) target_root=\"${XDG_CONFIG_HOME:-$HOME/.config}\" ;;"
        };
        bool firefox = application is "Firefox" or "Thunderbird";
        // grep -F matches fixed strings, so "[Profile" is not read as a pattern, and -i ignores
        // case. touch creates profiles.ini when it is missing, so the grep calls do not fail under
        // "set -e".
        string profilesRegistration = firefox ? $@"
ini=""$(dirname ""$target_root"")/profiles.ini""
relative_path='Profiles/{EscapeBash(folder)}'
touch ""$ini""
if ! grep -Fqi ""Path=$relative_path"" ""$ini""; then
  next_index=0
  while grep -Fqi ""[Profile$next_index]"" ""$ini""; do next_index=$((next_index + 1)); done
  printf '\n[Profile%s]\nName=%s\nIsRelative=1\nPath=%s\n' ""$next_index"" '{EscapeBash(folder)}' ""$relative_path"" >> ""$ini""
fi"
            : string.Empty;

        return $@"#!/usr/bin/env bash
set -euo pipefail
if pgrep -x '{EscapeBash(processName)}' >/dev/null 2>&1; then printf '%s\n' '{close}' >&2; exit 1; fi
command -v unzip >/dev/null 2>&1 || {{ printf '%s\n' '{unzip}' >&2; exit 1; }}
script_dir=""$(cd ""$(dirname ""${{BASH_SOURCE[0]}}"")"" && pwd)""
archive=""$script_dir""/'{EscapeBash(Path.GetFileName(archivePath))}'
[[ -f ""$archive"" ]] || {{ printf '%s%s\n' '{missing}' ""$archive"" >&2; exit 1; }}
temporary=""$(mktemp -d)""
trap 'rm -rf ""$temporary""' EXIT
unzip -q ""$archive"" 'data/profile/*' -d ""$temporary""
source_dir=""$temporary/data/profile""
[[ -d ""$source_dir"" ]] || {{ printf '%s\n' '{profile}' >&2; exit 1; }}
case ""$(uname -s)"" in
  {targets}
esac
target=""$target_root""/'{EscapeBash(folder)}'
mkdir -p ""$target""
cp -a ""$source_dir/."" ""$target/""
{profilesRegistration}
printf '%s %s\n' '{completed}' ""$target""
";
    }

    /// <summary>
    /// A quote inside a PowerShell single-quoted string is escaped by doubling it. PowerShell also
    /// treats the curly single quotes as quotes, so they are doubled too. Null becomes empty.
    /// </summary>
    private static string EscapePowerShell(string value) =>
        (value ?? string.Empty).Replace("'", "''").Replace("‘", "‘‘").Replace("’", "’’");

    /// <summary>
    /// Closes the quote, adds an escaped quote and reopens it, so "it's" becomes it'\''s inside the
    /// surrounding single quotes.
    /// </summary>
    private static string EscapeBash(string value) =>
        (value ?? string.Empty).Replace("'", "'\\''");
}
