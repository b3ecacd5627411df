using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using SevenZip;
using System;
using System.Buffers.Text;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Text.Json;
using Windows.Graphics;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.UI;
using WinRT;
using WinRT.Interop;
using WinUIEx;
using Microsoft.UI.Xaml.Markup;
using PridaRo.Dialogs;
using PridaRo.Utils;
using static Microsoft.UI.Xaml.Controls.AnimatedIcon;
using static PridaRo.Utils.FileUtils;
using static PridaRo.Utils.StringUtils;
namespace PridaRo
{
	public sealed partial class MainWindow : WindowEx
	{
		/// <summary>
		/// Steps run in this order: read profiles, pick a profile and script kind, make sure the
		/// browser is closed, pick a destination, then back up. Every early return ends the flow
		/// without calling the backup service.
		/// </summary>
		private async void MenuFlyoutItem_VivaldiProfileBackup_Click(object sender, RoutedEventArgs e)
		{
			IReadOnlyList<VivaldiProfileInfo> profiles;
			try
			{
				profiles = VivaldiBackupService.FindProfiles();
			}
			catch (Exception ex)
			{
				// A failure while discovering profiles is shown with its exception text, and no
				// picker dialog is built.
				await ShowBackupMessageAsync(RF("backupReadProfilesTitle", new object[] { "Vivaldi" }), RF("backupUnableToReadProfilesMessage", new object[] { "Vivaldi", ex.Message }));
				return;
			}
			// An empty result gets its own message instead of an empty picker, which also keeps
			// SelectedIndex 0 below valid.
			if (profiles.Count == 0)
			{
				await ShowBackupMessageAsync(RF("backupReadProfilesTitle", new object[] { "Vivaldi" }), RF("backupNoProfilesFoundMessage", new object[] { "Vivaldi" }));
				return;
			}
			ComboBox profilePicker = new ComboBox
			{
				Header = R("backupProfilePickerHeader"),
				ItemsSource = profiles,
				SelectedIndex = 0,
				HorizontalAlignment = HorizontalAlignment.Stretch
			};
			// All three options share one GroupName, so at most one is checked; "no script" starts
			// checked.
			RadioButton noScriptOption = new RadioButton
			{
				Content = R("backupNoRestoreScriptOption"),
				GroupName = "VivaldiRestoreScript",
				IsChecked = true
			};
			RadioButton powerShellOption = new RadioButton
			{
				Content = R("backupPowerShellScriptOption"),
				GroupName = "VivaldiRestoreScript"
			};
			RadioButton bashOption = new RadioButton
			{
				Content = R("backupBashScriptOption"),
				GroupName = "VivaldiRestoreScript"
			};
			StackPanel panel = new StackPanel
			{
				Spacing = 8,
				MinWidth = 420
			};
			panel.Children.Add(profilePicker);
			panel.Children.Add(new TextBlock
			{
				Text = R("backupRestoreScriptHeader"),
				Margin = new Thickness(0, 8, 0, 0)
			});
			panel.Children.Add(noScriptOption);
			panel.Children.Add(powerShellOption);
			panel.Children.Add(bashOption);
			panel.Children.Add(new TextBlock
			{
				Text = RF("backupChromiumWarningMessage", new object[] { "Vivaldi" }),
				TextWrapping = TextWrapping.Wrap,
				Opacity = 0.75,
				Margin = new Thickness(0, 8, 0, 0)
			});
			ContentDialog dialog = new ContentDialog
			{
				XamlRoot = Content.XamlRoot,
				Title = CreateProfileBackupDialogTitle("Vivaldi"),
				Content = panel,
				PrimaryButtonText = R("commonContinue"),
				CloseButtonText = R("commonCancel"),
				DefaultButton = ContentDialogButton.Primary
			};
			if (await dialog.ShowAsync() != ContentDialogResult.Primary)
			{
				return;
			}
			// SelectedItem is cast back to the profile type; if it is null, the flow stops
			// quietly.
			VivaldiProfileInfo profile = profilePicker.SelectedItem as VivaldiProfileInfo;
			if (profile == null)
			{
				return;
			}
			// The process name and display name are passed separately; a false result stops before
			// any file is picked.
			if (!await EnsureBrowserIsClosedForBackupAsync("vivaldi", "Vivaldi"))
			{
				return;
			}
			FileSavePicker savePicker = this.CreateSaveFilePicker();
			savePicker.DefaultFileExtension = ".zip";
			savePicker.SuggestedStartLocation = PickerLocationId.DocumentsLibrary;
			// The suggested name is Vivaldi_, then the profile name passed through
			// MakeSafeFileName, then a local timestamp in yyyyMMdd_HHmm form, then .zip.
			savePicker.SuggestedFileName = $"Vivaldi_{MakeSafeFileName(profile.Name)}_{DateTime.Now:yyyyMMdd_HHmm}.zip";
			savePicker.FileTypeChoices.Add(RF("backupFileTypeChoice", new object[] { "Vivaldi" }), new List<string> { ".zip" });
			StorageFile destination = await savePicker.PickSaveFileAsync();
			if (destination == null)
			{
				return;
			}
			// IsChecked is a nullable bool, so each option is compared to true. PowerShell wins
			// over Bash, and None is the fallback.
			BackupRestoreScript script = powerShellOption.IsChecked == true
				? BackupRestoreScript.PowerShell
				: (bashOption.IsChecked == true ? BackupRestoreScript.Bash : BackupRestoreScript.None);
			try
			{
				// The helper receives a factory that takes a progress reporter. The success
				// message appears only when the helper returns true, and a false result shows
				// nothing.
				if (await RunProfileBackupWithProgressAsync(RF("backupCreatingProgressTitle", new object[] { "Vivaldi" }), "Vivaldi", progress => VivaldiBackupService.CreateBackupAsync(profile, destination.Path, script, progress)))
				{
					await ShowBackupMessageAsync(RF("backupCompletedTitle", new object[] { "Vivaldi" }), RF("backupProfileSavedMessage", new object[] { profile.Name, destination.Path }));
				}
			}
			catch (Exception ex)
			{
				await ShowBackupMessageAsync(RF("backupFailedTitle", new object[] { "Vivaldi" }), RF("backupProfileFailedMessage", new object[] { "Vivaldi", ex.Message }));
			}
		}

		/// <summary>
		/// The tag must split on '|' into exactly three parts: target extension, pick type, and a
		/// resource key for the picker text. For example, "cab|x|key" yields the parts "cab", "x"
		/// and "key". Any other count is ignored.
		/// </summary>
		private async void MenuBarItem_ExportSubMenu_ConvertTo_XXX(object sender, RoutedEventArgs e)
		{
			MenuFlyoutItem menuFlyoutItem = sender as MenuFlyoutItem;
			if (menuFlyoutItem != null)
			{
				string optionTag = menuFlyoutItem.Tag as string;
				if (optionTag != null)
				{
					string[] parts = optionTag.Split('|', StringSplitOptions.None);
					if (parts.Length != 3)
					{
						return;
					}
					CorePage page = GetCurrentCorePage(tab1.SelectedItem as TabViewItem);
					if (((page != null) ? page.ActiveFile : null) == null)
					{
						return;
					}
					bool isIso = IsISOType(page.ActiveFile.Path);
					bool isZip = IsZipType(page.ActiveFile.Path);
					// Only ISO or zip sources are handled, and a zip-to-zip request does nothing.
					if (isIso || isZip)
					{
						string targetExtension = parts[0];
						string pickType = parts[1];
						string t = R(parts[2]);
						if (!isZip || !targetExtension.Equals("zip", StringComparison.OrdinalIgnoreCase))
						{
							StorageFile file = await PickIsoConversionDestinationAsync(page.ActiveFile.Path, pickType, t);
							if (file != null)
							{
								try
								{
									// The same placeholder cleanup runs before converting and on
									// every path that doesn't succeed, including cancellation and
									// errors.
									MainWindow.DeleteEmptyArchivePlaceholder(file.Path);
									// Zip and 7z are detected from the destination path, while cab
									// is detected from the tag's extension. These targets go
									// through the compression dialog, and the rest use
									// ConvertArchiveAsync with options asked for first.
									if (IsZipType(file.Path) || Is7zType(file.Path) || targetExtension.Equals("cab", StringComparison.OrdinalIgnoreCase))
									{
										if (await ConvertArchiveWithCompressionDialogAsync(page.ActiveFile.Path, file, targetExtension))
										{
											ShowArchiveConversionSuccessInfoBar(page.ActiveFile.Path, file.Path);
										}
										else
										{
											MainWindow.DeleteEmptyArchivePlaceholder(file.Path);
										}
									}
									else if (await ConvertArchiveAsync(page.ActiveFile.Path, file.Path, targetExtension, await AskIsoSevenZipConversionOptionsAsync(targetExtension)))
									{
										ShowArchiveConversionSuccessInfoBar(page.ActiveFile.Path, file.Path);
									}
									else
									{
										MainWindow.DeleteEmptyArchivePlaceholder(file.Path);
									}
								}
								catch (OperationCanceledException)
								{
									// Cancellation only cleans up, while other exceptions also
									// show their message in a dialog.
									MainWindow.DeleteEmptyArchivePlaceholder(file.Path);
								}
								catch (Exception ex)
								{
									MainWindow.DeleteEmptyArchivePlaceholder(file.Path);
									await new ContentDialog
									{
										XamlRoot = Content.XamlRoot,
										Title = StringUtils.GetResString("archiveConversionFailed"),
										Content = ex.Message,
										CloseButtonText = R("commonOK"),
										DefaultButton = ContentDialogButton.Close
									}.ShowAsync();
								}
							}
						}
					}
				}
			}
		}

		private async void MenuFlyoutItem_Obfuscate_Click(object sender, RoutedEventArgs e)
		{
			// The path chain uses ?. so that a missing page or file reaches IsZip as null.
			if (ArchiveObfuscation.IsZip(GetCurrentCorePage((TabViewItem)tab1.SelectedItem)?.ActiveFile?.Path))
			{
				dlgAskObfuscation obfDlg = new dlgAskObfuscation();
				obfDlg.XamlRoot = Content.XamlRoot;
				if (await obfDlg.ShowAsync() == ContentDialogResult.Primary)
				{
					// The dialog's flags are read only after a Primary result, and the page is
					// looked up again from the selected tab.
					bool doStrict = obfDlg.DoStrictObfuscation;
					bool doExport = obfDlg.DoExportDeobFile;
					GetCurrentCorePage((TabViewItem)tab1.SelectedItem).DoObfuscateZip(doStrict, doExport);
				}
			}
		}

		private async void MenuFlyoutItem_ShareActiveArchive_Click(object sender, RoutedEventArgs e)
		{
			CorePage page = GetCurrentCorePage(tab1.SelectedItem as TabViewItem);
			// Sharing needs a loaded archive whose file still exists on disk.
			if (page == null || !page.ArchiveLoaded || page.ActiveFile == null || !File.Exists(page.ActiveFile.Path))
			{
				return;
			}
			try
			{
				StorageFile archiveFile = await StorageFile.GetFileFromPathAsync(page.ActiveFile.Path);
				// The single archive is shared, with its file name passed as the second argument.
				ShareStorageItems(new StorageFile[]
				{
					archiveFile
				}, archiveFile.Name);
			}
			catch (Exception ex)
			{
				// Failures from resolving the file or sharing it go to the general application
				// error handler.
				ShowApplicationError(ex);
			}
		}
	}

}
