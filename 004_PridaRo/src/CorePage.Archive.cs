using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.UI.Xaml.Controls;
using PridaRo.Utils;

namespace PridaRo;

public sealed partial class CorePage
{
	/// <summary>
	/// Writes the nested archive back into its parent archive right away
	/// </summary>
	private async Task Store_SizeChanged()
	{
		// Nothing to sync when this page is not a nested archive or its extracted file is gone;
		// returning quietly keeps the caller unaffected.
		if (NestedArchiveContext?.ParentPage is null ||
			ActiveFile is null ||
			!File.Exists(ActiveFile.Path))
		{
			return;
		}

		// Recorded before the update runs, so the time reflects when this explicit sync was
		// requested, not when it finished.
		nestedArchiveLastExplicitSyncUtc = DateTime.UtcNow;

		// Drop any pending delayed update, this one replaces it
		CancellationTokenSource? pendingDelay = Interlocked.Exchange(ref nestedArchiveUpdateDelay, null);
		pendingDelay?.Cancel();
		pendingDelay?.Dispose();

		// Serializes parent updates so this write never overlaps a delayed update that already
		// passed its cancellation check.
		await nestedArchiveUpdateLock.WaitAsync();
		try
		{
			// The token is None on purpose: once started, an explicit sync runs to completion even
			// if a later call cancels pending delays.
			await NestedArchiveContext.ParentPage.UpdateNestedArchiveEntryAsync(
				NestedArchiveContext.EntryPath,
				ActiveFile.Path,
				CancellationToken.None);
		}
		finally
		{
			nestedArchiveUpdateLock.Release();
		}
	}

	/// <summary>
	/// Handles the logic when user want to test a zip archive
	/// </summary>
	private async Task TestZipArchiveAsync()
	{
		if (ActiveFile is null || string.IsNullOrWhiteSpace(ActiveFile.Path))
		{
			return;
		}

		// Only .zip archives can be tested
		if (!UsingZip && !FileUtils.IsZipType(ActiveFile.Path))
		{
			ShowInfoBar(StringUtils.GetResString("localizedMessage22129E22D862"),
				StringUtils.GetResString("localizedMessageA96FC59862A8"),
				InfoBarSeverity.Warning,
				true);

			return;
		}

		// The test and repair flows create a new wait dialog each time, so Hide below always
		// closes the one just shown.
		dWait = new()
		{
			XamlRoot = Content.XamlRoot,
			TitleText = StringUtils.GetResString("waitTestingZip"),
		};

		// Not awaited, because ShowAsync completes only when the dialog closes; the test must run
		// while it is shown.
		_ = dWait.ShowAsync();

		// Call the manager method to test the .zip archive
		ZipRepairResult result = await Task.Run(() => TestZipArchive(ActiveFile!.Path));

		//Hide the "dlgWait" Dialog
		dWait.Hide();

		if (result.IsOk)
		{
			ShowInfoBar(StringUtils.GetResString("localizedMessageC904C8B7F84A"),
				StringUtils.GetResString("localizedMessage87CD501447B7"),
				InfoBarSeverity.Success,
				true);
			
		}
		else
		{
			// We need the user's permission to correct the .zip archive
			ContentDialog dlgAsk = new()
			{
				XamlRoot = Content.XamlRoot,
				Title = StringUtils.GetResString("localizedMessage16D3B7FD3A91"),
				Content = string.Format(StringUtils.GetResString("localizedMessage05CC418A91CB"), result.Message),
				PrimaryButtonText = StringUtils.GetResString("localizedMessage293EA5D5B307"),
				SecondaryButtonText = StringUtils.GetResString("commonCancel"),
				DefaultButton = ContentDialogButton.Primary
			};

			ContentDialogResult r = await dlgAsk.ShowAsync();

			if (r != ContentDialogResult.Primary)
			{
				ShowInfoBar(StringUtils.GetResString("localizedMessageC904C8B7F84A"),
					StringUtils.GetResString("localizedMessage1E09C4E86B45"),
					InfoBarSeverity.Warning,
					true);

				return;
			}

			// Display the wait dialog
			dWait = new()
			{
				XamlRoot = Content.XamlRoot,
				TitleText = StringUtils.GetResString("waitRepairingZip"),
			};

			_ = dWait.ShowAsync();

			// Repair the .zip archive
			ZipRepairResult repairResult = await Task.Run(() => RepairZipArchive(ActiveFile!.Path));

			//Hide the "dlgWait" Dialog
			dWait.Hide();

			if (repairResult.IsOk)
			{
				// We need to reload the archive
				ReadZip(false);

				ShowInfoBar(StringUtils.GetResString("localizedMessage456D944EEAB2"),
					repairResult.Message,
					InfoBarSeverity.Success,
					true);
			}
			else
			{
				ShowInfoBar(StringUtils.GetResString("localizedMessage3C404C6A970B"),
					repairResult.Message,
					InfoBarSeverity.Error,
					true);
			}
		}
	}

	/// <summary>
	/// Returns false only when the user accepted the commit and writing back failed; true means
	/// closing may proceed.
	/// </summary>
	protected async Task<bool> TryCommitEditedArchiveBeforeCloseAsync()
	{
		// Only the temporary copy used for file editing has to be committed back.
		if (!CanUpdateTemporaryFilesInActiveArchive() ||
			ActiveFile is null ||
			string.IsNullOrWhiteSpace(ActiveFile.Path) ||
			!File.Exists(ActiveFile.Path))
		{
			return true;
		}

		if (tmpExtractedFiles is null ||
			tmpExtractedFiles.Count == 0 ||
			tmpExtractedArchiveEntries is null)
		{
			return true;
		}

		var modifiedFiles = new List<ModifiedTemporaryFile>();

		// Compare every temporary file with its archive entry path before showing UI.
		foreach (var entry in tmpExtractedFiles.ToList())
		{
			// Entries with a missing file, empty stored value or no known archive entry name are
			// skipped rather than failing the close.
			if (string.IsNullOrWhiteSpace(entry.Key) ||
				!File.Exists(entry.Key) ||
				string.IsNullOrWhiteSpace(entry.Value) ||
				!tmpExtractedArchiveEntries.TryGetValue(
					entry.Key,
					out string? archiveEntryName) ||
				string.IsNullOrWhiteSpace(archiveEntryName))
			{
				continue;
			}

			if (await IsTemporaryFileModifiedAsync(entry.Key, entry.Value))
			{
				modifiedFiles.Add(new ModifiedTemporaryFile(
					entry.Key,
					archiveEntryName));
			}
		}

		if (modifiedFiles.Count == 0)
		{
			return true;
		}

		string modifiedFilesPath = string.Join(
			Environment.NewLine,
			modifiedFiles.Select(modifiedFile => modifiedFile.ArchiveEntryName));

		ContentDialog askCommitChanges = new()
		{
			XamlRoot = Content.XamlRoot,

			// The temporary archive remains available when the user declines this prompt.
			PrimaryButtonText = StringUtils.GetResString("localizedMessage8B4CCD0EA2B0"),
			SecondaryButtonText = StringUtils.GetResString("commonNo"),
			DefaultButton = ContentDialogButton.Primary,
			Title = StringUtils.GetResString("localizedMessage8B5E501C9793"),
			Content = string.Format(
				StringUtils.GetResString("localizedMessageD9F3178EEDA1"),
				Environment.NewLine,
				Environment.NewLine,
				modifiedFilesPath)
		};

		ContentDialogResult result = await askCommitChanges.ShowAsync();

		// Only the explicit confirmation may start the temporary archive update.
		if (result != ContentDialogResult.Primary)
		{
			return true;
		}

		try
		{
			BeginTemporaryArchiveUpdateOperation();

			ShowTemporaryArchiveUpdateInfoBar(
				modifiedFiles.Count,
				succeeded: null);

			// Entries are written one at a time in list order on a worker thread, keeping the UI
			// responsive during archive rewrites.
			await Task.Run(() =>
			{
				// Apply changes in original selection order.
				foreach (var modifiedFile in modifiedFiles)
				{
					UpdateFileInActiveArchive(
						modifiedFile.ArchiveEntryName,
						modifiedFile.TemporaryPath);
				}
			});

			await RefreshActiveArchiveAfterTemporaryUpdateAsync();

			ShowTemporaryArchiveUpdateInfoBar(
				modifiedFiles.Count,
				succeeded: true);
		}
		catch (Exception ex)
		{
			ShowTemporaryArchiveUpdateInfoBar(
				modifiedFiles.Count,
				succeeded: false,
				errorMessage: ex.Message);

			// Temporary files are kept on failure so the edits are not lost and the close is
			// blocked.
			return false;
		}
		finally
		{
			EndTemporaryArchiveUpdateOperation();
		}

		// The archive now owns the committed content, so the temporary copies can go.
		foreach (var modifiedFile in modifiedFiles)
		{
			if (File.Exists(modifiedFile.TemporaryPath))
			{
				File.Delete(modifiedFile.TemporaryPath);
			}
		}
		
		return true;
	}
}
