/*
 * Runs a setup program found inside the open archive. A click first shows an optional warning
 * dialog and asks the user to pick a setup file when there are several. It then extracts that
 * setup and its companion files into a fresh staging folder and checks that they all arrived.
 * Finally it runs the setup and reports progress and errors in the info bar. The installerRunning
 * flag, the archive-operation bracket on MainWindow and the disabled buttons are all set before
 * the first await, and a finally block undoes all of them however the method exits.
 */
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using PridaRo.Dialogs;
using PridaRo.Utils;

namespace PridaRo
{
    public sealed partial class CorePage : Microsoft.UI.Xaml.Controls.Page
    {
        #region Installer execution

        private async void btnInstallSetup_Click(object sender, RoutedEventArgs e)
        {
            // This return happens before any state is changed, so it needs no cleanup; every later
            // return sits inside the try and passes through the finally.
            if (installerRunning || IsExtractionBlockedByZipBomb || !CanExtract) return;

            // Setting the flag before the first await makes a second click during any of the
            // dialogs below return at the guard above.
            installerRunning = true;
            MainWindow.BeginArchiveOperation();
            btnInstallSetup.IsEnabled = sbOverflowInstallSetupItem.IsEnabled = false;

            // Scratch folder for this install. It is removed again once the
            // installer has finished.
            string staging = null;
            try
            {
                try
                {
                    // If installer warning is active
                    if (prefs.ShowInstallerWarning)
                    {

                        CheckBox cbsi = new CheckBox() { Content = StringUtils.GetResString("localizedMessageEC61B6E31D8D") };
                        StackPanel stack = new StackPanel
                        {
                            Orientation = Orientation.Horizontal,
                            Spacing = 12,
                        };
                        stack.Children.Add(new Image
                        {
                            Source = (Microsoft.UI.Xaml.Media.ImageSource)Microsoft.UI.Xaml.Application.Current.Resources["GifWarning"],
                            Width = 40,
                            Height = 40,
                            VerticalAlignment = VerticalAlignment.Center
                        });
                        stack.Children.Add(new TextBlock { Text = StringUtils.GetResString("localizedMessage5D9D5C622DDE"), VerticalAlignment = VerticalAlignment.Center });
                        StackPanel bPan = new StackPanel()
                        {
                            Spacing = 16,
                            MaxWidth = NarrowStatusBarWidth
                        };
                        bPan.Children.Add(new TextBlock { Text = StringUtils.GetResString("localizedMessageEE43B18B7146"), TextWrapping = TextWrapping.WrapWholeWords });
                        bPan.Children.Add(cbsi);
                        ContentDialogResult result =
                                await new ContentDialog
                                {
                                    XamlRoot = this.Content.XamlRoot,
                                    Title = stack,
                                    Content = bPan,
                                    CloseButtonText = StringUtils.GetResString("localizedMessage7DE15850EA01"), // Cancel
                                    PrimaryButtonText = StringUtils.GetResString("localizedMessage8B74184C6B2D"), // Confirm
                                    DefaultButton = ContentDialogButton.Close
                                }.ShowAsync();
                        // The opt-out is saved even when the user then cancels, so the warning
                        // stays off for later clicks.
                        if (cbsi.IsChecked == true)
                        {
                            prefs.ShowInstallerWarning = false;
                        }

                        if (result != ContentDialogResult.Primary)
                            return;
                    }

                    // Sorting by path with an ordinal, case-insensitive comparer fixes which entry
                    // is the default at index 0. The selection list below is built from this same
                    // order, so its SelectedIndex maps straight back into setupFiles.
                    var setupFiles = (await FindArchiveFilesAsync(IsSetupPath))
                        .OrderBy(file => file.fFontPath, StringComparer.OrdinalIgnoreCase)
                        .ToList();
                    if (setupFiles.Count == 0)
                        return;

                    FontsEntry selectedSetup = setupFiles[0];
                    if (setupFiles.Count > 1)
                    {
                        ListView choices = new ListView
                        {
                            ItemsSource = setupFiles.Select(file => file.fFontPath).ToList(),
                            SelectionMode = ListViewSelectionMode.Single,
                            MaxHeight = 360,
                            MinWidth = 360
                        };
                        ContentDialog choose = new ContentDialog
                        {
                            XamlRoot = this.Content.XamlRoot,
                            Title = StringUtils.GetResString("localizedMessage3C4C811EBD71"),
                            Content = choices,
                            PrimaryButtonText = StringUtils.GetResString("localizedMessage8B74184C6B2D"),
                            CloseButtonText = StringUtils.GetResString("localizedMessage7DE15850EA01"),
                            DefaultButton = ContentDialogButton.Close,
                            IsPrimaryButtonEnabled = false
                        };
                        // Primary stays disabled until a row is picked, so SelectedIndex below is
                        // never -1 when the dialog returns Primary.
                        choices.SelectionChanged += (_, __) => choose.IsPrimaryButtonEnabled = choices.SelectedIndex >= 0;
                        if (await choose.ShowAsync() != ContentDialogResult.Primary)
                            return;
                        selectedSetup = setupFiles[choices.SelectedIndex];
                    }

                    // Separators are normalised to backslashes so the prefix split and the folder
                    // comparisons below compare like with like.
                    string selectedPath = selectedSetup.fFontPath.Replace('/', '\\');
                    string sourceExtension = Path.GetExtension(ActiveFile.Path);
                    bool nestedArchive = FileUtils.IsWimType(sourceExtension) ||
                                         FileUtils.IsVMType(sourceExtension) ||
                                         IsObfuscationActive;
                    string sourcePrefix = "";
                    string installerEntryPath = selectedPath;
                    // Example: "2|\Tools\setup.exe" gives sourcePrefix "2|" and installerEntryPath
                    // "Tools\setup.exe". A plain source, or a path without '|', keeps an empty
                    // prefix, and StartsWith("") then matches every entry.
                    if (nestedArchive && selectedPath.Contains('|'))
                    {
                        // Multi-archive reports installers as
                        // archiveId|path\to\setup.exe. Strip the prefix and extract
                        // only that setup with its own companion files.
                        int separator = selectedPath.IndexOf('|');
                        sourcePrefix = selectedPath.Substring(0, separator + 1);
                        installerEntryPath = selectedPath.Substring(separator + 1).TrimStart('\\');
                    }
                    // The extraction is narrowed to the setup's own folder only when the archive
                    // holds several setups. Example: "Tools\setup.exe" gives folder "Tools". A
                    // setup at the root gives "", and an empty folder means the whole archive is
                    // extracted.
                    string folder = setupFiles.Count > 1
                        ? Path.GetDirectoryName(installerEntryPath) ?? ""
                        : "";

                    // Stage the installer in a unique folder under the
                    // application's temporary folder.
                    staging = Path.Combine(
                        FileUtils.GetZGTempFolder(),
                        "setup-" + Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(staging);
                    string installerPath = GetInstallerStagingPath(staging, installerEntryPath);

                    // Extract the selected setup together with the other files
                    // of its folder into the staging tree.
                    var allFiles = await FindArchiveFilesAsync(_ => true);
                    // These are the relative paths that must exist in staging after extraction;
                    // the check near the end compares against this list. Appending "\" to the
                    // folder keeps "Tools" from also matching "Tools2\x.dll".
                    var installedFolderFiles = allFiles
                        .Where(file => file.fFontPath.StartsWith(sourcePrefix, StringComparison.OrdinalIgnoreCase))
                        .Select(file => file.fFontPath.Substring(sourcePrefix.Length).TrimStart('\\', '/').Replace('/', '\\'))
                        .Where(path => folder.Length == 0 || path.StartsWith(folder + "\\", StringComparison.OrdinalIgnoreCase))
                        .ToList();
                    // The returned path is not kept here. Any exception GetInstallerStagingPath
                    // throws for an entry aborts the install before anything is written.
                    foreach (string filePath in installedFolderFiles)
                    {
                        GetInstallerStagingPath(staging, filePath);
                    }

                    // ZIP entry names are passed through the same staging-path mapping. TrimEnd
                    // removes the trailing separator that directory entries carry.
                    bool usingZipInput = UsingZip && !IsObfuscationActive;
                    if (usingZipInput)
                    {
                        using (ZipFile selectedSource = new ZipFile(ActiveFile.Path))
                            foreach (ZipEntry sourceEntry in selectedSource)
                                GetInstallerStagingPath(staging, sourceEntry.Name.Replace('/', '\\').TrimEnd('\\'));
                    }

                    if (nestedArchive)
                    {
                        // Empty folders must be copied explicitly when the source
                        // cannot be treated as ZIP (WIM, VHD or obfuscated data).
                        List<FontsEntry> allTreeFiles = await FindArchiveFilesAsync(_ => true, directories: true);
                        foreach (FontsEntry directory in allTreeFiles)
                        {
                            if (!directory.fFontPath.StartsWith(sourcePrefix, StringComparison.OrdinalIgnoreCase)) continue;
                            string relative = directory.fFontPath.Substring(sourcePrefix.Length).Trim('\\', '/').Replace('/', '\\');
                            if (relative.Length == 0) continue;
                            // A directory is kept when it is the chosen folder itself or lies
                            // below it; the root (empty relative path) is skipped above.
                            if (folder.Length > 0 && !relative.Equals(folder, StringComparison.OrdinalIgnoreCase) && !relative.StartsWith(folder + "\\", StringComparison.OrdinalIgnoreCase)) continue;
                            Directory.CreateDirectory(GetInstallerStagingPath(staging, relative));
                        }
                        // The password is requested only for a ZIP source with no password yet
                        // stored, and only if at least one entry is encrypted. Cancelling returns
                        // through the finally, which removes the staging folder.
                        if (UsingZip && string.IsNullOrEmpty(szpsw))
                        {
                            using (ZipFile encryptionCheck = new ZipFile(ActiveFile.Path))
                            {
                                if (encryptionCheck.Cast<ZipEntry>().Any(entry => entry.IsCrypted))
                                {
                                    dlgAskPassword dAsk = new dlgAskPassword
                                    {
                                        XamlRoot = this.Content.XamlRoot,
                                        FirstTry = true,
                                        aFile = ActiveFile.Path,
                                    };
                                    await dAsk.ShowAsync();
                                    if (dAsk.dCancel)
                                        return;
                                    szpsw = dAsk.dPassword;
                                }
                            }
                        }

                        // The progress dialog is shown without awaiting its result. The code waits
                        // for its Loaded event so that the Hide call below runs only after the
                        // dialog is on screen.
                        ProgressBar nestedProgress = new ProgressBar { IsIndeterminate = true, MinWidth = 360 };
                        ContentDialog nestedProgressDialog = new ContentDialog { XamlRoot = Content.XamlRoot, Title = StringUtils.GetResString("localizedMessage35A1FDC3D9C1"), Content = nestedProgress };
                        TaskCompletionSource<bool> nestedLoaded = new TaskCompletionSource<bool>();
                        RoutedEventHandler handleNestedLoaded = (_, __) => nestedLoaded.TrySetResult(true);
                        nestedProgressDialog.Loaded += handleNestedLoaded;
                        Task nestedProgressTask = ShowInstallerProgressAsync(nestedProgressDialog);
                        await nestedLoaded.Task;
                        // The failure is held rather than thrown at once, so the dialog is always
                        // hidden and its show task awaited before the error travels on.
                        Exception nestedFailure = null;
                        try
                        {
                            foreach (FontsEntry sourceEntry in allFiles)
                            {
                                if (!sourceEntry.fFontPath.StartsWith(sourcePrefix, StringComparison.OrdinalIgnoreCase)) continue;
                                // Each entry is made relative in the same way as
                                // installedFolderFiles, so the destination matches the path the
                                // verification step checks.
                                string relative = sourceEntry.fFontPath.Substring(sourcePrefix.Length).TrimStart('\\', '/').Replace('/', '\\');
                                if (folder.Length > 0 && !relative.StartsWith(folder + "\\", StringComparison.OrdinalIgnoreCase)) continue;
                                string destination = GetInstallerStagingPath(staging, relative);
                                Directory.CreateDirectory(Path.GetDirectoryName(destination));
                                await ExtractFontAsync(sourceEntry, szpsw, destination);
                            }
                        }
                        catch (Exception entryRunnerException) { nestedFailure = entryRunnerException; }
                        nestedProgressDialog.Hide();
                        await nestedProgressTask;
                        // ExceptionDispatchInfo rethrows the original exception with its original
                        // stack trace; the outer catch shows its message.
                        if (nestedFailure != null) ExceptionDispatchInfo.Capture(nestedFailure).Throw();
                    }
                    else
                    {
                        // A false result ends the install quietly, with no error bar; the finally
                        // still removes the staging folder.
                        if (!await ExtractShellArchiveAsync(staging, folderPath: folder))
                            return;
                    }

                    // Any companion file that failed to appear stops the install before the setup
                    // is run.
                    if (installedFolderFiles.Any(filePath => !File.Exists(GetInstallerStagingPath(staging, filePath))))
                        throw new IOException(StringUtils.GetResString("localizedMessage28EFD07A9EEC"));
                    // The zip-bomb flag is checked after extraction as well as at the start, and
                    // the setup program itself must exist before it is started.
                    if (IsExtractionBlockedByZipBomb || !File.Exists(installerPath))
                        throw new IOException(StringUtils.GetResString("localizedMessage7AE9DB6DA04B"));

                    ShowInfoBar(StringUtils.GetResString("localizedMessageB2EA80356E51"),
                        StringUtils.GetResString("localizedMessage8DE3DD406E24"),
                        InfoBarSeverity.Informational, true, "", "");
                    // The call is awaited, so the info bar after it appears only once RunAsync
                    // completes.
                    await InstallerProcess.RunAsync(installerPath);
                    ShowInfoBar(StringUtils.GetResString("localizedMessageB2EA80356E51"),
                        StringUtils.GetResString("localizedMessage534E492E8F9D"),
                        InfoBarSeverity.Informational, true, "", "");
                }
                catch (Exception ex)
                {
                    // Every failure in the inner try ends here, including the rethrown extraction
                    // error and the IOExceptions above; it is shown as an error bar and the
                    // finally still runs.
                    ShowInfoBar(StringUtils.GetResString("localizedMessageB2EA80356E51"),
                        ex.Message, InfoBarSeverity.Error, true, "", "");
                }
            }
            finally
            {
                // Remove the staging folder on the thread pool. Failures are
                // reported and do not keep the UI state from being restored.
                if (staging != null)
                {
                    // Cleanup runs only when a staging folder name was assigned, and it runs on
                    // the thread pool. A failure there becomes a warning that names the staging
                    // path, and the UI state below is restored either way.
                    try { await Task.Run(CleanupPendingExtractionsRoot); }
                    catch (Exception cleanupException)
                    {
                        ShowInfoBar(StringUtils.GetResString("localizedMessageB78D3A30380C"),
                            string.Format(StringUtils.GetResString("localizedMessage29247A69E8FE"),
                                          staging, cleanupException.Message),
                            InfoBarSeverity.Warning, true, "", "");
                    }
                }

                // These three lines mirror the setup at the top of the method, so the next click
                // is accepted once this install has fully finished.
                MainWindow.EndArchiveOperation();
                installerRunning = false;
                btnInstallSetup.IsEnabled = sbOverflowInstallSetupItem.IsEnabled = true;
            }
        }

        #endregion

    }
}
