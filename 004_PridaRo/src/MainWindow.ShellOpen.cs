/*
 * Checks the app's databases at startup and converts an archive opened from the shell into another
 * format. ValidateDatabasesOnStartup creates missing history and MRU databases, then offers to
 * rebuild either one when a check on it fails. ProcessShellOpenRequestAsync takes one archive path
 * and asks for a target format. It then loads the archive in a new tab, extracts it into a
 * per-request workspace and collects compression settings against a placeholder file. Finally it
 * copies the result through a temporary file beside the chosen destination. The nested
 * ShellConversion carries the parcel and temporary path so the copy can run on a worker thread,
 * and every path out of the main try block deletes the workspace.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Storage;
using WinUIEx;
using PridaRo.Dialogs;
using PridaRo.Utils;

namespace PridaRo;

public sealed partial class MainWindow : WindowEx
{
    /// <summary>
    /// Missing files are created first, so the checks below always query databases that exist on
    /// disk.
    /// </summary>
    private async Task ValidateDatabasesOnStartup()
    {
        // Creates the history database if necessary
        if (!File.Exists(DbUtils.HistoryDb))
            await DbUtils.InitHistoryDb();

        // Creates MruExtrPath.Db if necessary
        if (!File.Exists(DbUtils.MruExtrPathDb))
            await DbUtils.InitMruExtrPathDb();

        // A null result from reading the MRU paths is taken as a damaged MRU database, and restore
        // mode 1 selects that case in the dialog.
        if (await DbUtils.GetMruPaths(prefs.AdvancedMruPathsLimit) == null)
        {
            // Show dlgRestoreDb
            dlgRestoreDb dlgRestoreDb = new()
            {
                XamlRoot = Content.XamlRoot,
                mRestoreMode = 1,
            };

            // Only the primary button rebuilds. The file is deleted first so that initialisation
            // starts from no file at all.
            if (await dlgRestoreDb.ShowAsync() == ContentDialogResult.Primary)
            {
                // Just to be sure
                File.Delete(DbUtils.MruExtrPathDb);
                await DbUtils.InitMruExtrPathDb();
            }
        }

        // Let's check if we need to restore the history database
        if (!await DbUtils.CheckAddDay())
        {
            // Show dlgRestoreDb
            dlgRestoreDb dlgRestoreDb = new()
            {
                XamlRoot = Content.XamlRoot,
                mRestoreMode = 2,
            };

            // Mode 2 covers the history database, prompted when CheckAddDay returns false. The
            // recreate result is discarded.
            if (await dlgRestoreDb.ShowAsync() == ContentDialogResult.Primary)
                _ = await DbUtils.RecreateHistoryDbAsync();
        }
    }

    internal async Task ProcessShellOpenRequestAsync(ShellCommandRequest request)
    {
        // Single throws unless exactly one path was passed, so multi-file requests fail here.
        string archivePath = request.Paths.Single();
        // The extension match ignores case, so "Data.ZIP" passes when ".zip" is a filter.
        // GetExtension of "a.tar.gz" yields ".gz", not ".tar.gz".
        if (!File.Exists(archivePath) ||
            !FileUtils.OpenFileFilters.Contains(
                Path.GetExtension(archivePath),
                StringComparer.OrdinalIgnoreCase))
        {
            throw new InvalidDataException(R("mainShellArchiveInvalid"));
        }

        ComboBox formatComboBox;
        // The combo box lists this array in order, and the selected index is read back into it
        // below.
        string[] formats = { ".zip", ".7z", ".cab", ".tar", ".tar.gz" };
        formatComboBox = new ComboBox
        {
            ItemsSource = formats,
            SelectedIndex = 0,
            MinWidth = 240,
        };
        ContentDialogResult formatResult = await new ContentDialog
        {
            XamlRoot = Content.XamlRoot,
            Title = R("mainConvertArchive"),
            Content = formatComboBox,
            PrimaryButtonText = R("commonContinue"),
            CloseButtonText = R("commonCancel"),
            DefaultButton = ContentDialogButton.Primary,
        }.ShowAsync();
        if (formatResult != ContentDialogResult.Primary)
            return;

        // For example, index 4 gives ".tar.gz", which becomes the placeholder's suffix.
        string targetFormat = formats[formatComboBox.SelectedIndex];
        StorageFile sourceFile = await StorageFile.GetFileFromPathAsync(archivePath);

        string session = FileUtils.CreateSessionFolder(out string pageGuid);
        CorePage conversionPage = await CreateArchiveTabAsync(
            sourceFile,
            session,
            pageGuid);
        // Returning here happens before the workspace exists, so nothing needs cleaning up.
        if (conversionPage == null)
            return;

        ToggleShowWorkPanel(true);
        tab1.SelectedItem = conversionPage.myTabItem;
        // InitPage runs only for a tab that has not loaded yet. The initial load task is then
        // awaited either way.
        if (!conversionPage.ArchiveLoaded)
            conversionPage.InitPage();

        // Stops when the load failed or the page blocks extraction as a zip bomb.
        if (!await conversionPage.InitialArchiveLoad ||
            conversionPage.IsExtractionBlockedByZipBomb)
        {
            return;
        }

        string appData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        // An "N"-format GUID is 32 hex digits without hyphens, giving each request its own
        // workspace.
        string workspace = Path.Combine(
            appData,
            "ElmeNex X",
            "ShellConversions",
            Guid.NewGuid().ToString("N"));
        string contentsFolder = Path.Combine(workspace, "contents");
        Directory.CreateDirectory(contentsFolder);

        try
        {
            var conversion = new ShellConversion();
            if (!await conversionPage.ExtractShellArchiveAsync(contentsFolder))
                return;

            // The dialog needs a StorageFile target, so an empty placeholder such as
            // "converted.7z" stands in while options are collected.
            StorageFile placeholder = await StorageFile.GetFileFromPathAsync(
                CreateShellConversionPlaceholder(
                    Path.Combine(workspace, $"converted{targetFormat}")));
            var compressionDialog = new dlgCompression
            {
                ArcFile = placeholder,
                StorageItems = await (
                    await StorageFolder.GetFolderFromPathAsync(contentsFolder)).GetItemsAsync(),
                Session = workspace,
                PageGuid = pageGuid,
                OptionsOnlyMode = true,
                ForceRelativePathStorage = true,
                DefaultZipPathStorage = Utils.ComprEnums.zipPathStorage.Relative,
            };
            await compressionDialog.ShowModalAsync(this);
            if (!compressionDialog.DoContinue)
                return;

            // The settings are overridden so entries are stored relative to the contents folder.
            // For example, contents\a\b.txt is stored as a\b.txt.
            conversion.parcel = compressionDialog.compParcel;
            conversion.parcel.cRelativeBaseFolder = contentsFolder;
            conversion.parcel.cArchiveTargetPath = string.Empty;
            conversion.parcel.cZipPathStorage = Utils.ComprEnums.zipPathStorage.Relative;
            conversion.parcel.cUseDragDropPathPolicy = false;
            // The Brutal level needs extra UPX options, and cancelling that dialog abandons the
            // conversion.
            if (conversion.parcel.cZipCompressionLevel == Utils.ComprEnums.zipComprLevel.Brutal)
            {
                var upxDialog = new dlgUpxOptions { XamlRoot = Content.XamlRoot };
                await upxDialog.ShowAsync();
                if (!upxDialog.DoContinue)
                    return;

                conversion.parcel.cUpxOptions = upxDialog.Options;
            }

            // Any existing file at the parcel's archive path is removed before compression writes
            // there.
            File.Delete(conversion.parcel.cArchive.Path);
            var progressDialog = new dlgComprProgress
            {
                XamlRoot = Content.XamlRoot,
                cParcel = conversion.parcel,
                DoObfuscation = compressionDialog.DoObfuscation,
                DoStrictObfuscation = compressionDialog.DoStrictObfuscation,
            };
            await progressDialog.ShowAsync();
            // The notification is shown before the outcome is checked, so it appears for canceled
            // and failed runs too.
            await ShowCompressionNotification(progressDialog);
            if (progressDialog.HasCanceled ||
                !progressDialog.IsCompletedSuccessfully)
            {
                return;
            }

            // Stripping the "converted" prefix turns "converted.tar.gz" into ".tar.gz" as the
            // suggested name.
            string suggestedFileName =
                conversion.parcel.cArchive.Name.Substring("converted".Length);
            StorageFile destinationFile = await PickIsoConversionDestinationAsync(
                archivePath,
                suggestedFileName,
                suggestedFileName);
            if (destinationFile == null)
                return;

            // Writing over the source archive is refused. The comparison ignores case, as Windows
            // paths do.
            if (string.Equals(
                    archivePath,
                    destinationFile.Path,
                    StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException(
                    R("mainConversionChooseDifferentFile"));
            }

            // The temporary file sits in the destination's own folder, so the move below stays on
            // one volume.
            conversion.temporary = Path.Combine(
                Path.GetDirectoryName(destinationFile.Path),
                $".zgx-{Guid.NewGuid():N}.tmp");
            try
            {
                // The copy runs on the thread pool to keep the UI free. The destination is
                // replaced only after a full copy exists.
                await Task.Run(conversion.CopyArchiveToTemporary);
                File.Move(
                    conversion.temporary,
                    destinationFile.Path,
                    overwrite: true);
            }
            finally
            {
                // The temporary file is left over only when the copy or move failed, and it is
                // removed here.
                if (File.Exists(conversion.temporary))
                    File.Delete(conversion.temporary);
            }

            ShowArchiveConversionSuccessInfoBar(
                archivePath,
                destinationFile.Path);
        }
        finally
        {
            // Runs for every return and exception inside the try block, removing the extracted
            // contents and placeholder.
            Directory.Delete(workspace, recursive: true);
        }
    }

    /// <summary>
    /// Bundles the parcel and temporary path so CopyArchiveToTemporary can be handed to Task.Run as
    /// a method group.
    /// </summary>
    private sealed class ShellConversion
    {
        public CompressionParcel parcel;
        public string temporary;

        public void CopyArchiveToTemporary()
        {
            File.Copy(parcel.cArchive.Path, temporary, overwrite: true);
        }
    }
}
