/*
 * Reads disk and archive images (Unix-compressed single files, ISO and virtual disks, WIM, VDI and
 * UDF) into the shared page state, and keeps list typography, the status bar and the setup-install
 * button in step with preferences and the loaded file. The image readers share one pattern: reset
 * the format flags, ArcEntries, DirList and the counters; register the DiscUtils formats; open the
 * image read-only; show the wait dialog; walk directories recursively into DirList while progress
 * is posted through DispatcherQueue; then build the tree from rootNode, hide the dialog and show
 * the root node's contents. The async void readers wrap a Task-returning core so that any
 * exception ends in ShowArchiveReadErrorAsync instead of escaping. BuildArchiveFolderTree turns
 * flat entry paths into ordered, depth-tagged rows for drawing a folder tree.
 */
using CommunityToolkit.WinUI;
using BetterBreadcrumbBar.Control;
using CommunityToolkit.WinUI.Controls;
using CommunityToolkit.WinUI.Helpers;
using DiscUtils;
using DiscUtils.Complete;
using DiscUtils.Fat;
using DiscUtils.Wim;
using Microsoft.Data.Sqlite;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.Win32;
using SharpCompress;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Windows.ApplicationModel.DataTransfer;
using Windows.Data.Json;
using Windows.Data.Pdf;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.AccessCache;
using Windows.UI;
using WinUIEx;
using PridaRo.Dialogs;
using PridaRo.Models;
using PridaRo.Utils;
using System.Xml.Linq;
using PridaRo.Dialogs;
using System.Security.Principal;
using Microsoft.Deployment.Compression.Cab;
using Microsoft.Deployment.Compression;

#pragma warning disable CA1416

namespace PridaRo;
public sealed partial class CorePage : Page
{
	// ── Archive operation helpers ──────────────────────────────────────────

	private static IReadOnlyList<PridaRo.Utils.ArchiveFolderTreePdfEntry> BuildArchiveFolderTree(IEnumerable<string> archivePaths)
	{
		// Gathers every ancestor folder of each path, without duplicates and ignoring case, and
		// never the path itself. For example, "a\b\c.txt" adds "a\b" and "a".
		var folderPaths = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
		// A null sequence or null items are tolerated and simply contribute nothing.
		foreach (var archivePath in archivePaths ?? Enumerable.Empty<string>())
		{
			// Trailing separators are trimmed so a folder entry such as "docs\" is treated as
			// "docs" and adds only its parents.
			var normalized = archivePath?.TrimEnd('\\', '/') ?? string.Empty;
			if (string.IsNullOrWhiteSpace(normalized))
			{
				continue;
			}

			// Climbs one level per pass until GetDirectoryName yields null or an empty string.
			var parent = Path.GetDirectoryName(normalized) ?? string.Empty;
			while (!string.IsNullOrWhiteSpace(parent))
			{
				folderPaths.Add(parent);
				parent = Path.GetDirectoryName(parent) ?? string.Empty;
			}
		}

		// Builds a trie keyed by path segment. Reusing an existing child merges shared prefixes,
		// so "a\b" and "a\c" hang under one "a" node.
		var root = new ArchiveFolderTreeNode();
		foreach (var folderPath in folderPaths)
		{
			var current = root;
			foreach (var segment in folderPath.Split('\\', StringSplitOptions.RemoveEmptyEntries))
			{
				if (!current.Children.TryGetValue(segment, out var child))
				{
					child = new ArchiveFolderTreeNode { Name = segment };
					current.Children.Add(segment, child);
				}

				current = child;
			}
		}

		// Flattens the trie depth-first, starting at depth 0 with an empty ancestor list.
		var result = new List<PridaRo.Utils.ArchiveFolderTreePdfEntry>();
		AddArchiveFolderTreeEntries(root, 0, new List<bool>(), result);
		return result;
	}

	private static void AddArchiveFolderTreeEntries(ArchiveFolderTreeNode parent, int depth, List<bool> ancestorHasNext, List<PridaRo.Utils.ArchiveFolderTreePdfEntry> result)
	{
		// Siblings are ordered by name ignoring case, whatever order the Children dictionary
		// keeps.
		var children = parent.Children.Values
			.OrderBy(child => child.Name, StringComparer.OrdinalIgnoreCase)
			.ToList();
		for (var index = 0; index < children.Count; index++)
		{
			var isLast = index == children.Count - 1;
			var child = children[index];
			// AncestorHasNext is copied with ToArray because the list is changed as recursion goes
			// on. Element i tells whether the ancestor at depth i has later siblings, that is,
			// whether a connector continues in that column. A child of a non-last "a" gets [true].
			result.Add(new PridaRo.Utils.ArchiveFolderTreePdfEntry
			{
				Name = child.Name,
				Depth = depth,
				IsLast = isLast,
				AncestorHasNext = ancestorHasNext.ToArray()
			});
			// The flag is pushed before recursing and popped after, so the list length always
			// equals the depth of the children being emitted.
			ancestorHasNext.Add(!isLast);
			AddArchiveFolderTreeEntries(child, depth + 1, ancestorHasNext, result);
			ancestorHasNext.RemoveAt(ancestorHasNext.Count - 1);
		}
	}

    /// <summary>
    /// Builds a compact size through FormatSize and an exact grouped size (1234567 becomes
    /// "1,234,567") and keeps both in fields. The status bar text then follows the available width
    /// against NarrowStatusBarWidth, while the tooltip always shows both sizes plus
    /// ActiveFile.Path.
    /// </summary>
    private void UpdateArchiveSizeStatus(long archiveSize)
    {
        var compactArchiveSize = FileUtils.FormatSize(archiveSize, sSuffixes, pSuffixes);
        var exactArchiveSize = archiveSize.ToString("#,0");
        fullArchiveSizeStatusText = string.Format(StringUtils.GetResString("sbArchiveSizeTextFormat"), compactArchiveSize, exactArchiveSize);
        compactArchiveSizeStatusText = compactArchiveSize;
        sbArchiveSizeText.Text = GetStatusBarAvailableWidth() < NarrowStatusBarWidth
            ? compactArchiveSizeStatusText
            : fullArchiveSizeStatusText;
        sbArchiveSizeTip.Content = string.Format(StringUtils.GetResString("sbArchiveSizeTipFormat"), compactArchiveSize, exactArchiveSize, ActiveFile.Path);
    }

    private void UpdateVisuals()
    {
        try
        {
            // If any of these three assignments throws, the catch resets the stored list size to
            // 14 and forces both lists to 14, leaving the details font as it was.
            tv1.FontSize = (double)prefs.AppearanceFontSize;
            lv1.FontSize = (double)prefs.AppearanceFontSize;
            xText.FontSize = (double)prefs.AppearanceFontSizeDetails;
        } catch
        {
            prefs.AppearanceFontSize = 14;
            lv1.FontSize = 14d;
            tv1.FontSize = 14d;
        }
            
        // Only a bottom border is drawn under each item grid.
        if (prefs.AppearanceShowFileItemHorizontalSeparator)
        {
            xGrid.BorderThickness = new Thickness(0, 0, 0, 1);
        }
        else
        {
            xGrid.BorderThickness = new Thickness(0);
        }
        // Only a right-hand border is drawn on the details divider.
        if (prefs.AppearanceShowFileDetailsVerticalSeparator)
        {
            xBorderVert.BorderThickness = new Thickness(0, 0, 1, 0);
        }
        else
        {
            xBorderVert.BorderThickness = new Thickness(0);
        }
        var fontfamily = new FontFamily(prefs.AppearanceFontName);
        lv1.FontFamily = fontfamily;
        tv1.FontFamily = fontfamily;
        // Both refresh passes restyle only rows already realized in lv1's items panel.
        RefreshClassicListTypography();
        RefreshDefaultListDetailsTypography();
#pragma warning disable CS1503
#pragma warning disable CS0176
#pragma warning disable CS0676
#pragma warning disable CS0679
#pragma warning disable CS9075
        // The format gets four arguments: the font name with the list size, then the font name
        // with the details size.
        tipFontInfo.Text = string.Format(StringUtils.GetResString("tipFontInfo/Text"), prefs.AppearanceFontName, $"{prefs.AppearanceFontSize}pt", prefs.AppearanceFontName, $"{prefs.AppearanceFontSizeDetails}pt");
#pragma warning restore CS9075
#pragma warning restore CS0679
#pragma warning restore CS0676
#pragma warning restore CS0176
#pragma warning restore CS1503
    }

    private void RefreshClassicListTypography()
    {
        // Runs only in classic list mode and only once lv1 has an items panel. Rows not yet
        // realized are not visited.
        if (!prefs.AppearanceUseClassicListView || lv1?.ItemsPanelRoot == null)
        {
            return;
        }

        foreach (var item in lv1.ItemsPanelRoot.Children.OfType<ListViewItem>())
        {
            // Rows without a "DetailsGrid" are skipped.
            var grid = item.FindDescendant<Grid>(x => x.Name == "DetailsGrid");
            if (grid == null)
            {
                continue;
            }

            // Compact layout uses 1px vertical padding and a 24px icon; otherwise 5px padding and
            // a 32px icon.
            grid.Padding = prefs.AppearanceClassicCompactLayout
                ? new Thickness(8, 1, 8, 1)
                : new Thickness(8, 5, 8, 5);

            var icon = grid.FindDescendant<Image>(x => x.Name == "lvDetailsItemIcon");
            if (icon != null)
            {
                icon.Height = prefs.AppearanceClassicCompactLayout ? 24 : 32;
            }
            ApplyClassicListTextStyle(grid, prefs.AppearanceFontSize);
        }
    }

    private void RefreshDefaultListDetailsTypography()
    {
        // Restyles every realized row that is not a classic row, which the check below identifies.
        if (lv1?.ItemsPanelRoot == null)
        {
            return;
        }

        foreach (var item in lv1.ItemsPanelRoot.Children.OfType<ListViewItem>())
        {
            var grid = item.FindDescendant<Grid>(x => x.Name == "DetailsGrid");
            if (grid is null)
            {
                continue;
            }

            // Classic rows own their dedicated "lvDetailsItemIcon" Image; skip them.
            if (grid.FindDescendant<Image>(x => x.Name == "lvDetailsItemIcon") != null)
            {
                continue;
            }

            ApplyDefaultListDetailsTextStyle(grid);
            UpdateDefaultListDetailsColumns(grid);
        }
    }

    public async Task<bool> OpenArchive(StorageFile inFile)
    {
        // Collapsed first so a setup button left from the previous archive is not shown while this
        // one loads.
        btnInstallSetup.Visibility = Visibility.Collapsed;
        var loaded = await ReadArchive(inFile);
        if (loaded && !IsMailboxBackupMode)
        {
            try
            {
                // Shown only when the read succeeded outside mailbox backup mode and at least one
                // entry matches IsSetupPath. Any search failure leaves it collapsed.
                btnInstallSetup.Visibility = (await FindArchiveFilesAsync(IsSetupPath, false)).Count > 0
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
            catch (Exception) { }
        }

        return loaded;
    }

    private void ReadUnixCompress(string inFile)
    {
        // All other format flags are cleared so later code does not treat this file as zip, ISO,
        // cab, tar or solid.
        UsingZip = false;
        UsingIso = false;
        UsingCab = false;
        UsingTar = false;
        SetSevenZipSolidArchive(false);
		DirList.Clear();
		ArcEntries.Clear();
		var entryFileInfo = new FileInfo(inFile);
        // The single entry takes the file name minus its last extension: "data.tar.Z" gives
        // "data.tar". A bare ".Z" gives an empty name, so the full name is used instead.
        var name = Path.GetFileNameWithoutExtension(entryFileInfo.Name);
        if (string.IsNullOrWhiteSpace(name))
		{
			name = entryFileInfo.Name;
		}

        // The size is the file's own length on disk. A missing file gives 0 bytes and the current
        // time.
        var size = entryFileInfo.Exists ? entryFileInfo.Length : 0L;
        var modifiedAt = entryFileInfo.Exists ? entryFileInfo.LastWriteTime : DateTime.Now;
        var attrs = entryFileInfo.Exists ? entryFileInfo.Attributes : System.IO.FileAttributes.Normal;
        var fileAttrs = FileUtils.FileAttrsToString(attrs);
		var fileEntry = new ArcEntry(GetCachedFileIcon(name),
			name, "", size, FileUtils.FormatSize(size, sSuffixes, pSuffixes), 0,
			"", 0, "", modifiedAt, modifiedAt.ToString(), fileAttrs, GetCachedFileType(name), false, false, "LZW", false, "", "",
			name, "Unix", 1, "", "", 0, 0, 0, "", "", 0);
		ArcEntries.Add(fileEntry);
		// Font install is decided from the inner name alone.
		btnInstallFonts.Visibility = IsFontPath(name) ? Visibility.Visible : Visibility.Collapsed;
		var extension = Path.GetExtension(name);
		// ExtList holds the inner name's extension ("data.tar" gives ".tar"), or is empty when
		// there is none.
		cArcStats = new ArcStats
		{
			ArcSize = size,
			ArcEntriesCount = 1,
			ArcComment = "--Z--",
			MinRatio = 0,
			AvgRatio = 0,
			MaxRatio = 0,
			DirEntriesCount = 0,
			LastModified = modifiedAt,
			ArcAttrs = attrs,
			ExtList = !string.IsNullOrEmpty(extension) ? new List<string> { extension } : new List<string>(),
			EntryList = ArcEntries,
			TotOrigSize = 0,
		};
		UpdateHeaderInfo(1);
		// There is no folder tree: the tree and splitter are hidden and the breadcrumb is set to
		// the root.
		tv1.RootNodes.Clear();
		tv1.Visibility = Visibility.Collapsed;
		splitter1.Visibility = Visibility.Collapsed;
		SetArchiveFolderItemsSource(ArcEntries);
		PrefetchLargeDragEntries(ArcEntries);
		SetBreadCrumb("");
		ApplyCurrentArchiveSort();
	}

	private async Task<bool> ReadIso(string inFile)
	{
		UsingZip = false;
		UsingIso = true;
		// Virtual-machine extensions go to the VHD reader and always report true, with its
		// exceptions passed to the caller. Everything else returns ReadCD's result.
		if (FileUtils.IsVMType(Path.GetExtension(inFile)))
		{
			await ReadVhdCoreAsync(inFile);
			return true;
		}
		else
		{
			return await ReadCD(inFile);
		}
	}

	/// <summary>
	/// Callers cannot await this async void method; failures from the core reader are shown in the
	/// error dialog.
	/// </summary>
	private async void ReadWim(string inFile)
	{
		try
		{
			await ReadWimCoreAsync(inFile);
		} catch (Exception ex)
		{
			await ShowArchiveReadErrorAsync(inFile, ex);
		}
	}

	private async Task ReadWimCoreAsync(string inFile)
	{
		VdDirCount = 0;
		VdFileCount = 0;
		UsingZip = false;
		UsingIso = true;
		DoUseUdf = true;
		ArcEntries.Clear();
		DirList.Clear();
		IsWimMode = true;
		using var FileIn = File.OpenRead(inFile);
		var wim = new WimFile(FileIn);
		// Reads ImageCount once and discards the value.
		_ = wim.ImageCount;
		rootNode = new TreeViewNode();
		rootNode.Content = Path.GetFileName(ActiveFile.Path);
		tv1.RootNodes.Add(rootNode);
		// Registers the DiscUtils format libraries before the image is read.
		DiscUtils.Complete.SetupHelper.SetupComplete();
		dWait = new dlgWait { XamlRoot = Content.XamlRoot };
		// The dialog is not awaited, so scanning runs while it is open; HideArchiveWaitDialogAsync
		// closes it below.
		ShowArchiveWaitDialogAsync();
		var HasFonts = false;
		for (var i = 0; i < wim.ImageCount; i++)
		{
			var dImage = wim.GetImage(i);
			// Maps each image index to its volume label.
			dicWimImages.Add(i, wim.GetImage(i).VolumeLabel);
			// DirList entries are prefixed with the image index, such as "1\Windows", so the same
			// path in two images stays distinct.
			await ScanWimDirectory("", "*", dImage, i);
			// Once one image has fonts, later images are not searched.
			if (!HasFonts)
			{
				HasFonts = FileUtils.SearchForFontFiles(dImage);
			}
		}
		await PopulateTreeView(rootNode, DirList);
		await HideArchiveWaitDialogAsync();
		if (HasFonts)
		{
			btnInstallFonts.Visibility = Visibility.Visible;
		}
		// Without directories the tree stays hidden. Otherwise the root is re-added alone,
		// expanded if it has children, and its contents are shown.
		if (DirList.Count < 1)
		{
			tv1.Visibility = Visibility.Collapsed;
			splitter1.Visibility = Visibility.Collapsed;
		}
		else
		{
			tv1.RootNodes.Clear();
			tv1.RootNodes.Add(rootNode);
			tv1.Visibility = Visibility.Visible;
			splitter1.Visibility = Visibility.Visible;
			rootNode.IsExpanded = rootNode.HasChildren;
			if (tv1.RootNodes.Count == 0)
			{
				ShowDataByNode(null, IsObfuscationActive);
			}
			else
			{
				ShowDataByNode(tv1.RootNodes.First(), IsObfuscationActive);
			}
			// WIM tools are offered only when at least one directory was found.
			btnWimTools.Visibility = Visibility.Visible;
		}
	}

	public void ReadVM(string inFile)
	{
		var extension = Path.GetExtension(inFile).ToLower();
		// Every extension is routed through ReadVHD, which reports errors in its own dialog.
		ReadVHD(inFile);
	}

	public async void ReadVHD(string inFile)
	{
		try
		{
			await ReadVhdCoreAsync(inFile);
		} catch (Exception ex)
		{
			await ShowArchiveReadErrorAsync(inFile, ex);
		}
	}

	private async Task ReadVhdCoreAsync(string inFile)
	{
		UsingZip = false;
		UsingIso = true;
		DoUseUdf = true;
		ArcEntries.Clear();
		DirList.Clear();
		DiscUtils.Complete.SetupHelper.SetupComplete();
		dWait = new dlgWait { XamlRoot = Content.XamlRoot };
		ShowArchiveWaitDialogAsync();
		rootNode = new TreeViewNode();
		rootNode.Content = ActiveFile.DisplayName;
		tv1.RootNodes.Add(rootNode);
		VdFileCount = 0;
		VdDirCount = 0;
		var volMgr = new DiscUtils.VolumeManager();
		// The disk is opened with Read access only, since browsing never writes to it. Any
		// failure here goes to the wrapper's error dialog.
		var disk = VirtualDisk.OpenDisk(inFile, FileAccess.Read);
		volMgr.AddDisk(disk);
		if (disk == null)
		{
			return;
		}
		// The directory walk runs off the UI thread; progress reaches the dialog through
		// DispatcherQueue.
		await Task.Run(async () =>
		{
			// Every file system detected on every physical volume is scanned into the same
			// DirList, without a volume prefix.
			foreach (VolumeInfo volume in volMgr.GetPhysicalVolumes())
			{
				var SuperFloppy = FileSystemManager.DetectFileSystems(volume);
				foreach (DiscUtils.FileSystemInfo fsInfo in SuperFloppy)
				{
					// Each file system is disposed after its scan, since only path strings and
					// counters are kept.
					using var fs = fsInfo.Open(volume);
					await ScanVdDirectory("", "*", fs);
					await Task.Delay(1);
				}
			}
			Task.Delay(1);
		});
		await PopulateTreeView(rootNode, DirList);
		await HideArchiveWaitDialogAsync();
		// Only paths were kept, so the disk is released once the tree has been built.
		disk.Dispose();
		btnInstallFonts.Visibility = (await FindArchiveFontsAsync()).Count > 0 ? Visibility.Visible : Visibility.Collapsed;
		if (DirList.Count < 1)
		{
			tv1.Visibility = Visibility.Collapsed;
			splitter1.Visibility = Visibility.Collapsed;
		}
		else
		{
			tv1.RootNodes.Clear();
			tv1.RootNodes.Add(rootNode);
			tv1.Visibility = Visibility.Visible;
			splitter1.Visibility = Visibility.Visible;
			rootNode.IsExpanded = rootNode.HasChildren;
			if (tv1.RootNodes.Count == 0)
			{
				ShowDataByNode(null, IsObfuscationActive);
			}
			else
			{
				ShowDataByNode(tv1.RootNodes.First(), IsObfuscationActive);
			}
		}
		SetBreadCrumb("");
		// The statistics use VdDirCount and VdFileCount as left by the scans.
		CollectVdStats();
		ApplyCurrentArchiveSort();
	}

	private async Task ScanWimDirectory(string path, string pattern, WimFileSystem image, int imageNumber)
	{
		// Depth-first: each subtree is awaited on Task.Run before the next sibling starts. The
		// file figure in the progress text is always 0 because WIM files are not counted.
		foreach (var directory in image.GetDirectories(path, pattern, SearchOption.TopDirectoryOnly))
		{
			DirList.Add($"{imageNumber}\\{directory}");
			VdDirCount += 1;
			await Task.Run(async () =>
			{
				await ScanWimDirectory(directory, pattern, image, imageNumber);
			});
			DispatcherQueue.TryEnqueue(DispatcherQueuePriority.Normal, () =>
			{
				dWait.SetMessage(string.Format(StringUtils.GetResString("waitImageDirectoriesFiles"), imageNumber, this.VdDirCount, 0));
			});
		}
	}

	private async Task ScanVdDirectory(string path, string pattern, DiscFileSystem fs)
	{
		try
		{
			// Each subdirectory is recorded, its own subtree scanned, then its files counted. An
			// exception ends listing at this level silently, and the directories already added
			// stay.
			foreach (var directory in fs.GetDirectories(path, pattern, SearchOption.TopDirectoryOnly))
			{
				DirList.Add(directory);
				VdDirCount += 1;
				await Task.Run(async () =>
				{
					await ScanVdDirectory(directory, pattern, fs);
					await ScanVdFiles(directory, fs);
				});
				DispatcherQueue.TryEnqueue(DispatcherQueuePriority.Normal, () =>
				{
					dWait.SetMessage(string.Format(StringUtils.GetResString("waitDirectoriesFiles"), VdDirCount, VdFileCount));
				});
			}
		}
		catch
		{
			await Task.Delay(1);
		}
	}

	public void CollectVdStats()
	{
		cArcStats = new();
		cArcStats.ArcSize = FileUtils.GetStorageFileSizeAsync(ActiveFile);
		cArcStats.DirEntriesCount = VdDirCount;
		cArcStats.ArcEntriesCount = VdFileCount;
		// Counts are shown with thousands separators, for example 12345 as "12,345".
		sbStasBtnFilesText.Text = String.Format("{0:#,0}", cArcStats.ArcEntriesCount);
		sbStasBtnFoldersText.Text = String.Format("{0:#,0}", cArcStats.DirEntriesCount);
		UpdateEntriesToolTip();
	}

	private async Task ScanVdFiles(string path, DiscFileSystem fs)
	{
		try
		{
			// Adds the number of files fs lists for this path to VdFileCount. A listing error
			// leaves the count as it was.
			foreach (var file in fs.GetFiles(path, @"*.*"))
			{
				VdFileCount += 1;
			}
		}
		catch
		{
			await Task.Delay(1);
		}
	}

	public async void GetVdFiles(VirtualDisk? vDisk, List<ArcEntry> mEntries, string vPath = "\\", string vSearchPattern = "*", SearchOption vSearch = SearchOption.TopDirectoryOnly)
	{
		// A disk opened here is owned here and disposed in finally; a disk passed in by the caller
		// is left open.
		var DisposeVdisk = false;
		try
		{
		if (vDisk == null)
		{
			vDisk = VirtualDisk.OpenDisk(ActiveFile.Path, FileAccess.Read);
			DisposeVdisk = true;
		}
		// Guarantees a leading separator, so "Windows" becomes "\Windows".
		if (!vPath.StartsWith('\\'))
		{
			vPath = $"{Path.DirectorySeparatorChar}{vPath}";
		}
		var volMgr = new DiscUtils.VolumeManager();
		volMgr.AddDisk(vDisk);
		var i = 0;
		foreach (VolumeInfo volume in volMgr.GetPhysicalVolumes())
		{
			var SuperFloppy = FileSystemManager.DetectFileSystems(volume);
			foreach (DiscUtils.FileSystemInfo fsInfo in SuperFloppy)
			{
				using var fs = fsInfo.Open(volume);
				try
				{
					vPath.TrimStart(Path.DirectorySeparatorChar);
					foreach (var vFile in fs.GetFiles($"{vPath}", "*", vSearch))
					{
						DiscFileInfo? vFileInfo = fs.GetFileInfo(vFile);
						var vSize = vFileInfo.Length;
						var iconImg = GetCachedFileIcon(vFile);
						float infRatio = 1;
						// Keys and folders drop the leading separator. The packed size equals the
						// size and the ratio text is "0%".
						var entry = new ArcEntry(iconImg,
							Path.GetFileName(vFile.TrimStart(Path.DirectorySeparatorChar)), Path.GetDirectoryName(vFile.TrimStart(Path.DirectorySeparatorChar)), vSize, FileUtils.FormatSize(vSize, sSuffixes, pSuffixes), vSize, FileUtils.FormatSize(vSize, sSuffixes, pSuffixes), 0, "0%",
							vFileInfo.LastWriteTime, vFileInfo.LastWriteTime.ToString(), FileUtils.FileAttrsToString(vFileInfo.Attributes), GetCachedFileType(vFile), false, false, "", false, "", "", vFile.TrimStart(Path.DirectorySeparatorChar), "", infRatio, "", "", 0, 0, 0, "", "", 0);
						mEntries.Add(entry);
						i += 1;
						DispatcherQueue.TryEnqueue(DispatcherQueuePriority.Normal, () =>
						{
							dWait.SetMessage(string.Format(StringUtils.GetResString("waitFilesFound"), i));
						});
						// Yields between files so the queued progress messages can run.
						await Task.Delay(1);
					}
				}
				catch { }
			}
		}
		}
		catch (Exception ex)
		{
			await ShowArchiveReadErrorAsync(ActiveFile.Path, ex);
		}
		finally
		{
			if (DisposeVdisk)
			{
				vDisk?.Dispose();
			}
		}
		// Runs even after an error dialog, so lv1 is bound to whatever mEntries holds.
		dWait.Hide();
		lv1.ItemsSource = mEntries;
	}

	public void ReadVDI(string inFile)
	{
		DiscUtils.Complete.SetupHelper.SetupComplete();
		VirtualDisk.OpenDisk(inFile, FileAccess.Read);
		// Opens the image as a VDI disk, read-only.
		var disk = new DiscUtils.Vdi.Disk(inFile, FileAccess.Read);
		DiscUtils.Complete.SetupHelper.SetupComplete();
		var volMgr = new DiscUtils.VolumeManager(disk);
		var SuperFloppy = volMgr.GetLogicalVolumes();
		// Walks every logical volume and each file system detected on it; listing errors are
		// ignored per file system.
		foreach (var volume in SuperFloppy)
		{
			var little = FileSystemManager.DetectFileSystems(volume);
			foreach (DiscUtils.FileSystemInfo fsInfo in little)
			{
				using var fs = fsInfo.Open(volume);
				try
				{
					foreach (var entry in fs.GetFileSystemEntries("", "*.*"))
					{
					}
				}
				catch { }
			}
		}
	}

	public async void ReadUDF(string inFile)
	{
		// Same wrapper pattern as ReadWim: the core reader's exceptions end in the error dialog.
		try
		{
			await ReadUdfCoreAsync(inFile);
		} catch (Exception ex)
		{
			await ShowArchiveReadErrorAsync(inFile, ex);
		}
	}
}
