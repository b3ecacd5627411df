/*
 * Adapts the compression dialog's settings controls to the kind of archive named by ArcFile: Linux
 * packages, single-file stream formats such as BZip2, and tar archives with or without an outer
 * compressor. Most decisions are read from ArcFile's file name, with a null ArcFile treated as an
 * empty name. The tar helpers keep cbTarExternalCompression in step with the name's suffix by
 * using the TarExternalCompressionKind value as the combo index. The file also builds EntryList
 * from picked storage items, fills Linux package defaults, mirrors checkbox state into fields, and
 * sets up the 7z combos, where handlers are attached before default selections so those defaults
 * reach the handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using global::PridaRo.Dialogs;
using global::PridaRo.Utils;

namespace PridaRo.Dialogs
{
    public sealed partial class dlgCompression
    {
        /// <summary>
        /// Hides the ZIP-style options when a Linux package is being built. When the flag is false,
        /// visibilities are left as they are, so showing them again is up to whatever code set
        /// them.
        /// </summary>
        private void ApplyLinuxPackageSettingsVisibility(bool isLinuxPackage)
        {
            // Returns before touching any control when ZipSettings is null.
            if (ZipSettings is null)
                return;

            // Packages get their own header. Other archives get the generic header only if they
            // are neither CAB nor SQX, so those two formats keep whatever header they already
            // have.
            if (isLinuxPackage)
                ZipSettings.Header = StringUtils.GetResString("localizedMessageEB0C8236DDB5");
            else if (!IsCabArchive(ArcFile?.Name ?? string.Empty)
                     && !FileUtils.IsSqxType(System.IO.Path.GetExtension(ArcFile?.Name ?? string.Empty)))
                ZipSettings.Header = StringUtils.GetResString("localizedMessageC5A45CD47856");

            // These panels control format-specific archive behavior and do not apply to package creation.
            ZipCompressionModeOptions.Visibility = isLinuxPackage ? Visibility.Collapsed : ZipCompressionModeOptions.Visibility;
            ZipPathStorageOptions.Visibility = isLinuxPackage ? Visibility.Collapsed : ZipPathStorageOptions.Visibility;
            cbAddOnlyWithArchive.Visibility = isLinuxPackage ? Visibility.Collapsed : cbAddOnlyWithArchive.Visibility;
            cbResetArchiveAttribute.Visibility = isLinuxPackage ? Visibility.Collapsed : cbResetArchiveAttribute.Visibility;
            cbAddHiddenSystem.Visibility = isLinuxPackage ? Visibility.Collapsed : cbAddHiddenSystem.Visibility;
            cbComprLevelBrutal.Visibility = isLinuxPackage ? Visibility.Collapsed : cbComprLevelBrutal.Visibility;

            if (isLinuxPackage)
            {
                // Packages always use path mode index 0.
                cbComprPathMode.SelectedIndex = 0;

                // A level at index 6 is stepped down to 5, matching the hiding of
                // cbComprLevelBrutal above; lower levels are kept.
                if (cbComprLevel.SelectedIndex == 6)
                    cbComprLevel.SelectedIndex = 5;
            }
        }

        /// <summary>
        /// Does nothing when the flag is false, so controls hidden here stay hidden until other
        /// code shows them again.
        /// </summary>
        private void ApplySingleFileStreamSettingsVisibility(bool isSingleFileStreamArchive)
        {
            if (ZipSettings is null || !isSingleFileStreamArchive)
                return;

            // Upper-cased for the header: for "data.bz2" this gives ".BZ2", and TrimStart below
            // passes "BZ2" to the format string.
            string extension = System.IO.Path.GetExtension(ArcFile?.Name ?? string.Empty).ToUpperInvariant();
            bool isBZip2 = IsBZip2Archive(ArcFile?.Name ?? string.Empty);

            ZipSettings.Header = string.Format(StringUtils.GetResString("localizedMessage900CC318E062"), extension.TrimStart('.'));
            ZipCompressionModeOptions.Visibility = Visibility.Collapsed;
            ZipPathStorageOptions.Visibility = Visibility.Collapsed;
            cbComprAddSubFolders.Visibility = Visibility.Collapsed;
            cbAddOnlyWithArchive.Visibility = Visibility.Collapsed;
            cbResetArchiveAttribute.Visibility = Visibility.Collapsed;
            cbAddHiddenSystem.Visibility = Visibility.Collapsed;
            // The "none" level is offered for stream formats other than BZip2.
            cbComprLevelNone.Visibility = isBZip2 ? Visibility.Collapsed : Visibility.Visible;
            cbComprLevelBrutal.Visibility = Visibility.Collapsed;

            // For BZip2 a selection at index 0 moves to 1. Index 0 never reaches the index-6 check
            // below, so for example 0 becomes 1, and 6 becomes 5.
            if (isBZip2 && cbComprLevel.SelectedIndex == 0)
                cbComprLevel.SelectedIndex = 1;

            if (cbComprLevel.SelectedIndex == 6)
                cbComprLevel.SelectedIndex = 5;
        }

        private void ApplyTarSettingsVisibility(bool isTarArchive)
        {
            if (ZipSettings is null)
                return;

            // For non-tar archives, only the tar-specific controls are reset: combos are
            // re-enabled and the warning is closed. The header is left untouched.
            if (!isTarArchive)
            {
                TarExternalCompressionOptions.Visibility = Visibility.Collapsed;
                cbTarExternalCompression.IsEnabled = true;
                cbComprLevel.IsEnabled = true;

                if (TarCompressionWarningInfoBar is not null)
                    TarCompressionWarningInfoBar.IsOpen = false;

                return;
            }

            // Existence is checked on disk, so an archive that already exists counts even if the
            // dialog did not create it.
            bool archiveExists = ArcFile is not null && System.IO.File.Exists(ArcFile.Path);
            bool compoundExtensionLocked = HasExternallyCompressedTar(ArcFile?.Name ?? string.Empty);

            ZipSettings.Header = StringUtils.GetResString("localizedMessage85C7A7AB1FD2");
            TarExternalCompressionOptions.Visibility = Visibility.Visible;
            ZipCompressionModeOptions.Visibility = Visibility.Collapsed;
            ZipPathStorageOptions.Visibility = Visibility.Visible;

            // The selection is taken from the file name first. For example, "a.tgz" selects GZip
            // and "a.tar" selects None. The combo is then locked when the file exists, so the
            // derived kind cannot be changed for an existing archive.
            SyncTarExternalCompressionSelection();
            cbTarExternalCompression.IsEnabled = !archiveExists;
            cbComprLevel.IsEnabled = true;

            // The warning needs both a compound suffix and a non-None selection. Right after the
            // sync above, "x.tar.gz" opens it and "x.tar" leaves it closed.
            if (TarCompressionWarningInfoBar is not null)
                TarCompressionWarningInfoBar.IsOpen = compoundExtensionLocked && GetSelectedTarExternalCompression() != TarExternalCompressionKind.None;
        }

        /// <summary>
        /// Ignores selection changes raised while the dialog is still initializing.
        /// </summary>
        private void cbTarExternalCompression_SelectionChanged(object sender, Microsoft.UI.Xaml.Controls.SelectionChangedEventArgs e)
        {
            if (!isInitialized)
                return;

            bool archiveExists = ArcFile is not null && System.IO.File.Exists(ArcFile.Path);

            // For an existing archive, any user change is undone by re-deriving the kind from the
            // name, and the combo is disabled again.
            if (archiveExists)
            {
                SyncTarExternalCompressionSelection();
                cbTarExternalCompression.IsEnabled = false;

                if (TarCompressionWarningInfoBar is not null)
                    TarCompressionWarningInfoBar.IsOpen = GetSelectedTarExternalCompression() != TarExternalCompressionKind.None;

                return;
            }

            TarExternalCompressionKind selectedKind = GetSelectedTarExternalCompression();

            cbComprLevel.IsEnabled = true;

            // For a new archive the warning follows the selection alone, unlike
            // ApplyTarSettingsVisibility, which also requires a compound suffix in the name.
            if (TarCompressionWarningInfoBar is not null)
                TarCompressionWarningInfoBar.IsOpen = selectedKind != TarExternalCompressionKind.None;
        }

        /// <summary>
        /// Case-insensitive suffix test on the file name part only. It lists the same ten suffixes
        /// as GetTarExternalCompressionKind, so it returns true exactly when that method returns
        /// something other than None. Blank input returns false.
        /// </summary>
        private static bool HasExternallyCompressedTar(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return false;

            string fileName = System.IO.Path.GetFileName(path);

            return fileName.EndsWith(".tar.gz", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tgz", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tar.bz2", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tbz", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tbz2", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tar.xz", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tar.zx", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".txz", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tar.z", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".taz", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The enum's numeric value is used directly as the combo index, so the combo items must
        /// stay in the same order as TarExternalCompressionKind.
        /// </summary>
        private void SyncTarExternalCompressionSelection()
        {
            if (cbTarExternalCompression is null || ArcFile is null)
                return;

            cbTarExternalCompression.SelectedIndex = (int)GetTarExternalCompressionKind(ArcFile.Name);
        }

        /// <summary>
        /// No selection (index -1) or a missing combo is reported as None.
        /// </summary>
        private TarExternalCompressionKind GetSelectedTarExternalCompression()
        {
            if (cbTarExternalCompression is null || cbTarExternalCompression.SelectedIndex < 0)
                return TarExternalCompressionKind.None;

            return (TarExternalCompressionKind)cbTarExternalCompression.SelectedIndex;
        }

        /// <summary>
        /// Compares only the file name. For example, "backup.TGZ" gives GZip, and "x.tar.zx" gives
        /// Xz because it does not end with ".tar.z". A null path is treated as empty and gives
        /// None.
        /// </summary>
        private static TarExternalCompressionKind GetTarExternalCompressionKind(string path)
        {
            string fileName = System.IO.Path.GetFileName(path ?? string.Empty);

            if (fileName.EndsWith(".tar.gz", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tgz", StringComparison.OrdinalIgnoreCase))
                return TarExternalCompressionKind.GZip;

            if (fileName.EndsWith(".tar.bz2", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tbz", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tbz2", StringComparison.OrdinalIgnoreCase))
                return TarExternalCompressionKind.BZip2;

            if (fileName.EndsWith(".tar.z", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".taz", StringComparison.OrdinalIgnoreCase))
                return TarExternalCompressionKind.Z;

            if (fileName.EndsWith(".tar.xz", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tar.zx", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".txz", StringComparison.OrdinalIgnoreCase))
                return TarExternalCompressionKind.Xz;

            return TarExternalCompressionKind.None;
        }

        /// <summary>
        /// Strips the first listed suffix that matches. For example, "logs.tar.gz" gives "logs" and
        /// "a.tbz2" gives "a". Names with none of these suffixes lose only their last extension, so
        /// "a.zip" gives "a".
        /// </summary>
        private static string GetTarArchiveBaseName(string fileName)
        {
            string value = fileName ?? string.Empty;

            foreach (string extension in new[]
            {
                ".tar.gz", ".tgz", ".tar.bz2", ".tbz", ".tbz2",
                ".tar.z", ".taz", ".tar.xz", ".tar.zx", ".txz", ".tar"
            })
            {
                if (value.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
                    return value[..^extension.Length];
            }

            return System.IO.Path.GetFileNameWithoutExtension(value);
        }

        /// <summary>
        /// Shows and opens the info bar only for single-file stream archives. Its message is filled
        /// only when ArcFile is set.
        /// </summary>
        private void ApplySingleFileStreamNameInfoVisibility(bool isSingleFileStreamArchive)
        {
            if (SingleFileStreamNameInfoBar is null)
                return;

            SingleFileStreamNameInfoBar.Visibility = isSingleFileStreamArchive
                ? Visibility.Visible
                : Visibility.Collapsed;

            SingleFileStreamNameInfoBar.IsOpen = isSingleFileStreamArchive;

            if (!isSingleFileStreamArchive || ArcFile is null)
                return;

            // The message uses the first non-folder entry's name plus the archive extension. For
            // example, entry "report.txt" with archive "x.gz" gives "report.txt.gz". When there is
            // no file entry, it falls back to "<source file>.gz".
            string extension = System.IO.Path.GetExtension(ArcFile.Name).ToLowerInvariant();
            string sourceBaseName = EntryList?
                .Where(entry => entry is not null && !entry.aIsFolder)
                .Select(entry => entry.aItemName)
                .FirstOrDefault();
            string sourceName = string.IsNullOrWhiteSpace(sourceBaseName)
                ? "<source file>" + extension
                : sourceBaseName + extension;

            SingleFileStreamNameInfoBar.Message =
                string.Format(
                    StringUtils.GetResString("localizedMessage2FA8D9FE92FD"),
                    sourceName);
        }

        // Populate package controls with reasonable defaults from the selected package filename.
        private void ApplyLinuxPackageDefaults()
        {
            // Only runs for names recognized as Linux package types; any other name leaves the
            // fields unchanged.
            if (ArcFile is null || !FileUtils.IsLinuxPackageType(ArcFile.Name))
                return;

            // The package name comes from the file name without its last extension, normalized. It
            // also seeds the summary and description.
            string packageName = NormalizeLinuxPackageName(System.IO.Path.GetFileNameWithoutExtension(ArcFile.Name));

            tbLinuxPackageName.Text = packageName;
            tbLinuxPackageVersion.Text = "1.0.0";
            tbLinuxPackageRelease.Text = "1";
            cbLinuxPackageArchitecture.SelectedIndex = 0;
            // The maintainer defaults to the current OS user name.
            tbLinuxPackageMaintainer.Text = Environment.UserName;
            tbLinuxPackageSummary.Text = packageName;
            tbLinuxPackageDescription.Text = packageName;
            tbLinuxPackageLicense.Text = "unknown";
            tbLinuxPackageSection.Text = "utils";
            cbLinuxPackagePriority.SelectedIndex = 0;
        }

        /// <summary>
        /// Paths and folder flags are read from the storage items before Task.Run, so only plain
        /// values are used on the worker thread.
        /// </summary>
        private async Task PopulateCabConversionInputsAsync(IReadOnlyList<Windows.Storage.IStorageItem> storageItems)
        {
            var inputs = storageItems
                .Select(item => (Path: item.Path, IsFolder: item is Windows.Storage.StorageFolder))
                .ToArray();

            var entries = await Task.Run(() =>
            {
                var scannedEntries = new List<CompressionEntry>();

                foreach (var input in inputs)
                {
                    ulong totalSize = 0;
                    int itemCount = 0;
                    int subFolderCount = 0;

                    // Folders are scanned recursively: sizes and counts cover every file below
                    // them, and subFolderCount counts every nested directory.
                    if (input.IsFolder)
                    {
                        foreach (string filePath in System.IO.Directory.EnumerateFiles(input.Path, "*", System.IO.SearchOption.AllDirectories))
                        {
                            totalSize += (ulong)new System.IO.FileInfo(filePath).Length;
                            itemCount++;
                        }

                        subFolderCount = System.IO.Directory.EnumerateDirectories(input.Path, "*", System.IO.SearchOption.AllDirectories).Count();
                    }
                    else
                    {
                        totalSize = (ulong)new System.IO.FileInfo(input.Path).Length;
                        itemCount = 1;
                    }

                    // aPath holds the folder itself for folders but the parent directory for
                    // files, while aFullPath is always the picked item's path.
                    scannedEntries.Add(new CompressionEntry
                    {
                        aItemName = System.IO.Path.GetFileName(input.Path),
                        aPath = input.IsFolder ? input.Path : System.IO.Path.GetDirectoryName(input.Path),
                        aFullPath = input.Path,
                        aIsFolder = input.IsFolder,
                        aSizeOrig = totalSize,
                        aCountOrig = itemCount,
                        aSubFolderOrig = subFolderCount
                    });
                }

                return scannedEntries;
            });

            // Replaces EntryList as a whole rather than appending, then recomputes totals from the
            // new list.
            EntryList = new System.Collections.ObjectModel.ObservableCollection<CompressionEntry>(entries);
            CalcTotalSize();
        }

        private async Task<bool> PopulateStorageList(IReadOnlyList<Windows.Storage.IStorageItem> storageItems)
        {
            List<Windows.Storage.StorageFile> fList = [];
            List<Windows.Storage.StorageFolder> dList = [];

            foreach (Windows.Storage.IStorageItem item in storageItems)
            {
                // Anything that is not a file is treated as a folder. The files are added before
                // DoAddFolder.
                if (item.IsOfType(Windows.Storage.StorageItemTypes.File))
                    fList.Add(item as Windows.Storage.StorageFile);
                else
                    dList.Add(item as Windows.Storage.StorageFolder);
            }

            // Files are added before folders, and both rejection sets are merged so a single info
            // bar reports them together.
            var fileRejected = await AddStorageItemsToCompressionListAsync(fList);
            var folderRejected = await DoAddFolder(dList);

            fileRejected.Merge(folderRejected);
            ShowAddRejectionInfobar(fileRejected);

            // Options are re-evaluated after the list changes. The method returns true on every
            // path that completes.
            await UpdateCompressionOptionsState();

            return true;
        }
     
        /// <summary>
        /// Tapping the passphrase text copies it into both password boxes, reveals them, and
        /// scrolls the encryption panel to the top.
        /// </summary>
        private void txtPassphrase_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            pbPassword.PasswordRevealMode = PasswordRevealMode.Visible;
            pbConfirmPassword.PasswordRevealMode = PasswordRevealMode.Visible;
            pbPassword.Password = txtPassphrase.Text;
            pbConfirmPassword.Password = txtPassphrase.Text;
            cbPasswordReveal.IsChecked = true;
            svEncryption.ScrollToVerticalOffset(0);
        }

        private void txtPassphrase_PointerEntered(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {

        }

        private void cbObfuscation_Checked(object sender, RoutedEventArgs e)
        {
            DoObfuscation = true;
        }

        private void cbObfuscation_Unchecked(object sender, RoutedEventArgs e)
        {
            DoObfuscation = false;
        }

        private void cbStrictObfuscation_Checked(object sender, RoutedEventArgs e)
        {
            DoStrictObfuscation = true;
        }

        private void cbStrictObfuscation_Unchecked(object sender, RoutedEventArgs e)
        {
            DoStrictObfuscation = false;
        }

        /// <summary>
        /// Dictionary size items are added from the keys of ComprEnums.Get7zLzmaDictionarySizes
        /// before the handler is attached. The algorithm handler is attached before SelectedIndex
        /// is set to 1, so that default reaches the handler.
        /// </summary>
        private void Init7zipSettings()
        {
            dlgCompr7zDictSize.IsEnabled = true;
            cbStrictObfuscation.Visibility = Visibility.Collapsed;
            cbExportObfuscatedNemsList.Visibility = Visibility.Collapsed;
            var liblzma = ComprEnums.Get7zLzmaDictionarySizes();

            foreach (var item in liblzma)
            {
                var comboBoxItem = new ComboBoxItem();
                comboBoxItem.Content = item.Key;
                dlgCompr7zDictSize.Items.Add(comboBoxItem);
            }

            dlgCompr7zDictSize.SelectionChanged += dlgCompr7zDictSize_SelectionChanged;
            dlgCompr7zAlgorithm.SelectionChanged += dlgCompr7zAlgorithm_SelectionChanged;
            dlgCompr7zAlgorithm.SelectedIndex = 1;
                                               
            dlgCompr7zWordSize.SelectionChanged += dlgCompr7zWordSize_SelectionChanged;
            dlgCompr7zMemLimt.SelectionChanged += dlgCompr7zMemLimt_SelectionChanged;
            // The dictionary and word size defaults are applied after their handlers are attached.
            Set7zDictSizeDefaultByComprLevel();
            Set7zWordSizeDefaultByComprLevel();
            dlgCompr7zMaxCpuThreads.Text = "/" + Environment.ProcessorCount.ToString();
            // Item i shows i + 1, so a combo index maps to a thread count of index + 1, as read
            // back in DlgCompr7zCpuThreads_SelectionChanged.
            for (int i = 0; i < Environment.ProcessorCount; i++)
            {
                var comboBoxItem = new ComboBoxItem();
                comboBoxItem.Content = $"{i + 1}";
                dlgCompr7zCpuThreads.Items.Add(comboBoxItem);

            }
            dlgCompr7zCpuThreads.SelectionChanged += DlgCompr7zCpuThreads_SelectionChanged;
            // With one to three processors, every processor is used. With more, 8589934592 bytes
            // (8 GiB) of RAM decides the count. For example, 8 processors with less memory select
            // index 3 (4 threads); with 8 GiB or more they select index 5 (6 threads).
            if (Environment.ProcessorCount == 1)
            {
                dlgCompr7zCpuThreads.SelectedIndex = 0;
            }
            else if (Environment.ProcessorCount == 2)
            {
                dlgCompr7zCpuThreads.SelectedIndex = 1;
            }
            else if (Environment.ProcessorCount == 3)
            {
                dlgCompr7zCpuThreads.SelectedIndex = 2;
            }
            else
            {
                Microsoft.VisualBasic.Devices.ComputerInfo info = new();
                if (FileUtils.UlongToLong(info.TotalPhysicalMemory) < 8589934592L)
                    dlgCompr7zCpuThreads.SelectedIndex = (Environment.ProcessorCount / 2) - 1;
                else
                    dlgCompr7zCpuThreads.SelectedIndex = Environment.ProcessorCount - 2 - 1;
            }
            // The encryption algorithm defaults to index 3 and is enabled for 7z.
            cbComprEncryptionAlgo.SelectedIndex = 3;
            cbComprEncryptionAlgo.IsEnabled = true;
        }

        private void DlgCompr7zCpuThreads_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Converts the combo index back to a thread count before re-checking the 7z memory
            // estimate.
            mCurrentCpuThreads = dlgCompr7zCpuThreads.SelectedIndex + 1;
            Check7zMemoryConsumption();
        }
    }
}
