/*
 * Runs two backup flows from the main window. The folder backup resolves a source folder, creates
 * an empty zip in its own temp session folder, and lets the compression dialogs fill it. It then
 * copies the finished archive to a folder the user picks. The flag temporaryArchiveRetained
 * decides whether the finally block deletes that session folder. The IMAP flow collects options
 * and a save path, then runs ImapBackupService through a progress helper and reports the outcome.
 * Both flows show their result through ShowBackupMessageAsync.
 */
using System;
using System.Globalization;
using System.IO;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Storage;
using Windows.Storage.Pickers;
using PridaRo.Dialogs;
using PridaRo.Utils;
using Path = System.IO.Path;
using Task = System.Threading.Tasks.Task;

namespace PridaRo;

public sealed partial class MainWindow : WinUIEx.WindowEx
{
  private async void cmntbarButtonFolderBackup_Click(object sender, RoutedEventArgs e)
  {
    // The flag is set before the first await and cleared in finally, so a second click while a
    // backup is running does nothing.
    if (folderBackupInProgress)
      return;

    MenuFlyoutItem? selectedFolderMenuItem = sender as MenuFlyoutItem;
    if (selectedFolderMenuItem == null)
      return;

    folderBackupInProgress = true;
    string? backupSessionFolder = null;
    string? temporaryArchive = null;
    bool temporaryArchiveRetained = false;

    try
    {
      // Known tags map to shell folders. Any other tag, including a missing one, opens a folder
      // picker, and an empty result ends the handler quietly.
      string? selectedFolderPath = (selectedFolderMenuItem.Tag as string) switch
      {
        "Desktop" => Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
        "Documents" => Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
        "Pictures" => Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
        "Videos" => Environment.GetFolderPath(Environment.SpecialFolder.MyVideos),
        "Music" => Environment.GetFolderPath(Environment.SpecialFolder.MyMusic),
        "Downloads" => FileUtils.GetDownloadsPath(),
        _ => await FileUtils.PickFolderPath(PickerLocationId.Downloads, PickerViewMode.List)
      };

      var sourceFolder = selectedFolderPath;
      if (string.IsNullOrWhiteSpace(sourceFolder))
        return;

      if (!Directory.Exists(sourceFolder))
        throw new DirectoryNotFoundException(sourceFolder);

      string sourceName = MakeSafeFileName(new DirectoryInfo(sourceFolder).Name);
      // The invariant-culture timestamp keeps the stamp in fixed ASCII digits, giving names like
      // backup_<safe name>_<date>_<time>.zip.
      string archiveName = $"backup_{sourceName}_{DateTime.Now.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture)}.zip";
      // The 32-digit hex GUID gives each run its own temp folder, which finally can delete as a
      // whole.
      string sessionFolder = Path.Combine(Path.GetTempPath(), "ElmeNex-FolderBackup-" + Guid.NewGuid().ToString("N"));
      backupSessionFolder = sessionFolder;
      Directory.CreateDirectory(sessionFolder);

      temporaryArchive = Path.Combine(sessionFolder, archiveName);

      // The empty file exists only so GetFileFromPathAsync can return a StorageFile for the
      // dialog.
      using (File.Create(temporaryArchive)) { }

      var compressionDialog = new dlgCompression
      {
        ArcFile = await StorageFile.GetFileFromPathAsync(temporaryArchive),
        Session = sessionFolder,
        OptionsOnlyMode = true,
        ForceRelativePathStorage = true,
        FolderBackupMode = true
      };

      await compressionDialog.ShowModalAsync(this);

      if (!compressionDialog.DoContinue)
        return;

      var compressionParcel = compressionDialog.compParcel;
      // Whatever the dialog chose, these lines force add mode and turn off deleting the source
      // files, quitting and shutting down.
      compressionParcel.cBackupSourceFolder = sourceFolder;
      compressionParcel.cSessionFolder = sessionFolder;
      compressionParcel.cZipCompressionMode = ComprEnums.zipComprMode.Add;
      compressionParcel.cDeleteOriginalFiles = false;
      compressionParcel.cQuitElmeNex = false;
      compressionParcel.cShutdownSystem = false;

      // Only the Brutal level asks for UPX options. Cancelling that dialog ends the run, and the
      // session folder is then removed.
      if (compressionParcel.cZipCompressionLevel == ComprEnums.zipComprLevel.Brutal)
      {
        var upxDialog = new dlgUpxOptions
        {
          XamlRoot = Content.XamlRoot
        };

        await upxDialog.ShowAsync();
        if (!upxDialog.DoContinue)
          return;

        compressionParcel.cUpxOptions = upxDialog.Options;
      }

      var progressDialog = new dlgComprProgress
      {
        XamlRoot = Content.XamlRoot,
        cParcel = compressionParcel
      };

      await progressDialog.ShowAsync();
      // On failure the archive is not retained, so finally deletes the partial output.
      if (!progressDialog.IsCompletedSuccessfully)
      {
        await ShowCompressionNotification(progressDialog);
        return;
      }

      // From here on, a cancelled destination pick or a failed copy keeps the finished archive,
      // and the error message names its path.
      temporaryArchiveRetained = true;

      var destinationFolder = await new Microsoft.Windows.Storage.Pickers.FolderPicker(AppWindow.Id)
      {
        CommitButtonText = R("folderBackupSelectDestination")
      }.PickSingleFolderAsync();

      string? destinationFolderPath = destinationFolder?.Path;

      string completionMessage;
      if (string.IsNullOrWhiteSpace(destinationFolderPath))
      {
        completionMessage = RF("folderBackupRetainedMessage", temporaryArchive);
      }
      else
      {
        string destinationArchive = Path.Combine(destinationFolderPath, archiveName);

        // If the user picks the session folder itself, no copy is made and the archive stays
        // retained, so finally does not delete it. With overwrite false, an existing file of the
        // same name throws an IOException, which reaches the catch with the archive still kept.
        if (!string.Equals(destinationArchive, temporaryArchive, StringComparison.OrdinalIgnoreCase))
        {
          await Task.Run(() => File.Copy(temporaryArchive, destinationArchive, overwrite: false));
          // The copy succeeded, so finally can remove the temp original.
          temporaryArchiveRetained = false;
        }

        completionMessage = RF("folderBackupCompletedMessage", destinationArchive);
      }

      string completionTitle = R("folderBackupCompletedTitle");

      GetWindowThreadProcessId(GetForegroundWindow(), out uint foregroundProcessId);
      // A toast is shown only when the foreground window belongs to another process. Clicking it
      // queues a restore of this window on the UI dispatcher.
      bool applicationWindowHasFocus = (int)foregroundProcessId == Environment.ProcessId;

      if (!applicationWindowHasFocus)
      {
        DesktopToastHelper.TryShowToast(
          completionTitle,
          completionMessage,
          () => DispatcherQueue.TryEnqueue(RestoreMainWindowToForeground),
          "compression-completed",
          "compression");
      }

      await ShowBackupMessageAsync(completionTitle, completionMessage);
    }
    catch (Exception ex)
    {
      string message = temporaryArchiveRetained
        ? RF("folderBackupSaveFailedMessage", ex.Message, temporaryArchive!)
        : ex.Message;
      await ShowBackupMessageAsync(R("folderBackupFailedTitle"), message);
    }
    finally
    {
      folderBackupInProgress = false;
      // Cleanup also runs on the early returns. IO and access errors are ignored so that a cleanup
      // failure never replaces the message already shown.
      if (!temporaryArchiveRetained && backupSessionFolder is not null)
      {
        try { Directory.Delete(backupSessionFolder, recursive: true); }
        catch (IOException) { }
        catch (UnauthorizedAccessException) { }
      }
    }
  }

  private async void MenuFlyoutxMailPackProfiles_Click(object? sender, RoutedEventArgs e)
  {
    var optionsDialog = new dlgImapBackup();
    // Cancelling the dialog or getting no options ends the flow before any file is picked.
    if (!await optionsDialog.ShowModalAsync(this) || optionsDialog.Options == null)
      return;

    var options = optionsDialog.Options;

    var picker = WinUIEx.WindowExtensions.CreateSaveFilePicker(this);
    picker.DefaultFileExtension = ".zip";
    picker.SuggestedStartLocation = Windows.Storage.Pickers.PickerLocationId.DocumentsLibrary;
    picker.SuggestedFileName = $"IMAP_{MakeSafeFileName(options.UserName)}_{DateTime.Now:yyyyMMdd_HHmm}.zip";
    picker.FileTypeChoices.Add(R("imapBackupFileTypeChoice"),
    [
      ".zip"
    ]);

    var destination = await picker.PickSaveFileAsync();
    if (destination == null)
      return;

    try
    {
      // A false result ends the flow without any message.
      var backupStarted = await RunProfileBackupWithProgressAsync(
        R("imapBackupCreatingProgressTitle"),
        R("imapBackupApplicationName"),
        async (progress) =>
        {
          // Nothing follows this await inside the delegate, so resuming off the UI thread touches
          // no UI.
          await ImapBackupService.CreateBackupAsync(options, destination.Path, progress)
                         .ConfigureAwait(false);
        });

      if (!backupStarted)
      {
        return;
      }

      await ShowBackupMessageAsync(
        R("imapBackupCompletedTitle"),
        RF("imapBackupSavedMessage", options.UserName, destination.Path));
    }
    catch (OperationCanceledException)
    {
    }
    catch (Exception ex)
    {
      // Cancellation is swallowed by the catch above and shows nothing. Any other exception is
      // shown with its message.
      await ShowBackupMessageAsync(
        R("imapBackupFailedTitle"),
        ex.Message);
    }
  }
}
