/*
 * Finds entries (font files by default, or any path filter) inside the currently open archive and
 * extracts a chosen one, then drives shell extraction through a progress dialog.
 * FindArchiveFilesAsync picks a backend from the archive's extension and the page's format flags:
 * WIM images, zip, the ISO folder index, virtual disks, or the generic entry list. For WIM and
 * virtual-disk sources it stores the path as "index|entry", and ExtractFontAsync parses that back
 * to reopen the same image or volume. ExtractShellArchiveAsync creates the dialog, stages files
 * through PrepareShellArchiveAsync, runs an optional commit step, and always hides the dialog and
 * awaits its show task at the end. Password prompts raised from worker threads are posted to the
 * UI dispatcher and returned through a TaskCompletionSource.
 */
using CommunityToolkit.WinUI.Controls;
using CommunityToolkit.WinUI.Helpers;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.Web.WebView2.Core;
using SevenZip;
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq.Expressions;
using System.Net.Sockets;
using System.Reflection.Metadata.Ecma335;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Xml.Linq;
using Vanara.PInvoke;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Graphics;
using Windows.Storage.Pickers;
using WinRT.Interop;
using PridaRo.Dialogs;
using PridaRo.Utils;
using static PridaRo.Utils.FileUtils;

namespace PridaRo
{
  /// <summary>
  /// Represents the core page of the application that displays and manages archive contents.
  /// </summary>
  /// <remarks>The CorePage class serves as the primary user interface for interacting with archive files within
  /// the ElmeNex X application. It provides mechanisms to display archive contents, perform operations such as adding,
  /// extracting, and navigating files, and manage UI elements related to archive interaction. This class handles events
  /// for user actions such as clicking on archive entries, initiating operations, and responding to UI interactions. It
  /// also includes properties and methods that facilitate the retrieval and manipulation of archive data, including
  /// sorting entries by various criteria.</remarks>
  public sealed partial class CorePage : Page
  {
    /// <summary>
    /// The extension check ignores case, and a null path gives false because each test compares the
    /// nullable result with true.
    /// </summary>
    private static bool IsFontPath(string? path) =>
      path?.EndsWith(".ttf", StringComparison.OrdinalIgnoreCase) == true ||
      path?.EndsWith(".otf", StringComparison.OrdinalIgnoreCase) == true;

    /// <summary>
    /// The display name is the last path segment after forward slashes become backslashes. When
    /// sourcePath is given it replaces both the stored path and the label: entry
    /// "Windows/Fonts/arial.ttf" with source "0|Windows/Fonts/arial.ttf" gives name "arial.ttf" and
    /// fFontPath "0|Windows/Fonts/arial.ttf".
    /// </summary>
    private static FontsEntry CreateFontEntry(string path, string? sourcePath = null) =>
      new FontsEntry
      {
        fFontName = Path.GetFileName(path.Replace('/', '\\')),
        fFontPath = sourcePath ?? path,
        SourceLabel = sourcePath ?? path
      };

    private Task<List<FontsEntry>> FindArchiveFontsAsync() =>
      FindArchiveFilesAsync(IsFontPath);

    /// <summary>
    /// Backends are tried in a fixed order and the first that applies returns. When directories is
    /// true, folder paths are listed instead of file paths, and matches is applied to every
    /// candidate path.
    /// </summary>
    private async Task<List<FontsEntry>> FindArchiveFilesAsync(
      Func<string, bool> matches, bool directories = false)
    {
      string archive = ActiveFile.Path;

      // WIM archives are scanned on a background thread, and every image is searched. Each result
      // is tagged with its image number so extraction can reopen that image.
      if (IsWimType(Path.GetExtension(archive)))
        return await Task.Run(() =>
        {
          List<FontsEntry> results = [];

          using FileStream stream = File.OpenRead(archive);
          var wim = new DiscUtils.Wim.WimFile(stream);

          for (int image = 0; image < wim.ImageCount; image++)
          {
            using var fs = wim.GetImage(image);
            IEnumerable<string> entries = (directories
              ? fs.GetDirectories("", "*", SearchOption.AllDirectories)
              : fs.GetFiles("", "*", SearchOption.AllDirectories)).Where(matches);
            foreach (string entry in entries)
              results.Add(CreateFontEntry(entry, $"{image}|{entry}"));
          }

          return results;
        });

      // The zip branch runs on the calling thread. Names are converted to backslashes and swapped
      // for their plain form from the stored name mapping before the filter runs, so matches sees
      // the readable path.
      if (UsingZip)
      {
        using var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(archive);
        return zip.Cast<ICSharpCode.SharpZipLib.Zip.ZipEntry>()
          .Where(entry => entry.IsDirectory == directories)
          .Select(entry =>
          {
            string path = entry.Name.Replace('/', '\\');
            if (IsObfuscationActive && mDeobfuscationList != null &&
                  mDeobfuscationList.TryGetValue(path, out string? plain))
              path = plain;
            return path;
          })
          .Where(matches)
          .Select(path => CreateFontEntry(path))
          .ToList();
      }

      // Keys of the ISO index are folder paths and values are file lists. Distinct, ignoring case,
      // drops a path that is listed more than once.
      if (isoFolderIndex.Count > 0)
      {
        IEnumerable<string> paths = directories
          ? isoFolderIndex.Keys
          : isoFolderIndex.Values.SelectMany(paths => paths);
        return paths
          .Where(matches)
          .Distinct(StringComparer.OrdinalIgnoreCase)
          .Select(path => CreateFontEntry(path))
          .ToList();
      }

      // Only the first detected file system on each physical volume is searched. volumeIndex still
      // advances for volumes with no detected file system, so the number stays aligned with
      // ElementAt in ExtractFontAsync.
      if (IsVMType(Path.GetExtension(archive)))
        return await Task.Run(() =>
        {
          List<FontsEntry> results = [];

          using DiscUtils.VirtualDisk disk = DiscUtils.VirtualDisk.OpenDisk(archive, FileAccess.Read);
          var vm = new DiscUtils.VolumeManager();
          vm.AddDisk(disk);

          int volumeIndex = 0;
          foreach (DiscUtils.PhysicalVolumeInfo volume in vm.GetPhysicalVolumes())
          {
            List<DiscUtils.FileSystemInfo> detected = [.. DiscUtils.FileSystemManager.DetectFileSystems(volume)];
            foreach (DiscUtils.FileSystemInfo fsInfo in detected)
            {
              using DiscUtils.DiscFileSystem fs = fsInfo.Open(volume);
              IEnumerable<string> entries = (directories
                ? fs.GetDirectories("", "*", SearchOption.AllDirectories)
                : fs.GetFiles("", "*", SearchOption.AllDirectories)).Where(matches);
              foreach (string entry in entries)
                results.Add(CreateFontEntry(entry, $"{volumeIndex}|{entry}"));
              break;
            }
            volumeIndex++;
          }

          return results;
        });

      // This fallback uses the generic entry list and prefers the full file name over the short
      // one when building the entry.
      return [.. GetFindInArchiveEntries()
        .Where(entry => entry.IsDirectory == directories && matches(entry.Filename))
        .Select(entry => CreateFontEntry(entry.FileFullFileName ?? entry.Filename))];
    }

    /// <summary>
    /// Dispatch mirrors FindArchiveFilesAsync, but WIM and virtual-disk sources are checked first,
    /// because their fFontPath carries the "index|entry" prefix instead of a plain archive path.
    /// </summary>
    private async Task ExtractFontAsync(
      FontsEntry font, string? password, string destination)
    {
      string archive = ActiveFile.Path;
      string extension = Path.GetExtension(archive);

      if (IsWimType(extension) || IsVMType(extension))
      {
        await Task.Run(() =>
        {
          // The split uses the first '|': "2|Fonts\a.ttf" gives index 2 and entry "Fonts\a.ttf",
          // and any later '|' stays part of the entry.
          int split = font.fFontPath.IndexOf('|');
          int index = int.Parse(font.fFontPath[..split], CultureInfo.InvariantCulture);
          string entry = font.fFontPath[(split + 1)..];

          if (IsWimType(extension))
          {
            using FileStream stream = File.OpenRead(archive);
            var wim = new DiscUtils.Wim.WimFile(stream);
            using var fs = wim.GetImage(index);
            using DiscUtils.Streams.SparseStream source =
              fs.OpenFile(entry, FileMode.Open, FileAccess.Read);
            using FileStream target = File.Create(destination);
            source.CopyTo(target);
            return;
          }

          using DiscUtils.VirtualDisk disk = DiscUtils.VirtualDisk.OpenDisk(archive, FileAccess.Read);
          var vm = new DiscUtils.VolumeManager();
          vm.AddDisk(disk);
          // Volumes are enumerated again in the same order as during the search, so the stored
          // index selects the same volume.
          DiscUtils.PhysicalVolumeInfo volume = vm.GetPhysicalVolumes().ElementAt(index);
          List<DiscUtils.FileSystemInfo> detected = [.. DiscUtils.FileSystemManager.DetectFileSystems(volume)];
          // Like the search, only the first detected file system is opened. The exception is
          // reached only when no file system is detected on the volume.
          foreach (DiscUtils.FileSystemInfo fsInfo in detected)
          {
            using DiscUtils.DiscFileSystem fs = fsInfo.Open(volume);
            using DiscUtils.Streams.SparseStream source =
              fs.OpenFile(entry, FileMode.Open, FileAccess.Read);
            using FileStream target = File.Create(destination);
            source.CopyTo(target);
            return;
          }

          throw new IOException(StringUtils.GetResString("localizedMessage7C051F1DE12B"));
        });
        return;
      }

      // The password is stored in szpsw before any of the remaining branches run.
      szpsw = password;
      if (UsingZip)
      {
        await Task.Run(() =>
        {
          using var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(archive);
          if (!string.IsNullOrEmpty(password))
            zip.Password = password;
          // For zip the path goes back to forward slashes. When the name mapping applies, the
          // entry name is the mapping key whose value equals fFontPath after NormalizeArchivePath,
          // and First throws if no key matches.
          string entryName = font.fFontPath.Replace('\\', '/');
          if (IsObfuscationActive && mDeobfuscationList != null)
            entryName = mDeobfuscationList.First(item =>
              NormalizeArchivePath(item.Value) == NormalizeArchivePath(font.fFontPath)).Key.Replace('\\', '/');
          ICSharpCode.SharpZipLib.Zip.ZipEntry entry = zip.GetEntry(entryName)
            ?? throw new IOException(StringUtils.GetResString("localizedMessage7DD024632570"));
          using Stream source = zip.GetInputStream(entry);
          using FileStream target = File.Create(destination);
          source.CopyTo(target);
        });
        return;
      }

      // These formats are extracted to a temporary file through ExtractFileToTemp and then copied,
      // replacing any existing file at destination.
      if (UsingTar || UsingCab || UsingIso || IsSqxType(extension) ||
          extension.Equals(".img_", StringComparison.OrdinalIgnoreCase) ||
          extension.Equals(".z", StringComparison.OrdinalIgnoreCase))
      {
        string extracted = await ExtractFileToTemp(font.fFontPath);
        if (string.IsNullOrEmpty(extracted) || !File.Exists(extracted))
          throw new IOException(StringUtils.GetResString("localizedMessage710FAC375BF0"));
        File.Copy(extracted, destination, true);
        return;
      }

      await Task.Run(() =>
      {
        // Everything else goes through 7-Zip. The entry is chosen by comparing its normalized
        // display path with fFontPath, ignoring case and skipping directories.
        SevenZipBase.SetLibraryPath(GetSevenZipLibs("--unknown--"));
        using var extractor = string.IsNullOrEmpty(password)
          ? new SevenZipExtractor(archive)
          : new SevenZipExtractor(archive, password);
        using FileStream target = File.Create(destination);
        ArchiveFileInfo entry = extractor.ArchiveFileData.FirstOrDefault(item =>
          !item.IsDirectory && NormalizeArchivePath(GetSevenZipEntryDisplayPath(item))
            .Equals(NormalizeArchivePath(font.fFontPath), StringComparison.OrdinalIgnoreCase));
        extractor.ExtractFile(entry.Index, target);
      });
    }

    /// <summary>
    /// Only the file name is compared, ignoring case, so "Disk1/SETUP.EXE" matches. A null path
    /// yields no name and returns false.
    /// </summary>
    private static bool IsSetupPath(string? path)
    {
      string name = Path.GetFileName(path?.Replace('/', '\\'));
      return new[] { "setup.exe", "install.exe", "setup.com" }
        .Contains(name, StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// A path is rejected if it is rooted, has a ".." segment, or has a colon in any segment. The
    /// resolved result must also start with the staging root plus a separator, so staging
    /// "C:\stage" accepts "sub\setup.exe" as "C:\stage\sub\setup.exe" but would not accept a
    /// sibling such as "C:\stage2".
    /// </summary>
    private static string GetInstallerStagingPath(string staging, string entry)
    {
      string root = Path.GetFullPath(staging) + Path.DirectorySeparatorChar;
      if (Path.IsPathRooted(entry) ||
          entry.Split('\\', '/').Any(part => part == ".." || part.Contains(':')))
        throw new InvalidDataException(StringUtils.GetResString("localizedMessage9F2A3434F5CA"));

      string resolved = Path.GetFullPath(Path.Combine(staging, entry));
      if (!resolved.StartsWith(root, StringComparison.OrdinalIgnoreCase))
        throw new InvalidDataException(StringUtils.GetResString("localizedMessage9F2A3434F5CA"));
      return resolved;
    }

    /// <summary>
    /// A dialog checkpoint runs before and after the bulk extraction. Percent updates go to the
    /// dialog's shell stage and the second progress sink is discarded. macOS metadata is skipped
    /// only when the archive has it and the caller did not ask to preserve it.
    /// </summary>
    internal async Task PrepareShellArchiveAsync(
      string staging, PridaRo.Dialogs.dlgExtrProgress dialog,
      string folderPath = "", bool preserveMacOsMetadata = false)
    {
      await CheckExtractionControlAsync(dialog);
      await ExtractAllFromZip(
        new CallbackProgress<int>(dialog.ReportShellStagePercent),
        new CallbackProgress<int>(_ => { }),
        dialog, staging, false,
        !preserveMacOsMetadata && HasMacOsMetadata,
        folderPath);
      await CheckExtractionControlAsync(dialog);
    }

    /// <summary>
    /// Returns false without showing anything when extraction is blocked. Otherwise it returns true
    /// only when staging and the optional commit finish and the dialog reports no cancellation.
    /// OperationCanceledException is logged as canceled and returns false. Any other exception is
    /// logged as failed and rethrown.
    /// </summary>
    internal async Task<bool> ExtractShellArchiveAsync(
      string staging, XamlRoot? hostRoot = null,
      Func<PridaRo.Dialogs.dlgExtrProgress, Task>? commit = null,
      Func<PridaRo.Dialogs.dlgExtrProgress, Task>? showProgress = null,
      Action<PridaRo.Dialogs.dlgExtrProgress>? closeProgress = null,
      string? destination = null, string folderPath = "",
      bool preserveMacOsMetadata = false)
    {
      if (IsExtractionBlockedByZipBomb || !CanExtract)
        return false;
      PridaRo.Dialogs.dlgExtrProgress dialog = new()
      {
        XamlRoot = hostRoot ?? Content.XamlRoot,
        ArcName = ActiveFile.Path,
        IsExtractionRunning = true
      };
      dialog.EnableShellProgress(commit is not null);
      dialog.DestFolder = destination ?? staging;
      dialog.InitializeOperationLog();
      // The show task is kept and awaited in finally, after Hide or closeProgress, so the method
      // does not return while the dialog's show operation is still pending.
      Task shown = showProgress?.Invoke(dialog) ?? dialog.ShowAsync().AsTask();

      try
      {
        // Yielding and waiting for the dialog to load lets it appear before the first checkpoint
        // and the extraction start.
        await Task.Yield();
        await dialog.WaitForStandaloneLoadedAsync();
        await PrepareShellArchiveAsync(staging, dialog, folderPath, preserveMacOsMetadata);
        if (commit is not null) await commit(dialog);
        await dialog.CompleteShellProgressAsync();
        await dialog.FinishOperationLogAsync("[COMPLETED]");
        return !dialog.HasCanceled;
      }
      catch (OperationCanceledException)
      {
        await dialog.FinishOperationLogAsync("[CANCELED]");
        return false;
      }
      catch (Exception dse)
      {
        await dialog.FinishOperationLogAsync("[FAILED]", dse);
        throw;
      }
      finally
      {
        dialog.IsExtractionRunning = false;
        if (closeProgress is not null) closeProgress(dialog);
        else dialog.Hide();
        await shown;
      }
    }

    /// <summary>
    /// Wraps the dialog in an ExtractionDialogInteraction and awaits its checkpoint. The shell flow
    /// calls it between stages.
    /// </summary>
    internal static Task CheckExtractionControlAsync(
      dlgExtrProgress dialog) =>
      new ExtractionDialogInteraction(dialog).CheckpointAsync();

    /// <summary>
    /// Can be called off the UI thread. The prompt is posted to the page's DispatcherQueue, and
    /// RunContinuationsAsynchronously keeps the waiting extraction code from resuming inline on the
    /// UI thread when the result is set. If the post is refused, the task faults instead of never
    /// completing.
    /// </summary>
    private Task<ZipEntryPasswordResult> AskExtractionPasswordOnUiAsync(
      PridaRo.Dialogs.dlgExtrProgress dialog, string entry,
      bool applyToAll, bool firstTry = true)
    {
      var completion = new TaskCompletionSource<ZipEntryPasswordResult>(
        TaskCreationOptions.RunContinuationsAsynchronously);
      bool posted = DispatcherQueue.TryEnqueue(async () =>
      {
        try
        {
          (string password, bool apply, bool cancelled, bool more) =
            await dialog.RequestExtractionPasswordAsync(
              entry, applyToAll, firstTry);
          // The dialog's tuple order is rearranged into the order the ZipEntryPasswordResult
          // constructor takes: apply, cancelled, password, more.
          completion.TrySetResult(new ZipEntryPasswordResult(
            apply, cancelled, password, more));
        }
        catch (Exception postEx)
        {
          completion.TrySetException(postEx);
        }
      });
      if (!posted)
        completion.TrySetException(new InvalidOperationException(
          StringUtils.GetResString("shellExtractionClosing")));
      return completion.Task;
    }
    public MainWindow mWindow { get; set; }
    public TabViewItem myTabItem { get; set; }
    public bool NeedsArchiveReload { get; private set; }

    /// <summary>
    /// Task that completes once the page has finished its initial
    /// archive load.
    /// </summary>
    public Task<bool> InitialArchiveLoad => initialArchiveLoad.Task;

    /// <summary>
    /// The show task is kept in archiveWaitTask so HideArchiveWaitDialogAsync can await the
    /// dialog's closing.
    /// </summary>
    private Task<ContentDialogResult> ShowArchiveWaitDialogAsync()
    {
      return archiveWaitTask = dWait.ShowAsync().AsTask();
    }

    /// <summary>
    /// Works when no wait dialog was shown. The field is cleared before awaiting so a repeated call
    /// does not await the same task again.
    /// </summary>
    private async Task HideArchiveWaitDialogAsync()
    {
      dWait?.Hide();
      if (archiveWaitTask is not null)
      {
        Task<ContentDialogResult> waiting = archiveWaitTask;
        archiveWaitTask = null;
        await waiting;
      }
    }

    public bool HasMacOsMetadata { get; private set; }
    public bool IgnoreMacOsMetadataOnExtract { get; set; }
    public string PageGuid { get; set; }
    public bool CanAdd { get; set; } = true;
    public bool CanExtract { get; set; } = true;
    public bool IsExtractionBlockedByZipBomb { get; private set; }
    public bool ForceReadOnlyArchive { get; set; }
    public bool IsMailboxBackupMode { get; set; }
    public string? MailboxAddress { get; set; }
    public NestedArchiveTabContext? NestedArchiveContext { get; set; }

    /// <summary>
    /// Turns off extraction, adding and dragging items out of the list, then asks the window to
    /// refresh its action buttons. Nothing shown here clears these flags again.
    /// </summary>
    public void BlockExtractionBecauseZipBomb()
    {
      IsExtractionBlockedByZipBomb = true;
      CanExtract = false;
      CanAdd = false;
      lv1.CanDragItems = false;
      mWindow?.ToggleActionButtons();
    }
    public string ArcComment { get; set; }
    public string PathFilter { get; set; }
    public string CurrentSession { get; set; }

    /// <summary>
    /// Gets a value indicating whether the collection contains any nested archives.
    /// </summary>
    public bool HasNestedArchives => nestedArchiveEntryPaths.Count > 0;
  }
}
