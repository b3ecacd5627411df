/*
 * Runs a compression-options window as a modal dialog and turns the user's choices into a
 * CompressionParcel for the caller. ShowModalAsync disables the owner window and waits on a
 * TaskCompletionSource, which the Closed handler completes. The caller then reads DoContinue and
 * compParcel. The Proceed handler first sorts the listed entries into file and folder lists, then
 * runs the format-specific checks (CAB, SQX, single-stream, Linux package). It renames the target
 * where the format requires it, maps the combo and check selections onto a new parcel, and writes
 * the optional readme and signature files. The isProceeding, isClosed and DoContinue flags are
 * shared by the Proceed and Closed handlers, so the order in which they are set decides whether
 * the caller sees a confirmed result.
 */
using SevenZip;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Vanara.PInvoke;
using WinUIEx;
using PridaRo.Utils;
using Windows.Storage;
using Windows.Storage.Pickers;

namespace PridaRo.Dialogs
{
    /// <summary>
    /// Compression options dialog. Preserves the legacy modal result contract:
    /// callers provide one or more source items, then inspect DoContinue and
    /// compParcel when ShowModalAsync returns.
    /// </summary>
    public sealed partial class dlgCompression : WindowEx
    {
        /// <summary>Selected file and folder system storage items.</summary>
        public IReadOnlyList<IStorageItem> StorageItems { get; set; }

        /// <summary>True if the user confirms compression.</summary>
        public bool DoContinue { get; set; }

        /// <summary>Target archive file selected for compression.</summary>
        public StorageFile ArcFile { get; set; }
        /// <summary>Per-compression temporary session folder passed on to the parcel.</summary>
        public string Session { get; set; }
        public string ArchiveTargetPath { get; set; } = string.Empty;
        public string? PageGuid { get; set; }

        /// <summary>Default relative/full path policy received from the calling page.</summary>
        public ComprEnums.zipPathStorage DefaultZipPathStorage { get; set; }

        /// <summary>Use legacy drag-and-drop path policy.</summary>
        public bool UseDragDropPathPolicy { get; set; }

        /// <summary>
        /// In modalità di sola modifica opzioni della pagina/archivio corrente.
        /// In questo caso la UI parte dallo stato compParcel già presente e non deve
        /// provare a riallineare i percorsi di origine appena aperti.
        /// </summary>
        public bool OptionsOnlyMode { get; set; }
        public bool FolderBackupMode { get; set; }
        public bool ForceRelativePathStorage { get; set; }
        public bool ForceZipArchiveAttributeReset { get; set; }
        public bool DoObfuscation { get; set; }
        public bool DoStrictObfuscation { get; set; }
        public bool DoExportObfuscatedFilesList { get; set; }
        /// <summary>
        /// Stays null until the Proceed handler runs, which always assigns a fresh parcel,
        /// replacing any parcel set by the caller, before any validation can fail.
        /// </summary>
        public CompressionParcel compParcel { get; set; } = null;
        public PrefUtilsIni prefs = new PrefUtilsIni();
        // Dichiarazione pseudovariabile
        public string mCurrentDictSizeStr = "8m";
        public double mCurrentMemCap = 80;

        /// <summary>
        /// Starts true, so Proceed clicks are ignored until this flag is cleared.
        /// </summary>
        private bool isPreparingInputs = true;

        public dlgCompression()
        {
            InitializeComponent();
            // The icon is resolved relative to the application's base directory, so the Assets
            // folder must ship beside the executable.
            this.AppWindow.SetIcon(Path.Combine(AppContext.BaseDirectory, "Assets", "zgxlogo.ico"));
            Closed += DlgCompression_Closed;

            // Both arrays hold nine localized unit names in ascending order, from bytes through
            // yottabytes. The first array uses the plural resource keys; the second uses the
            // singular keys.
            sSuffixes = [StringUtils.GetResString("commonBytesPlural"),
                   StringUtils.GetResString("commonKBPlural"),
                   StringUtils.GetResString("commonMBPlural"),
                   StringUtils.GetResString("commonGBPlural"),
                   StringUtils.GetResString("commonTBPlural"),
                   StringUtils.GetResString("commonPBPlural"),
                   StringUtils.GetResString("commonEBPlural"),
                   StringUtils.GetResString("commonZBPlural"),
                   StringUtils.GetResString("commonYBPlural")];

            pSuffixes = [StringUtils.GetResString("commonBytesSingular"),
                   StringUtils.GetResString("commonKBSingular"),
                   StringUtils.GetResString("commonMBSingular"),
                   StringUtils.GetResString("commonGBSingular"),
                   StringUtils.GetResString("commonTBSingular"),
                   StringUtils.GetResString("commonPBSingular"),
                   StringUtils.GetResString("commonEBSingular"),
                   StringUtils.GetResString("commonZBSingular"),
                   StringUtils.GetResString("commonYBSingular")];

        }

        /// <summary>
        /// Returns only after the window closes, because the awaited task is completed solely by
        /// the Closed handler; with no owner the dialog is shown without blocking any window.
        /// </summary>
        public async Task ShowModalAsync(Window owner = null)
        {
            // RunContinuationsAsynchronously stops TrySetResult in the Closed handler from running
            // the caller's continuation inline inside the window's close event.
            modalCompletionSource = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

            // A zero handle means no owner was attached, and every later owner enable/disable step
            // is skipped.
            var ownerHandle = ModalWindowUtils.AttachToOwner(this, owner);
            if (ownerHandle != IntPtr.Zero)
            {
                // Disabling input to the owner is what makes the dialog modal; the owner stays
                // inert until the finally block below re-enables it.
                EnableWindow(ownerHandle, false);
            }

            // The window is centred using its current Width and Height before activation, so it
            // first appears already positioned.
            this.CenterOnScreen(Width, Height);
            Activate();

            try
            {
                await modalCompletionSource.Task;
            }
            finally
            {
                // Runs however the wait ends, so the owner is never left disabled, and it also
                // gets focus back after the dialog closes.
                if (ownerHandle != IntPtr.Zero)
                {
                    EnableWindow(ownerHandle, true);
                    owner.SetForegroundWindow();
                }
            }
        }


        /// <summary>
        /// Completes the modal wait in every close path, whether the close comes from Cancel, from
        /// the Proceed handler or from the window frame.
        /// </summary>
        private void DlgCompression_Closed(object sender, WindowEventArgs args)
        {
            isClosed = true;

            // A close that arrives while Proceed is still awaiting work clears DoContinue, so the
            // caller never sees a parcel that was only partly built as a confirmed result.
            if (isProceeding)
            {
                DoContinue = false;
            }

            // The null-conditional covers a dialog closed without ever going through
            // ShowModalAsync.
            modalCompletionSource?.TrySetResult(true);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DoContinue = false;
            Close();
        }

        /// <summary>
        /// Validates the choices and builds compParcel. Any validation failure re-enables the
        /// button and leaves the dialog open, while success closes it with DoContinue true.
        /// </summary>
        private async void btnProceed_Click(object sender, RoutedEventArgs e)
        {
            // Blocks re-entry while an earlier click is still awaiting, since async void handlers
            // can overlap, and blocks clicks while the inputs are still being prepared.
            if (isProceeding || isPreparingInputs)
            {
                return;
            }
            isProceeding = true;
            btnProceed.IsEnabled = false;
            // Set optimistically; each rejection path and the catch reset it, and the finally
            // block uses it to choose between closing and refreshing the options.
            DoContinue = true;

            try
            {
                // Cleared on every attempt because a rejected earlier attempt may already have
                // filled these lists.
                files.Clear();
                folders.Clear();
                filePaths.Clear();
                folderPaths.Clear();

                // Each entry is sorted independently into an object list and a path list. For
                // example, a folder entry with a blank path but a StorageFolder goes only into
                // folders, while one with a path but no storage object goes only into folderPaths.
                foreach (var item in EntryList)
                {
                    if (item.aIsFolder)
                    {
                        if (item.aStorageItem is StorageFolder folder)
                        {
                            folders.Add(folder);
                        }
                        if (!string.IsNullOrWhiteSpace(item.aFullPath))
                        {
                            folderPaths.Add(item.aFullPath);
                        }
                    }
                    else
                    {
                        if (item.aStorageItem is StorageFile file)
                        {
                            files.Add(file);
                        }
                        if (!string.IsNullOrWhiteSpace(item.aFullPath))
                        {
                            filePaths.Add(item.aFullPath);
                        }
                    }
                }

                // Crea il parcel di compressione con i dati specifici selezionati dall'utente tramite interfaccia grafica.
                // Questi dati verranno poi passati al motore di compressione affinché esegua le operazioni secondo i desideri dell'utente.
                compParcel = new CompressionParcel();
                // A null ArcFile throws here, and the catch below reports the failure and keeps
                // the dialog open.
                bool isZip = FileUtils.IsZipType(ArcFile!.Path);
                bool isCab = IsCabArchive(ArcFile.Path);
                bool isSqx = FileUtils.IsSqxType(Path.GetExtension(ArcFile.Path));
                bool isLinuxPackage = FileUtils.IsLinuxPackageType(ArcFile.Path);
                bool isSingleFileStreamArchive = IsSingleFileStreamArchive(ArcFile.Path);
                bool isTarArchive = TarArchiveEditor.IsTarArchivePath(ArcFile.Path);

                string cabLimitMessage = string.Empty;
                // CAB validation is awaited with Cancel disabled and a busy indicator shown; the
                // finally block restores both even if validation throws.
                if (isCab)
                {
                    InputPreparationStatus.Visibility = Visibility.Visible;
                    btnCancel.IsEnabled = false;
                    try
                    {
                        cabLimitMessage = await ValidateCabLimitsAsync();
                        // The window can still be closed during the await, so the handler stops
                        // early instead of touching a closed window.
                        if (isClosed)
                        {
                            return;
                        }
                    }
                    finally
                    {
                        InputPreparationStatus.Visibility = Visibility.Collapsed;
                        btnCancel.IsEnabled = true;
                    }
                }
                // Any non-empty message from the CAB check rejects the attempt; returning inside
                // the try still runs the finally block, which resets isProceeding and refreshes
                // the options.
                if (!string.IsNullOrEmpty(cabLimitMessage))
                {
                    ShowInfoBar(
                        StringUtils.GetResString("localizedMessageDE38DC10350F"),
                        cabLimitMessage,
                        InfoBarSeverity.Error);
                    btnProceed.IsEnabled = true;
                    DoContinue = false;
                    return;
                }

                // SQX limits are checked before the volume settings, so the user sees at most one
                // SQX error per click.
                if (isSqx && !TryValidateSqxLimits(out var sqxLimitMessage))
                {
                    ShowInfoBar(
                        StringUtils.GetResString("localizedMessageB2DFF9941CF3"),
                        sqxLimitMessage,
                        InfoBarSeverity.Error);
                    btnProceed.IsEnabled = true;
                    DoContinue = false;
                    return;
                }

                if (isSqx && !TryValidateSqxVolumeSettings(out var sqxVolumeMessage))
                {
                    ShowInfoBar(
                        StringUtils.GetResString("localizedMessage3A37372BCB79"),
                        sqxVolumeMessage,
                        InfoBarSeverity.Error);
                    btnProceed.IsEnabled = true;
                    DoContinue = false;
                    return;
                }

                // Un archivo GZip/TAR.GZ/BZ2/TAR.BZ2/XZ/TAR.XZ è un archivio compresso di un singolo flusso
                // dati. Non contiene una directory entry per le cartelle e non accetta quindi una sessione
                // multi-elemento anche se il motore TAR può gestire una directory fisica.
                if (isSingleFileStreamArchive && !isTarArchive && (files.Count != 1 || folders.Count > 0))
                {
                    ShowInfoBar(
                        StringUtils.GetResString("localizedMessageE1B58FD3D630"),
                        string.Format(StringUtils.GetResString("localizedMessage16583DB5D396"), Path.GetExtension(ArcFile.Path).ToUpperInvariant()),
                        InfoBarSeverity.Error);
                    btnProceed.IsEnabled = true;
                    DoContinue = false;
                    return;
                }

                if (isSingleFileStreamArchive && !isTarArchive)
                {
                    // The target may be renamed after the single source file and its extension may
                    // change, so every format flag is recomputed from the new path.
                    await RenameSingleFileStreamArchiveToSourceAsync(files[0]);
                    // Because the scheduler target file may change its extension
                    // (.gz to .bz2/.xz), refresh all family flags before
                    // validating or balancing the options below.
                    isZip = FileUtils.IsZipType(ArcFile.Path);
                    isCab = IsCabArchive(ArcFile.Path);
                    isSqx = FileUtils.IsSqxType(Path.GetExtension(ArcFile.Path));
                    isLinuxPackage = FileUtils.IsLinuxPackageType(ArcFile.Path);
                    isSingleFileStreamArchive = IsSingleFileStreamArchive(ArcFile.Path);
                    isTarArchive = TarArchiveEditor.IsTarArchivePath(ArcFile.Path);
                }

                LinuxPackageMetadata linuxMetadata = null;
                // TryReadLinuxPackageMetadata shows its own error and switches tabs, so this path
                // only resets the state.
                if (isLinuxPackage && !TryReadLinuxPackageMetadata(out linuxMetadata))
                {
                    btnProceed.IsEnabled = true;
                    DoContinue = false;
                    return;
                }

                // Il radio "Archivio destinazione" deve riscrivere l'estensione del file
                // reale a ogni apertura/chiusura del dialog, perché l'utente può cambiare
                // altri radio o aprire un dialog figlio prima della conferma finale.
                if (isTarArchive)
                {
                    // The TAR target's extension is rewritten to match the selected compression,
                    // and the TAR flag is re-read from the new path.
                    await RenameTarArchiveForSelectedCompressionAsync();
                    isTarArchive = TarArchiveEditor.IsTarArchivePath(ArcFile.Path);
                }

                // ZIP, CAB, SQX, Linux package, single-stream and TAR targets share the generic
                // level, path and mode combos; an index with no case, such as -1, leaves the new
                // parcel's default value.
                if (isZip || isCab || isSqx || isLinuxPackage || isSingleFileStreamArchive || isTarArchive)
                {
                    switch (cbComprLevel.SelectedIndex)
                    {
                        case 0: // comprimento nessuna compressione
                            compParcel.cZipCompressionLevel = ComprEnums.zipComprLevel.None;
                            break;
                        case 1: // comprimento piu veloce
                            compParcel.cZipCompressionLevel = ComprEnums.zipComprLevel.Fastest;
                            break;
                        case 2: // comprimento normale (medio)
                            compParcel.cZipCompressionLevel = ComprEnums.zipComprLevel.Medium;
                            break;
                        case 3: // comprimento lento (più compatto)
                            compParcel.cZipCompressionLevel = ComprEnums.zipComprLevel.Slower;
                            break;
                        case 4: // comprimento buono
                            compParcel.cZipCompressionLevel = ComprEnums.zipComprLevel.Good;
                            break;
                        case 5: // migliore fra tutti
                            compParcel.cZipCompressionLevel = ComprEnums.zipComprLevel.Best;
                            break;
                        case 6: // ottimo massimo
                            // The top level maps to Insane for CAB and SQX but to Perfect for the
                            // other formats in this group.
                            compParcel.cZipCompressionLevel = isCab || isSqx ? ComprEnums.zipComprLevel.Insane : ComprEnums.zipComprLevel.Perfect;
                            break;
                    }
                    if (isZip)
                    {
                        switch (cbComprMode.SelectedIndex)
                        {
                            case 0: // solo aggiungere, non modificare i nomi delle voci presenti
                                compParcel.cZipCompressionMode = ComprEnums.zipComprMode.Add;
                                break;
                            case 1: // aggiungere file e rimuovere i file originali
                                compParcel.cZipCompressionMode = ComprEnums.zipComprMode.Move;
                                break;
                            case 2: //aggiornare voci presenti e aggiungere le nuove
                                compParcel.cZipCompressionMode = ComprEnums.zipComprMode.Update;
                                break;
                        }
                    }
                    // Single-stream targets always store no path, whatever the path combo shows.
                    if (isSingleFileStreamArchive)
                    {
                        // Gli stream singolo-file non hanno struttura interna di percorsi.
                        // Forziamo il valore atteso dai motori TAR/SharpCompress.
                        compParcel.cZipPathStorage = ComprEnums.zipPathStorage.NoPath;
                    }
                    else
                    {
                        switch (cbComprPathMode.SelectedIndex)
                        {
                            case 0: // salva percorso relativo
                                compParcel.cZipPathStorage = ComprEnums.zipPathStorage.Relative;
                                break;
                            case 1: // salva percorso completo
                                compParcel.cZipPathStorage = ComprEnums.zipPathStorage.FullPath;
                                break;
                            case 2: // non salvare percorso
                                compParcel.cZipPathStorage = ComprEnums.zipPathStorage.NoPath;
                                break;
                        }
                    }
                    if (isZip)
                    {
                        // Index 0 has no case, so the parcel keeps its default encryption value.
                        switch (cbComprEncryptionAlgo.SelectedIndex)
                        {
                            case 1: // PkZip
                                compParcel.cZipEncryptionAlgo = ComprEnums.zipEncryptionAlgo.PkZip;
                                break;
                            case 2: // Aes128
                                compParcel.cZipEncryptionAlgo = ComprEnums.zipEncryptionAlgo.AES128;
                                break;
                            case 3: // Aes256
                                compParcel.cZipEncryptionAlgo = ComprEnums.zipEncryptionAlgo.AES256;
                                break;
                        }
                    }
                }
                else if (FileUtils.Is7zType(ArcFile.Path) && !isSingleFileStreamArchive)
                {
                    switch (dlgCompr7zAlgorithm.SelectedIndex)
                    {
                        case 0: // LZMA
                            compParcel.c7zCompressionMethod = CompressionMethod.Lzma;
                            break;
                        case 1: // LZMA2
                            compParcel.c7zCompressionMethod = CompressionMethod.Lzma2;
                            break;
                        case 2: // PPMd
                            compParcel.c7zCompressionMethod = CompressionMethod.Ppmd;
                            break;
                        case 3: // BZip2
                            compParcel.c7zCompressionMethod = CompressionMethod.BZip2;
                            break;
                    }
                    // The labels are shifted by one step against the library enum: the second
                    // entry maps to Low, and the fourth maps to Normal rather than Maximum.
                    switch (dlgCompr7zComprLevel.SelectedIndex)
                    {
                        case 0: // None
                            compParcel.c7zCompressionLevel = CompressionLevel.None;
                            break;
                        case 1: // Fast
                            compParcel.c7zCompressionLevel = CompressionLevel.Low;
                            break;
                        case 2: // Normal
                            compParcel.c7zCompressionLevel = CompressionLevel.Fast;
                            break;
                        case 3: // Maximum
                            compParcel.c7zCompressionLevel = CompressionLevel.Normal;
                            break;
                        case 4: // Ultra - Normal
                            compParcel.c7zCompressionLevel = CompressionLevel.High;
                            break;
                        case 5: // Ultra - Maximum
                            compParcel.c7zCompressionLevel = CompressionLevel.Ultra;
                            break;
                    }
                    // Thread count, dictionary size and word size come from the fields kept in
                    // step with the 7z options, not from the controls directly.
                    compParcel.c7zCpuThreads = mCurrentCpuThreads;
                    compParcel.c7zDictionarySize = mCurrentDictSizeStr;
                    compParcel.c7zWordSize = mCurrentWordSize;
                    compParcel.c7zSolidBlock = dlgCompr7zSolidCompression.IsChecked.GetValueOrDefault();
                    compParcel.c7zPreserveFileAttributes = dlgCompr7zPreserveFileAttributes.IsChecked.GetValueOrDefault();
                    compParcel.c7zResetArchiveAttribute = dlgCompr7zResetArchiveAttribute.IsChecked.GetValueOrDefault();
                    // The "Paths" combo lists relative paths, no paths and full paths.
                    compParcel.cZipPathStorage = dlgCompr7zDirStructure.SelectedIndex switch
                    {
                        1 => ComprEnums.zipPathStorage.NoPath,
                        2 => ComprEnums.zipPathStorage.FullPath,
                        _ => ComprEnums.zipPathStorage.Relative
                    };
                }
                // From here the fields are filled for every format, including targets that matched
                // neither branch above.
                compParcel.cArchive = ArcFile;
                compParcel.cArchivePath = ArcFile?.Path ?? string.Empty;
                compParcel.cSessionFolder = Session;
                compParcel.cPageGuid = PageGuid;
                compParcel.cArchiveTargetPath = ArchiveTargetPath;
                // Volume size is taken only for SQX targets and is zero otherwise.
                compParcel.cSqxVolumeSize = (ulong)(isSqx ? (long)GetSelectedSqxVolumeSize() : 0L);
                compParcel.cSqxSolidCompression = isSqx && cbSqxSolidCompression.IsChecked.GetValueOrDefault();
                // CAB and non-TAR single-stream targets always get an empty password, whatever was
                // typed.
                compParcel.cPassword = isCab || (isSingleFileStreamArchive && !isTarArchive) ? string.Empty : pbPassword.Password;
                // Password use needs a supported format, an encryption choice other than index 0
                // in the ZIP combo, and UsePassword all at once.
                compParcel.cUsePassword = !isCab && !isLinuxPackage && !isSingleFileStreamArchive && !isTarArchive && cbComprEncryptionAlgo.SelectedIndex > 0 && UsePassword;
                compParcel.cFiles = files;
                compParcel.cFolders = folders;
                compParcel.cFilePaths = filePaths;
                compParcel.cFolderPaths = folderPaths;
                compParcel.cTotalFolders = TotalArcFolders;
                compParcel.cTotalFiles = TotalArcFiles;
                compParcel.cTotalArcSize = TotalArcSize;
                // Nullable.Value throws when a check box is indeterminate; that exception lands in
                // the catch below.
                compParcel.cZipAddSubfolders = cbComprAddSubFolders.IsChecked!.Value;
                // These ZIP-only options are forced off for CAB, SQX, Linux package, single-stream
                // and TAR targets; archive-attribute reset can also be forced by
                // ForceZipArchiveAttributeReset.
                compParcel.cZipAddOnlyWithArchive = !isCab && !isSqx && !isLinuxPackage && !isSingleFileStreamArchive && !isTarArchive && cbAddOnlyWithArchive.IsChecked!.Value;
                compParcel.cZipResetArchive = !isCab && !isSqx && !isLinuxPackage && !isSingleFileStreamArchive && !isTarArchive && (ForceZipArchiveAttributeReset || cbResetArchiveAttribute.IsChecked.GetValueOrDefault());
                compParcel.cZipAddHiddenSystem = !isCab && !isSqx && !isLinuxPackage && !isSingleFileStreamArchive && !isTarArchive && cbAddHiddenSystem.IsChecked!.Value;
                compParcel.cDeleteOriginalFiles = dlgComprCbDeleteOriginalFiles.IsChecked!.Value;
                compParcel.cQuitElmeNex = dlgComprCbQuitZg.IsChecked!.Value;
                compParcel.cShutdownSystem = dlgComprCbShutdownSystem.IsChecked!.Value;
                compParcel.cLogCompression = dlgComprCbLogCompression.IsChecked!.Value;
                compParcel.cExportListFiles = dlgComprCbExportListFiles.IsChecked!.Value;
                compParcel.cDoObfuscation = !FolderBackupMode && ArchiveObfuscation.IsSupported(ArcFile?.Path) && DoObfuscation;
                DoExportObfuscatedFilesList = cbExportObfuscatedNemsList.IsChecked == true;
                compParcel.cExportObfuscatedNames = DoExportObfuscatedFilesList;
                compParcel.cUseDragDropPathPolicy = UseDragDropPathPolicy;
                if (isLinuxPackage)
                {
                    compParcel.cLinuxPackageMetadata = linuxMetadata;
                }

                // A readme is written only when the box has text and the format supports extra
                // entries; TAR targets still qualify here.
                if (!isCab && !isSqx && !isLinuxPackage && !isSingleFileStreamArchive && tbReadMe.Text != string.Empty)
                {
                    compParcel.cZipReadmePath = await WriteReadMeToTemp();
                }
                if (!isCab && !isSqx && !isLinuxPackage && !isSingleFileStreamArchive && rgbNoSign.IsChecked != true)
                {
                    // The ZG signature takes precedence over the vCard; if neither radio is
                    // checked the file is null, so cZipSignPath becomes null.
                    ZgSignJsonFile = rgbZgSign.IsChecked == true ? await CreateSignAsync() : rgbVcfSign.IsChecked == true ? await CreateVcardStorageFileAsync() : null;
                    compParcel.cZipSignPath = ZgSignJsonFile?.Path;
                }     
            }
            catch (Exception ex)
            {
                // Any failure while building the parcel cancels the result and shows the exception
                // message, leaving the dialog open for another try.
                DoContinue = false;
                ShowInfoBar(StringUtils.GetResString("dlgComprProgressErrorTitle"), ex.Message, InfoBarSeverity.Error);
                return;
            }
            finally
            {
                // isProceeding is cleared before Close, so the Closed handler it triggers does not
                // reset DoContinue back to false.
                isProceeding = false;
                if (DoContinue && !isClosed)
                {
                    Close();
                }
                else if (!isClosed)
                {
                    // After a rejection, the option controls are recomputed, because the target
                    // may already have been renamed.
                    await UpdateCompressionOptionsState();
                }
            }
        }

        /// <summary>
        /// Reads the Linux package fields into metadata, trimming text and defaulting License to
        /// "unknown" and Section to "utils". It returns false after showing an error and selecting
        /// the Linux tab when a required field is blank or the name is invalid.
        /// </summary>
        private bool TryReadLinuxPackageMetadata(out LinuxPackageMetadata metadata)
        {
            metadata = new LinuxPackageMetadata
            {
                PackageName = NormalizeLinuxPackageName(tbLinuxPackageName.Text),
                Version = tbLinuxPackageVersion.Text?.Trim(),
                Release = tbLinuxPackageRelease.Text?.Trim(),
                Architecture = GetComboBoxText(cbLinuxPackageArchitecture),
                Maintainer = tbLinuxPackageMaintainer.Text?.Trim(),
                Summary = tbLinuxPackageSummary.Text?.Trim(),
                Description = tbLinuxPackageDescription.Text?.Trim(),
                License = string.IsNullOrWhiteSpace(tbLinuxPackageLicense.Text) ? "unknown" : tbLinuxPackageLicense.Text.Trim(),
                Section = string.IsNullOrWhiteSpace(tbLinuxPackageSection.Text) ? "utils" : tbLinuxPackageSection.Text.Trim(),
                Priority = GetComboBoxText(cbLinuxPackagePriority),
                Homepage = tbLinuxPackageHomepage.Text?.Trim()
            };

            if (string.IsNullOrWhiteSpace(metadata.PackageName) || string.IsNullOrWhiteSpace(metadata.Version) || string.IsNullOrWhiteSpace(metadata.Architecture) || string.IsNullOrWhiteSpace(metadata.Maintainer) || string.IsNullOrWhiteSpace(metadata.Description))
            {
                ShowInfoBar(StringUtils.GetResString("localizedMessage1131F4EAB2D7"), StringUtils.GetResString("localizedMessage6EA04C4AB6ED"), InfoBarSeverity.Error);
                CompressionTabs.SelectedItem = LinuxPackageSettings;
                return false;
            }

            // The name must start with a lowercase letter or digit. For example, "+tool" survives
            // normalization, because only dashes and dots are trimmed, but it fails here.
            if (!System.Text.RegularExpressions.Regex.IsMatch(metadata.PackageName, "^[a-z0-9][a-z0-9+.-]*$"))
            {
                ShowInfoBar(StringUtils.GetResString("localizedMessage1131F4EAB2D7"), StringUtils.GetResString("localizedMessageFEA9361489EA"), InfoBarSeverity.Error);
                CompressionTabs.SelectedItem = LinuxPackageSettings;
                return false;
            }

            if (string.IsNullOrWhiteSpace(metadata.Summary))
            {
                // A blank summary falls back to the description's first line. For example, "Fast
                // tool\r\nMore text" gives "Fast tool"; CRLF is folded to LF first so no trailing
                // carriage return remains.
                metadata.Summary = metadata.Description.Replace("\r\n", "\n").Split('\n')[0];
            }

            return true;
        }

        /// <summary>
        /// Prefers the selected ComboBoxItem's content and falls back to the Text property, for
        /// instance for typed values; a null combo yields an empty string.
        /// </summary>
        private static string GetComboBoxText(ComboBox comboBox)
        {
            if (comboBox?.SelectedItem is ComboBoxItem selectedItem)
            {
                return selectedItem.Content?.ToString()?.Trim() ?? string.Empty;
            }
            return comboBox?.Text?.Trim() ?? string.Empty;
        }

        private static string NormalizeLinuxPackageName(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return string.Empty;
            // Lowercases the name and replaces each character outside a-z, 0-9, plus, dot and dash
            // with a dash. For example, " My App_2 " becomes "my-app-2", and "-tool." is trimmed
            // to "tool".
            var normalized = System.Text.RegularExpressions.Regex.Replace(value.Trim().ToLowerInvariant(), "[^a-z0-9+.-]", "-");
            return normalized.Trim('-', '.');
        }

        private async Task<string> WriteReadMeToTemp()
        {
            // Falls back to a temporary session folder when no session is set; CreateDirectory
            // does nothing if the folder exists, and WriteAllTextAsync overwrites any earlier
            // ReadMe.txt.
            var tempFolder = Session ?? FileUtils.GetZGTempSessionFolder();
            Directory.CreateDirectory(tempFolder);
            string readmePath = Path.Combine(tempFolder, "ReadMe.txt");

            await File.WriteAllTextAsync(readmePath, tbReadMe.Text);

            return readmePath;
        }

        private async void btnComprAddFiles_Click(object sender, RoutedEventArgs e)
        {
            // A single-stream target holds one file, so picking more files is skipped once the
            // list has any entry.
            if (IsSingleFileStreamArchiveSelected() && HasAnyCompressionEntry())
            {
                return;
            }

            var files = await FileUtils.OpenFiles(FileUtils.AllFileFilters, PickerLocationId.Desktop, PickerViewMode.List);
            // A null result means the picker was dismissed, and nothing is added.
            if (files == null) return;

            var selectionResult = await AddStorageItemsToCompressionListAsync(files);
            ShowAddRejectionInfobar(selectionResult);
        }

        private async void btnComprAddFolder_Click(object sender, RoutedEventArgs e)
        {
            // Single-stream targets cannot hold folders, so folder picking is skipped entirely.
            if (IsSingleFileStreamArchiveSelected())
            {
                return;
            }

            var folders = await FileUtils.PickFolderPaths(PickerLocationId.Desktop, PickerViewMode.List);
            if (folders == null || folders.Count == 0) return;

            // Any items rejected while adding are reported together through one info bar.
            var selectionResult = await DoAddFolderPaths(folders);
            ShowAddRejectionInfobar(selectionResult);
        }

        private async Task<CompressionAddResult> DoAddFolder(IReadOnlyList<StorageFolder> inFolders)
        {
            // Folders are reduced to their paths so that both add routes go through
            // DoAddFolderPaths; a null list is passed on as null.
            var paths = inFolders?.Select(folder => folder.Path).ToList();
            return await DoAddFolderPaths(paths);
        }
    }
}
