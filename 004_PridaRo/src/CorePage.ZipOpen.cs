using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Zip;
using IniParser;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Storage;
using Windows.Storage.Pickers;
using WinUIEx;
using PridaRo.Dialogs;
using PridaRo.Utils;
using Path = System.IO.Path;

namespace PridaRo;

public sealed partial class CorePage
{
	private async Task<bool> OpenArchiveAtPathAsync(
		string? restorePath,
		bool AskForDeobfuscation)
	{
		// All four format flags are written so none from a previously opened format stays set.
		UsingZip = true;
		UsingIso = false;
		UsingCab = false;
		UsingTar = false;

		// A null restorePath becomes an empty string; the normalized result later picks the tree
		// node to select and the breadcrumb.
		string normalized =
			FileUtils.RemoveTrailingSlash(restorePath ?? string.Empty);
		string targetPath = 
			NormalizeArchivePath(normalized);

		SetSevenZipSolidArchive(false);
		
		// Entries and directories from the previous archive are dropped before the index is
		// rebuilt.
		ArcEntries.Clear();
		DirList.Clear();

		IsObfuscationActive = false;

		HasMacOsMetadata = false;
		IgnoreMacOsMetadataOnExtract = false;

		btnZipObfuscated.Visibility = Visibility.Collapsed;
		MainWindow.mMnuObfuscateZip?.Visibility = ArchiveObfuscation.IsZip(ActiveFile?.Path)
			? Visibility.Visible : Visibility.Collapsed;
		MainWindow.mMnuDeObfuscateTools?.Visibility = Visibility.Collapsed;
		MainWindow.mMnuRemoveMacOsMetadata?.Visibility = Visibility.Collapsed;

		dWait = new dlgWait
		{
			XamlRoot = Content.XamlRoot,
			TitleText = StringUtils.GetResString("waitScanningArchive"),
		};

		if (AskForDeobfuscation)
		{
			ContentDialogResult dialogResult =
				await new PridaRo.Dialogs.dlgAskDeobfuscation { XamlRoot = Content.XamlRoot }.ShowAsync();

			if (dialogResult == ContentDialogResult.Primary)
			{
				FileOpenPicker fileOpenPicker = new();
				WinRT.Interop.InitializeWithWindow.Initialize(fileOpenPicker, OwnerWindowHandle);
				fileOpenPicker.SuggestedStartLocation =
					PickerLocationId.Desktop;
				fileOpenPicker.FileTypeFilter.Add(".deob");
				fileOpenPicker.ViewMode = PickerViewMode.List;
				fileOpenPicker.CommitButtonText = "Load";

				StorageFile? file = await fileOpenPicker.PickSingleFileAsync();

				if (file != null)
				{
					// A new dictionary per load keeps mappings from an earlier .deob file from
					// carrying over.
					mDeobfuscationList = new Dictionary<string, string>();
					DeObFile = file.Path;
					FileIniDataParser iniFile = new();

					try
					{
						var keys = iniFile
							.ReadFile(DeObFile)
							.Sections
							.GetSectionData("FILES")
							.Keys;

						// Only a missing key collection aborts the open; a parse failure in the
						// catch below shows the same message but opening continues.
						if (keys == null)
						{
							ShowInfoBar(
								StringUtils.GetResString("localizedMessage080D8E9DC762"),
								StringUtils.GetResString("localizedMessage85171E3207AB"),
								InfoBarSeverity.Error,
								true,
								"",
								"");
							return false;
						}

						keys.ToList().ForEach(key =>
						{
							var keyName = key.KeyName;
							var value = key.Value;
							// Add throws on a duplicate key name, which lands in the catch below
							// with the entries added so far kept.
							mDeobfuscationList.Add(keyName, value);
						});
					}
					catch (Exception)
					{
						ShowInfoBar(
							StringUtils.GetResString("localizedMessage080D8E9DC762"),
							StringUtils.GetResString("localizedMessage85171E3207AB"),
							InfoBarSeverity.Error,
							true,
							"",
							"");
					}
				}
			}

			btnZipObfuscated.Visibility = Visibility.Visible;
			MainWindow.mMnuObfuscateZip?.Visibility = Visibility.Collapsed;
			MainWindow.mMnuDeObfuscateTools?.Visibility = Visibility.Visible;
			IsObfuscationActive = true;
			CanAdd = false;
			MainWindow.mBtnAddFile?.IsEnabled = false;

			if (prefs.UiShowAddBtnTipForObfuscatedZip && MainWindow.mBtnAddFileTip is not null)
			{
				MainWindow.mBtnAddFileTip.Subtitle =
					StringUtils.GetResString("cbAddBtnObfuscatedZipTipMessage");

				MainWindow.mBtnAddFileCheck.Checked += (s, e) =>
				{
					prefs.UiShowAddBtnTipForObfuscatedZip = false;
				};

				MainWindow.mBtnAddFileCheck.Unchecked += (s, e) =>
				{
					prefs.UiShowAddBtnTipForObfuscatedZip = true;
				};

				// Display the tooltip to let user knows he cannot add files
				// in this kind of archive
				MainWindow.mBtnAddFileTip.IsOpen = true;
			}
		}     // AskDeobfuscation
		else
		{
			MainWindow.mMnuObfuscateZip?.Visibility = ArchiveObfuscation.IsZip(ActiveFile?.Path)
				? Visibility.Visible : Visibility.Collapsed;
		}

		// The task is discarded so the wait dialog stays up while scanning continues; it is hidden
		// after the tree is built or on a ZipException.
		_ = ShowArchiveWaitDialogAsync();

		try
		{
			using ZipFile zipFile = new ZipFile(ActiveFile.Path);
			int filesCount = (int)zipFile.Count;
			UpdateHeaderInfo(zipFile.Count);
			HasMacOsMetadata = DetectMacOsMetadata(zipFile);
			MainWindow.mMnuRemoveMacOsMetadata?.Visibility = HasMacOsMetadata
				? Visibility.Visible
				: Visibility.Collapsed;

			if (HasMacOsMetadata)
			{
				ShowInfoBar(
					StringUtils.GetResString("localizedMessage7C68982C3024"),
					StringUtils.GetResString("localizedMessageE3E8B512C70C"),
					InfoBarSeverity.Warning,
					true,
					StringUtils.GetResString("localizedMessageA39E8BA300F9"),
					"");
			}
			int indexedEntries = BuildZipNavigationIndex(
				zipFile,
				deobfuscationList: IsObfuscationActive
					? mDeobfuscationList
					: null);

			if (indexedEntries > 0)
			{
				btnInstallFonts.Visibility = Visibility.Visible;
			}

			rootNode = new TreeViewNode
			{
				Content = Path.GetFileName(ActiveFile.Path)
			};
			await PopulateTreeView(rootNode, DirList);

			// With no directories the tree and splitter are hidden, although the root node was
			// still populated.
			if (DirList.Count < 1)
			{
				tv1.RootNodes.Clear();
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
			}

			await HideArchiveWaitDialogAsync();

			// An empty tree means no node is selected, so ShowDataByNode receives null.
			TreeViewNode? selectedNode = tv1.RootNodes.Count == 0
				? null
				: SelectTreeNode(targetPath);
				
			ShowDataByNode(selectedNode, IsObfuscationActive);
			SetBreadCrumb(targetPath);

			// Statistics are collected without awaiting, so sorting applies at once.
			_ = CollectZipStats();
			ApplyCurrentArchiveSort();
		}
		catch (ZipException ex)
		{
			await HideArchiveWaitDialogAsync();

			// A ZipException is handed to the repair check instead of the generic read error.
			await ChkRepairZipAsync(ex);
			return false;
		}
		catch (Exception ex)
		{
			await ShowArchiveReadErrorAsync(ActiveFile?.Path, ex);
			return false;
		}

		return true;
	}
}
