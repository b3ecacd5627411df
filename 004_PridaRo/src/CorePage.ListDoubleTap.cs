/*
 * Handles a double-tap on an archive entry in the list. Emails and XML go to in-app viewers. Other
 * files are extracted to a temporary location and then either opened as a nested archive in a new
 * tab or launched with the shell's default application. For launched files, a fingerprint taken
 * beforehand is compared after the process exits, and a changed file is saved back into the
 * archive.
 */
using BetterBreadcrumbBar;
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Provider;
using WinUIEx;
using PridaRo.Dialogs;
using PridaRo.Models;
using PridaRo.Utils;
using static PridaRo.MainWindow;
using static PridaRo.Utils.FileUtils;
using static PridaRo.Utils.StringUtils;

namespace PridaRo 
{
public sealed partial class CorePage : Microsoft.UI.Xaml.Controls.Page, Microsoft.UI.Xaml.Markup.IComponentConnector
{
private async void lv1_DoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
{
// Directories and an empty or non-entry selection are ignored.
if (lv1.SelectedItem is not ArcEntry entry || entry.IsDirectory)
return;

if (IsEmailEntry(entry))
{
await OpenSelectedEmailViewer();
return;
}

if (IsXmlEntry(entry))
{
await OpenTextPreviewAsync(entry);
return;
}

// Prefer the entry's full path inside the archive and fall back to its bare filename when that is
// blank.
var relativeEntryPath = string.IsNullOrWhiteSpace(entry.FileFullFileName) ? entry.Filename : entry.FileFullFileName;

string tempFilePath;
if (FileUtils.IsNestedArchive(entry.Filename))
tempFilePath = await ExtractNestedArchiveWithProgressAsync(entry);
else
tempFilePath = await ExtractFileToTemp(relativeEntryPath);

var resolvedEntryPath = entry.Filename;
// When the name mapping is active, look up the key whose value is the displayed filename and use
// its file-name part as the name inside the session folder.
if (IsObfuscationActive && mDeobfuscationList != null)
{
    var obfuscated = IniRetrieveKeyByValue(DeObFile, resolvedEntryPath, true);
    resolvedEntryPath = Path.GetFileName(obfuscated[0]);
}

// If extraction produced no temporary file, fall back to the copy in the current session folder.
var fileToStart = File.Exists(tempFilePath) ? tempFilePath : Path.Combine(CurrentSession, resolvedEntryPath);
if (!File.Exists(fileToStart))
    return;

if (FileUtils.IsNestedArchive(fileToStart))
{
// A parent with a .z or SQX extension forces the nested tab to be read-only, but only the .z case
// shows the info bar.
var isLegacyCompressDrvNested = Path.GetExtension(ActiveFile?.Name ?? string.Empty)
.Equals(".z", StringComparison.OrdinalIgnoreCase);
var forceNestedReadOnly = isLegacyCompressDrvNested ||
FileUtils.IsSqxType(Path.GetExtension(ActiveFile?.Name ?? string.Empty));
var nestedFile = await Windows.Storage.StorageFile.GetFileFromPathAsync(fileToStart);
// Each nested tab gets its own fresh session folder.
var nestedSession = Path.Combine(FileUtils.GetZGTempSessionFolder(), Guid.NewGuid().ToString());
Directory.CreateDirectory(nestedSession);

// The group key is inherited from this page's nested context, so deeper nesting keeps the
// outermost archive's path.
mWindow?.DoCreateTab(
nestedFile,
nestedSession,
Guid.NewGuid().ToString(),
forceNestedReadOnly,
new NestedArchiveTabContext
{
ParentArchivePath = ActiveFile.Path,
EntryPath = string.IsNullOrWhiteSpace(entry.FileFullFileName) ? entry.Filename : entry.FileFullFileName,
ForceReadOnly = forceNestedReadOnly,
ParentPage = this,
GroupKey = NestedArchiveContext?.GroupKey ?? ActiveFile.Path
});

if (isLegacyCompressDrvNested)
    ShowInfoBar(StringUtils.GetResString("nestedReadOnlyTitle"), StringUtils.GetResString("nestedReadOnlyMessage"), InfoBarSeverity.Informational, true, "", "");

return;
}

// The fingerprint is taken before launch, so edits made in the external app can be detected
// afterwards.
var previewFingerprint = await GetPreviewFingerprintAsync(entry, fileToStart);
TrackTemporaryExtractedFile(fileToStart, previewFingerprint, relativeEntryPath);

var psi = new ProcessStartInfo
{
FileName = fileToStart,
UseShellExecute = true
};

try
{
using var process = Process.Start(psi);
if (process != null)
{
// Waiting runs on a pool thread to keep the UI responsive. A null process skips the write-back
// check.
await Task.Run(() => process.WaitForExit());
if (await IsTemporaryFileModifiedAsync(fileToStart, previewFingerprint))
{
tmpExtractedFilesModified.Add(fileToStart);
await SaveTemporaryFileAndUpdateArchiveAsync(fileToStart);
}
}
}
catch (Exception)
{
}
}
}
}
