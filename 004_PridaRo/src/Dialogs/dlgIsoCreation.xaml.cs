/*
 * Collects files and folders for a disc image, lets the user pick file system, path and boot
 * settings, and on Proceed packs the choices into an IsoCreationParcel. ShowModalAsync disables
 * the owner window and awaits a TaskCompletionSource that the Closed handler completes, so the
 * caller resumes only after Close() and can then read DoContinue and IsoParcel. Entries reach
 * EntryList through the file and folder pickers, drag-and-drop, or the StorageItems set before the
 * window loads. Every add or remove path ends in CalcTotalSize, which recomputes the totals and
 * enables or disables the controls that depend on them. Folder entries appear at once with a
 * placeholder icon and zero size, then a background scan fills in their numbers.
 */
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Storage.Pickers;
using SharpCompress.Writers.Zip;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.System;
using PridaRo;
using PridaRo.Utils;
using WinUIEx;

namespace PridaRo.Dialogs
{
	public sealed partial class dlgIsoCreation : WinUIEx.WindowEx
	{
		/// <summary>
		/// Created anew on each ShowModalAsync call and completed by the Closed handler; while it
		/// is still null, the null-conditional in that handler makes a close a no-op.
		/// </summary>
		TaskCompletionSource<bool> modalCompletionSource;
		/// <summary>
		/// Disabling the owner's native window blocks its input while this window is open, which
		/// gives modal behaviour to a plain WinUI window.
		/// </summary>
		[DllImport("user32.dll")]
		static extern bool EnableWindow(IntPtr hWnd, bool bEnable);
		/// <summary>
		/// StorageItems and IsoFile must be assigned before the window loads, because the Loaded
		/// handler reads them only once.
		/// </summary>
		public IReadOnlyList<IStorageItem> StorageItems { get; set; }
		public StorageFile IsoFile { get; set; }
		/// <summary>
		/// Stays false unless Proceed succeeds, so closing from the title bar reads the same as
		/// Cancel.
		/// </summary>
		public bool DoContinue { get; private set; }
		/// <summary>
		/// Remains null unless TryCreateParcel passed every check.
		/// </summary>
		public IsoCreationParcel IsoParcel { get; private set; }
		public ObservableCollection<CompressionEntry> EntryList;
		/// <summary>
		/// The three totals are rewritten from scratch by CalcTotalSize. TotalIsoFiles adds 1 per
		/// file entry plus the scanned file count of each folder, while TotalIsoFolders counts only
		/// the folder entries in the list, not their subfolders.
		/// </summary>
		public ulong TotalIsoSize;
		public int TotalIsoFiles;
		public int TotalIsoFolders;
		/// <summary>
		/// Both suffix arrays run from bytes up to YB in the same order, because FormatSize takes
		/// the pair together and picks plural or singular forms from matching positions.
		/// </summary>
		private readonly string[] sSuffixes;
		private readonly string[] pSuffixes; 
		private static readonly Uri FolderCalculatingIconUri = new("ms-appx:///Assets/png/folder-32-alt.png");
		/// <summary>
		/// Set on the first Loaded event so that a repeated Loaded does not reload preferences or
		/// add StorageItems a second time.
		/// </summary>
		bool isInitialized = false;
		StorageFile bootImageFile;
		StorageFile efiBootImageFile;
		bool isUdfAvailable;
		public dlgIsoCreation()
		{
			this.InitializeComponent();
			this.Title = StringUtils.GetResString("isoCreationTitle");
			this.AppWindow.SetIcon(System.IO.Path.Combine(AppContext.BaseDirectory, "Assets", "zgxlogo.ico"));
			this.Closed += DlgIsoCreation_Closed;
			sSuffixes = [StringUtils.GetResString("commonBytesPlural"), StringUtils.GetResString("commonKBPlural"), StringUtils.GetResString("commonMBPlural"), StringUtils.GetResString("commonGBPlural"), StringUtils.GetResString("commonTBPlural"), StringUtils.GetResString("commonPBPlural"), StringUtils.GetResString("commonEBPlural"), StringUtils.GetResString("commonZBPlural"), StringUtils.GetResString("commonYBPlural")];
			pSuffixes = [StringUtils.GetResString("commonBytesSingular"), StringUtils.GetResString("commonKBSingular"), StringUtils.GetResString("commonMBSingular"), StringUtils.GetResString("commonGBSingular"), StringUtils.GetResString("commonTBSingular"), StringUtils.GetResString("commonPBSingular"), StringUtils.GetResString("commonEBSingular"), StringUtils.GetResString("commonZBSingular"), StringUtils.GetResString("commonYBSingular")];
		}
		public async Task ShowModalAsync(Microsoft.UI.Xaml.Window owner)
		{
			this.modalCompletionSource = new TaskCompletionSource<bool>();

			// When AttachToOwner returns zero, the owner is neither disabled here nor re-enabled
			// and refocused afterwards.
			var ownerHandle = ModalWindowUtils.AttachToOwner(this, owner);
			if (ownerHandle != IntPtr.Zero) {
				EnableWindow(ownerHandle, false); 
			}
			this.CenterOnScreen(Width, Height);
			this.Activate();
			// The finally block re-enables the owner even if the awaited task faults, so the owner
			// is never left disabled.
			try {
				await this.modalCompletionSource.Task;
			} finally {
				if (ownerHandle != IntPtr.Zero) {
					EnableWindow(ownerHandle, true);
					owner.SetForegroundWindow();
				}
			}
		}

		private void DlgIsoCreation_Closed(object sender, WindowEventArgs args) => modalCompletionSource?.TrySetResult(true);
		private async void IsoCreationWindow_Loaded(object sender, RoutedEventArgs e)
		{
			if (isInitialized) {
				return;
			}
			isInitialized = true;
			var icPrefs = new PrefUtilsIni();
			cbObfuscation.IsChecked = icPrefs.SecurityObfuscateNames;
			cbStrictObfuscation.IsChecked = icPrefs.SecurityStrictObfuscation;
			cbExportObfuscatedNames.IsChecked = icPrefs.SecurityExportObfuscatedNamesList;
			EntryList = [];
			lvEntries.ItemsSource = EntryList;
			// UDF is offered only when the IMAPI2FS COM ProgID is registered; GetTypeFromProgID
			// yields null otherwise, and the pattern test turns that into false.
			isUdfAvailable = Type.GetTypeFromProgID("IMAPI2FS.MsftFileSystemImage") is Type;
			cbIsoFileSystemUdf.IsEnabled = isUdfAvailable;
			if (!isUdfAvailable) {
				cbIsoFileSystemUdf.Content = StringUtils.GetResString("isoCreationUdfUnavailable");
			}
			if (IsoFile is not null) {
				isoFileName.Text = IsoFile.Name;
				ToolTipService.SetToolTip(isoFileName, IsoFile.Path);
				isoFileIcon.Source = FileUtils.GetFileIcon(IsoFile.Name, FileUtils.mIconSize.mXLarge);
				// The default volume label is derived from the image file name without its
				// extension, then normalized by IsoCreationHelper.
				tbVolumeLabel.Text = IsoCreationHelper.NormalizeVolumeIdentifier(Path.GetFileNameWithoutExtension(IsoFile.Name));
			}
			if (StorageItems is not null) {
				// Awaited so that CalcTotalSize sees the populated list. CalcTotalSize also runs
				// when nothing was passed in, which leaves Proceed disabled for an empty list.
				await PopulateStorageList(StorageItems);
			}
			CalcTotalSize();
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			DoContinue = false;
			Close();
		}

		private async void btnProceed_Click(object sender, RoutedEventArgs e)
		{
			// On a failed check, an info bar has already been shown and the window stays open for
			// corrections.
			if (!await TryCreateParcel()) {
				return;
			}
			DoContinue = true;
			Close();
		}

		/// <summary>
		/// Reads the control state in order: destination, then entries, then boot settings, then
		/// the UDF-versus-boot conflict, then background validation and duplicate paths. It stops
		/// at the first failure with an error info bar, and assigns IsoParcel only when everything
		/// passes.
		/// </summary>
		private async Task<bool> TryCreateParcel()
		{
			if (IsoFile is null) {
				ShowInfoBar(StringUtils.GetResString("isoCreationErrorTitle"), StringUtils.GetResString("isoCreationNoDestination"), InfoBarSeverity.Error);
				return false;
			}
			if (EntryList is null || EntryList.Count == 0) {
				ShowInfoBar(StringUtils.GetResString("isoCreationErrorTitle"), StringUtils.GetResString("isoCreationNoItems"), InfoBarSeverity.Error);
				return false;
			}
			// Selected index 1 means UDF; index 0 and no selection (-1) both fall back to ISO
			// 9660.
			var parcel = new IsoCreationParcel {
				IsoFile = IsoFile,
				IsoPath = IsoFile.Path,
				VolumeIdentifier = IsoCreationHelper.NormalizeVolumeIdentifier(tbVolumeLabel.Text),
				FileSystemKind = cbIsoFileSystem.SelectedIndex == 1 ? IsoFileSystemKind.Udf : IsoFileSystemKind.Iso9660,
				UseJoliet = cbUseJoliet.IsChecked.GetValueOrDefault(),
				PathStorage = GetSelectedPathStorage(),
				UseDragDropPathPolicy = true,
				IncludeSubfolders = cbIncludeSubfolders.IsChecked.GetValueOrDefault(),
				IncludeEmptyFolders = cbIncludeEmptyFolders.IsChecked.GetValueOrDefault(),
				IncludeHiddenSystem = cbIncludeHiddenSystem.IsChecked.GetValueOrDefault(),
				StoreFolderContentsAtRoot = cbFolderContentsAtRoot.IsChecked.GetValueOrDefault(),
				DoObfuscation = ArchiveObfuscation.IsSupported(IsoFile.Path) && cbObfuscation.IsChecked.GetValueOrDefault(),
				DoStrictObfuscation = cbStrictObfuscation.IsChecked.GetValueOrDefault(),
				ExportObfuscatedNames = cbExportObfuscatedNames.IsChecked.GetValueOrDefault(),
				DeleteOriginalFiles = false,
				QuitElmeNex = false,
				ShutdownSystem = false,
				LogCompression = false,
				ExportListFiles = false,
				TotalFiles = TotalIsoFiles,
				TotalFolders = TotalIsoFolders,
				TotalSize = TotalIsoSize
			};
			if (cbMakeBootable.IsChecked.GetValueOrDefault()) {
				// Index 1 is EFI only, so any other index, including the combined mode, still
				// carries a BIOS image and must pass the BIOS load checks.
				bool isBiosMode = cbBootMode.SelectedIndex != 1;
				// The load segment must be a whole number from 0 to 65535. The sector count must
				// be 1 to 65535, but only under no emulation; for example, 4.5 sectors fails
				// because it differs from its truncated value.
				if (isBiosMode && (!IsValidInteger(nbBootLoadSegment.Value, 0, ushort.MaxValue) || (cbBootEmulation.SelectedIndex == 0 && !IsValidInteger(nbBootLoadSectors.Value, 1, ushort.MaxValue)))) {
					ShowInfoBar(StringUtils.GetResString("isoCreationErrorTitle"), StringUtils.GetResString("isoCreationInvalidBootLoad"), InfoBarSeverity.Error);
					return false;
				}
				// Mode is cast directly from the combo index, so the combo items must stay in
				// IsoBootMode's order. Values not needed for the mode fall back to segment 0 and
				// sector count 1.
				parcel.BootOptions = new IsoBootOptions {
					Mode = (IsoBootMode)cbBootMode.SelectedIndex,
					BiosImagePath = bootImageFile?.Path,
					EfiImagePath = efiBootImageFile?.Path,
					Emulation = GetSelectedBootEmulation(),
					LoadSegment = isBiosMode ? (int)nbBootLoadSegment.Value : 0,
					LoadSectorCount = isBiosMode && cbBootEmulation.SelectedIndex == 0 ? (int)nbBootLoadSectors.Value : 1,
					PatchIsolinux = cbUpdateIsolinuxBootTable.IsChecked.GetValueOrDefault()
				};
			}
			// Rejects UDF with boot options even though the checkbox handlers already try to keep
			// the two apart.
			if (parcel.FileSystemKind == IsoFileSystemKind.Udf && parcel.BootOptions is not null) {
				ShowInfoBar(StringUtils.GetResString("isoCreationErrorTitle"), StringUtils.GetResString("isoCreationBootableUdfError"), InfoBarSeverity.Error);
				return false;
			}
			// Folders travel by path and files as StorageFile objects; folder entries have no
			// storage item.
			foreach (var entry in EntryList) {
				if (entry.aIsFolder) {
					parcel.FolderPaths.Add(entry.aPath);
				} else {
					parcel.Files.Add(entry.aStorageItem as StorageFile);
				}
			}
			try {
				// Both helpers run on the thread pool to keep the UI responsive; any exception
				// they throw lands in the catch below.
				await Task.Run(() => IsoBootHelper.Validate(parcel.BootOptions));
				List<string> duplicates = null;
				// The out variable is assigned inside the lambda and read only after the await
				// completes. Only the first 8 duplicate paths are listed in the message.
				await Task.Run(() => IsoCreationHelper.CreateBuildPlan(parcel, out duplicates));
				if (duplicates.Count > 0) {
					ShowInfoBar(StringUtils.GetResString("isoCreationErrorTitle"), StringUtils.GetResString("isoCreationDuplicatePaths") + string.Join("\n", duplicates.Take(8)), InfoBarSeverity.Error);
					return false;
				}
			} catch (Exception ex) {
				// Messages that start with "isoCreation" are treated as resource keys and
				// localized; any other message is shown as it is.
				var message = ex.Message.StartsWith("isoCreation", StringComparison.Ordinal) ? StringUtils.GetResString(ex.Message) : ex.Message;
				ShowInfoBar(StringUtils.GetResString("isoCreationErrorTitle"), message, InfoBarSeverity.Error);
				return false;
			}
			IsoParcel = parcel;
			// Writes the normalized label back so the box shows the label that will actually be
			// stored.
			tbVolumeLabel.Text = parcel.VolumeIdentifier;
			return true;
		}

		/// <summary>
		/// Index 0 or no selection gives relative paths, which is also the value forced when the
		/// image is made bootable.
		/// </summary>
		private ComprEnums.zipPathStorage GetSelectedPathStorage()
		{
			return cbIsoPathMode.SelectedIndex switch {
				1 => ComprEnums.zipPathStorage.FullPath,
				2 => ComprEnums.zipPathStorage.NoPath,
				_ => ComprEnums.zipPathStorage.Relative,
			};
		}
		/// <summary>
		/// Accepts only finite whole numbers within the range: 512 passes, while 512.5, NaN and
		/// infinity fail.
		/// </summary>
		private static bool IsValidInteger(double value, int minimum, int maximum)
		{
			return double.IsFinite(value) && value >= minimum && value <= maximum && value == Math.Truncate(value);
		}
		/// <summary>
		/// Index 0 or no selection means no emulation, which is the only mode that enables the
		/// sector count and the Isolinux table patch.
		/// </summary>
		private DiscUtils.Iso9660.BootDeviceEmulation GetSelectedBootEmulation()
		{
			return cbBootEmulation.SelectedIndex switch {
				1 => DiscUtils.Iso9660.BootDeviceEmulation.Diskette1200KiB,
				2 => DiscUtils.Iso9660.BootDeviceEmulation.Diskette1440KiB,
				3 => DiscUtils.Iso9660.BootDeviceEmulation.Diskette2880KiB,
				4 => DiscUtils.Iso9660.BootDeviceEmulation.HardDisk,
				_ => DiscUtils.Iso9660.BootDeviceEmulation.NoEmulation
			};
		}
		private async void btnPickBootImage_Click(object sender, RoutedEventArgs e)
		{
			var file = await FileUtils.OpenFile([".bin", ".img", ".ima", ".com", ".dat", "*"], PickerLocationId.DocumentsLibrary, PickerViewMode.List);
			if (file is null) {
				return;
			}
			bootImageFile = file;
			tbBootImagePath.Text = file.Path;

			// Two known loader names get preset values: etfsboot.com loads 8 sectors without
			// patching, and isolinux.bin loads 4 sectors with its boot table patched. Any other
			// name leaves the settings as they were.
			if (file.Name.Equals("etfsboot.com", StringComparison.OrdinalIgnoreCase)) {
				cbBootEmulation.SelectedIndex = 0;
				nbBootLoadSectors.Value = 8;
				cbUpdateIsolinuxBootTable.IsChecked = false;
			} else if (file.Name.Equals("isolinux.bin", StringComparison.OrdinalIgnoreCase)) {
				cbBootEmulation.SelectedIndex = 0;
				nbBootLoadSectors.Value = 4;
				cbUpdateIsolinuxBootTable.IsChecked = true;
			}
		}
		private async void btnPickEfiBootImage_Click(object sender, RoutedEventArgs e)
		{
			var file = await FileUtils.OpenFile([".bin", ".img", ".ima", "*"], PickerLocationId.DocumentsLibrary, PickerViewMode.List);
			if (file is null) {
				return;
			}
			efiBootImageFile = file;
			tbEfiBootImagePath.Text = file.Path;
		}
		private void cbBootMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectionChanged can fire while InitializeComponent is still building the tree,
			// before these named elements exist, hence the null guard.
			if (grdBiosBootOptions is null || grdEfiBootOptions is null) {
				return;
			}
			// Index 0 shows only the BIOS options, index 1 only the EFI options, and any other
			// index shows both.
			grdBiosBootOptions.Visibility = cbBootMode.SelectedIndex == 1 ? Visibility.Collapsed : Visibility.Visible;
			grdEfiBootOptions.Visibility = cbBootMode.SelectedIndex == 0 ? Visibility.Collapsed : Visibility.Visible;
		}
		private void cbBootEmulation_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (nbBootLoadSectors is null || cbUpdateIsolinuxBootTable is null) {
				return;
			}
			// Leaving no-emulation also unchecks the Isolinux patch, so a hidden checked state
			// cannot reach the parcel.
			bool noEmulation = cbBootEmulation.SelectedIndex == 0;
			nbBootLoadSectors.IsEnabled = noEmulation;
			cbUpdateIsolinuxBootTable.IsEnabled = noEmulation;
			if (!noEmulation) {
				cbUpdateIsolinuxBootTable.IsChecked = false;
			}
		}
		private void cbMakeBootable_Checked(object sender, RoutedEventArgs e)
		{
			// Bootable images and UDF exclude each other; unchecking here raises the Unchecked
			// handler, which collapses grdBootOptions again.
			if (cbIsoFileSystem.SelectedIndex == 1) {
				cbMakeBootable.IsChecked = false;
				ShowInfoBar(StringUtils.GetResString("isoCreationBootableUdfTitle"), StringUtils.GetResString("isoCreationBootableSupported"), InfoBarSeverity.Warning);
				return;
			}
			// A bootable image forces relative paths, subfolders, hidden and system files, and
			// folder contents at root, and locks those controls.
			grdBootOptions.Visibility = Visibility.Visible;
			cbObfuscation.IsChecked = false;
			cbObfuscation.IsEnabled = false;
			cbIsoPathMode.SelectedIndex = 0; // Relative path policy.
			cbIsoPathMode.IsEnabled = false;
			cbIncludeSubfolders.IsChecked = true;
			cbIncludeSubfolders.IsEnabled = false;
			cbIncludeHiddenSystem.IsChecked = true;
			cbIncludeHiddenSystem.IsEnabled = false;
			cbFolderContentsAtRoot.IsChecked = true;
			cbFolderContentsAtRoot.IsEnabled = false;
		}
		private void cbMakeBootable_Unchecked(object sender, RoutedEventArgs e)
		{
			// Re-enables the locked controls but keeps the values forced while bootable. The
			// subfolder toggle is re-enabled only when the list holds at least one folder.
			grdBootOptions.Visibility = Visibility.Collapsed;
			cbObfuscation.IsEnabled = true;
			cbIsoPathMode.IsEnabled = true;
			cbIncludeSubfolders.IsEnabled = TotalIsoFolders > 0;
			cbIncludeHiddenSystem.IsEnabled = true;
			cbFolderContentsAtRoot.IsEnabled = true;
		}
		private void cbIsoFileSystem_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Guards against SelectionChanged firing during InitializeComponent, before these
			// elements are assigned.
			if (cbIsoFileSystem is null || cbUseJoliet is null || cbMakeBootable is null || grdBootOptions is null) {
				return;
			}
			bool isUdf = cbIsoFileSystem.SelectedIndex == 1;
			cbUseJoliet.IsEnabled = !isUdf;
			cbMakeBootable.IsEnabled = !isUdf;
			// Unchecking cbMakeBootable here also runs its Unchecked handler, which unlocks the
			// controls that the bootable mode fixed.
			if (isUdf) {
				cbUseJoliet.IsChecked = false;
				cbMakeBootable.IsChecked = false;
				grdBootOptions.Visibility = Visibility.Collapsed;
			} else {
				cbUseJoliet.IsEnabled = true;
				cbMakeBootable.IsEnabled = true;
			}
		}
		private async void btnIsoAddFiles_Click(object sender, RoutedEventArgs e)
		{
			var openFiles = await FileUtils.OpenFiles(FileUtils.AllFileFilters, PickerLocationId.Desktop, PickerViewMode.List);
			if (openFiles is null) {
				return;
			}
			// Duplicates from the whole selection are reported together in one info bar.
			var rejected = await DoAddFiles(openFiles);
			if (rejected.Count > 0) {
				ShowErrorInfobar(rejected);
			}
		}
		private async void btnIsoAddFolder_Click(object sender, RoutedEventArgs e)
		{
			var folderPaths = await FileUtils.PickFolderPaths(PickerLocationId.Desktop, PickerViewMode.List, this);
			if (folderPaths is null || folderPaths.Count == 0) {
				return;
			}
			var rejected = await DoAddFolderPaths(folderPaths);
			if (rejected.Count > 0) {
				ShowErrorInfobar(rejected);
			}
		}
		/// <summary>
		/// Adds each file with its size read asynchronously, one file at a time. The StorageFile's
		/// hash code becomes the entry's key for the row commands, and a file already listed under
		/// the same name and directory is rejected instead of added.
		/// </summary>
		private async Task<List<string>> DoAddFiles(IReadOnlyList<StorageFile> inFiles)
		{
			var rejected = new List<string>();
			foreach (StorageFile inFile in inFiles) {
				var listEntry = new CompressionEntry {
					aItemName = Path.GetFileName(inFile.Name),
					aPath = Path.GetDirectoryName(inFile.Path),
					aIsFolder = false,
					aDate = string.Empty,
					aDateOrig = DateTime.Now,
					aHashCode = inFile.GetHashCode().ToString(),
					aCount = string.Empty,
					aCountOrig = 1,
					aSubFolder = string.Empty,
					aSubFolderOrig = 0,
					aIcon = FileUtils.GetFileIcon(Path.GetExtension(inFile.Name), FileUtils.mIconSize.mLarge),
					aStorageItem = inFile
				};
				var props = await inFile.GetBasicPropertiesAsync();
				listEntry.aSizeOrig = props.Size;
				listEntry.aSize = FileUtils.FormatSize((long)props.Size, sSuffixes, pSuffixes);
				AttachCommands(listEntry);
				// This match is ordinal and case-sensitive, unlike the case-insensitive folder
				// check.
				if (EntryList.Any(item => !item.aIsFolder && item.aItemName == listEntry.aItemName && item.aPath == listEntry.aPath))
					rejected.Add(Path.Combine(listEntry.aPath, listEntry.aItemName));
				else
					EntryList.Add(listEntry);
			}
			CalcTotalSize();
			return rejected;
		}
		private async Task<List<string>> DoAddFolder(IReadOnlyList<StorageFolder> inFolders)
			=> await DoAddFolderPaths(inFolders.Select(folder => folder.Path).ToList());
		/// <summary>
		/// A folder whose full path is already listed (compared ignoring case) is rejected.
		/// Otherwise it is inserted at the top with zero size and a placeholder icon, then scanned;
		/// if the scan hits an access or IO error, the entry is removed and an error info bar is
		/// shown, but the folder is not counted as rejected.
		/// </summary>
		private async Task<List<string>> DoAddFolderPaths(IReadOnlyList<string> inFolders)
		{
			var rejected = new List<string>();
			foreach (string inFolder in inFolders) {
				var entry = new DirectoryInfo(inFolder);
				if (EntryList.Any(item => item.aIsFolder && string.Equals(item.aPath, entry.FullName, StringComparison.OrdinalIgnoreCase)))
				{
					rejected.Add(entry.FullName);
					continue;
				}
				var listEntry = new CompressionEntry {
					aItemName = entry.Name,
					aPath = entry.FullName,
					aIsFolder = true,
					aSize = FileUtils.FormatSize(0, sSuffixes, pSuffixes),
					aSizeOrig = 0,
					aDate = string.Empty,
					aDateOrig = DateTime.Now,
					aHashCode = Guid.NewGuid().ToString("N"),
					aCount = string.Empty,
					aCountOrig = 0,
					aSubFolder = string.Empty,
					aSubFolderOrig = 0,
					aIcon = new BitmapImage(FolderCalculatingIconUri),
					aStorageItem = null
				};
				AttachCommands(listEntry);
				EntryList.Insert(0, listEntry);
				try {
					// Awaiting each scan means folders are scanned one after another, not in
					// parallel.
					await UpdateFolderStats(entry.FullName, listEntry);
				} catch (Exception ex) when (ex is UnauthorizedAccessException or IOException) {
					EntryList.Remove(listEntry);
					ShowInfoBar(StringUtils.GetResString("isoCreationErrorTitle"), entry.FullName + "\n" + ex.Message, InfoBarSeverity.Error);
				}
			}
			CalcTotalSize();
			return rejected;
		}
		/// <summary>
		/// Walks the whole tree on the thread pool. For example, a folder holding a.txt of 100
		/// bytes and sub/b.txt of 50 bytes yields size 150, 2 files and 1 subfolder.
		/// </summary>
		private async Task UpdateFolderStats(string folderPath, CompressionEntry listEntry)
		{
			(ulong size, int files, int subfolders) = await Task.Run(() =>
			{
				string[] allFiles = Directory.GetFiles(folderPath, "*", SearchOption.AllDirectories);
				string[] allSubfolders = Directory.GetDirectories(folderPath, "*", SearchOption.AllDirectories);
				ulong totalSize = 0;
				foreach (string path in allFiles) totalSize += (ulong)new FileInfo(path).Length;
				return (totalSize, allFiles.Length, allSubfolders.Length);
			});
			// The entry may have been deleted while the scan was running; in that case its results
			// are dropped.
			int index = EntryList.IndexOf(listEntry);
			if (index < 0) return;
			EntryList[index].aSize = FileUtils.FormatSize((long)size, sSuffixes, pSuffixes);
			EntryList[index].aSizeOrig = size;
			EntryList[index].aSubFolder = StringUtils.GetResString("isoCreationSubfoldersCount") + subfolders;
			EntryList[index].aSubFolderOrig = subfolders;
			EntryList[index].aCount = StringUtils.GetResString("isoCreationFilesCount") + files;
			EntryList[index].aCountOrig = files;
			IRandomAccessStream iconStream = await FileUtils.GetFolderIcon(FileUtils.mFolderSize.large);
			var folderIconBitmap = new BitmapImage();
			folderIconBitmap.SetSource(iconStream);
			EntryList[index].aIcon = folderIconBitmap;

			// The entry's properties were changed in place, so the ItemsSource is reset to force
			// the list to redraw them.
			lvEntries.ItemsSource = null;
			lvEntries.ItemsSource = EntryList;
		}
		/// <summary>
		/// Each entry gets its own Delete and Open commands, both handled by this window through
		/// the entry's key.
		/// </summary>
		private void AttachCommands(CompressionEntry entry)
		{
			var delCmd = new Microsoft.UI.Xaml.Input.StandardUICommand(Microsoft.UI.Xaml.Input.StandardUICommandKind.Delete);
			delCmd.ExecuteRequested += DeleteCommand_ExecuteRequested;
			var openCmd = new Microsoft.UI.Xaml.Input.StandardUICommand(Microsoft.UI.Xaml.Input.StandardUICommandKind.Open);
			openCmd.ExecuteRequested += OpenCommand_ExecuteRequested;
			entry.aDeleteCommand = delCmd;
			entry.aOpenCommand = openCmd;
		}
		private void DeleteCommand_ExecuteRequested(Microsoft.UI.Xaml.Input.XamlUICommand sender, Microsoft.UI.Xaml.Input.ExecuteRequestedEventArgs args)
		{
			// A non-null parameter is matched against aHashCode to remove one row; a null
			// parameter removes all currently selected rows.
			if (args.Parameter is not null) {
				var itemToRemove = EntryList.FirstOrDefault(item => item.aHashCode == (args.Parameter as string));
				if (itemToRemove is not null) {
					EntryList.Remove(itemToRemove);
				}
			} else {
				// Remove the selected item(s) from the data collection
				var itemsToRemove = lvEntries.SelectedItems.ToList();
				foreach (CompressionEntry item in itemsToRemove) {
					EntryList.Remove(item);
				}
			}
			CalcTotalSize();
		}
		private async void OpenCommand_ExecuteRequested(Microsoft.UI.Xaml.Input.XamlUICommand sender, Microsoft.UI.Xaml.Input.ExecuteRequestedEventArgs args)
		{
			// Folders open by path; files open through their stored StorageFile.
			var itemToEdit = EntryList.FirstOrDefault(item => item.aHashCode == (args.Parameter as string));
			if (itemToEdit is not null) {
				if (itemToEdit.aIsFolder) {

					await Windows.System.Launcher.LaunchFolderPathAsync(itemToEdit.aPath);
				} else {
					await Windows.System.Launcher.LaunchFileAsync(itemToEdit.aStorageItem as StorageFile);
				}
			}
		}
		/// <summary>
		/// Recomputes the totals from EntryList alone, so it must run after every change to the
		/// list. An empty list disables Proceed and Remove All.
		/// </summary>
		private void CalcTotalSize()
		{
			TotalIsoSize = 0;
			TotalIsoFiles = 0;
			TotalIsoFolders = 0;
			foreach (CompressionEntry item in EntryList) {
				TotalIsoSize += item.aSizeOrig;
				TotalIsoFiles += item.aCountOrig;
				if (item.aIsFolder) {
					TotalIsoFolders++;
				}
			}
			txtTotalSize.Text = FileUtils.FormatSize((long)TotalIsoSize, sSuffixes, pSuffixes);
			txtTotalFiles.Text = TotalIsoFiles.ToString();
			txtTotalFolders.Text = TotalIsoFolders.ToString();
			btnIsoRemoveAll.IsEnabled = EntryList.Count > 0;
			btnProceed.IsEnabled = EntryList.Count > 0;
			// The subfolder toggle stays locked while bootable, because that mode forces it on.
			cbIncludeSubfolders.IsEnabled = TotalIsoFolders > 0 && !cbMakeBootable.IsChecked.GetValueOrDefault();
			cbIncludeEmptyFolders.IsEnabled = TotalIsoFolders > 0;
		}
		/// <summary>
		/// The localized format receives the rejected count, and the rejected paths follow on
		/// separate lines.
		/// </summary>
		private void ShowErrorInfobar(List<string> rejected)
				=> ShowInfoBar(StringUtils.GetResString("isoCreationErrorTitle"), string.Format(StringUtils.GetResString("isoCreationRejectedItems"), rejected.Count) + string.Join("\n", rejected), InfoBarSeverity.Error);
		private void ShowInfoBar(string title, string message, InfoBarSeverity severity = InfoBarSeverity.Informational)
		{
			InfoBar1.Title = title;
			InfoBar1.Message = message;
			InfoBar1.Severity = severity;
			InfoBar1.IsOpen = true;
		}
		private void btnIsoRemoveAll_Click(object sender, RoutedEventArgs e)
		{
			EntryList.Clear();
			CalcTotalSize();
		}
		private void lvEntries_DragEnter(object sender, DragEventArgs e)
		{
			// Only storage items are accepted; for anything else no operation is set, so the drop
			// is refused.
			if (e.DataView.Contains(StandardDataFormats.StorageItems)) {
				e.AcceptedOperation = DataPackageOperation.Copy;
			}
		}
		private async void lvEntries_Drop(object sender, DragEventArgs e)
		{
			if (e.DataView.Contains(StandardDataFormats.StorageItems)) {
				var storageItems = await e.DataView.GetStorageItemsAsync();
				await PopulateStorageList(storageItems);
			}
		}
		/// <summary>
		/// Folders are added before files, and the rejections from both are combined into one info
		/// bar. Folder scan errors raise their own info bar, which this one can replace.
		/// </summary>
		private async Task PopulateStorageList(IReadOnlyList<IStorageItem> storageItems)
		{
			// filter for storage files and folders that are in the drop
			var files = storageItems.OfType<StorageFile>().ToList();
			var folders = storageItems.OfType<StorageFolder>().ToList();
			var rejected = new List<string>();
			rejected.AddRange(await DoAddFolder(folders));
			rejected.AddRange(await DoAddFiles(files));
			if (rejected.Count > 0) {
				ShowErrorInfobar(rejected);
			}
		}
		private void lvEntries_PointerEntered(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
		{
			// Hover buttons are shown only for mouse and pen, since touch produces no hover.
			if (e.Pointer.PointerDeviceType == Microsoft.UI.Input.PointerDeviceType.Mouse || e.Pointer.PointerDeviceType == Microsoft.UI.Input.PointerDeviceType.Pen) {
				VisualStateManager.GoToState(sender as Control, "HoverButtonsShown", true);
			}
		}
		private void lvEntries_PointerExited(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
		{
			VisualStateManager.GoToState(sender as Control, "HoverButtonsHidden", true);
		}
	}
}
