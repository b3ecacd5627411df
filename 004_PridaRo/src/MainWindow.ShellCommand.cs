/*
 * Handles three jobs for the main window: running a staged shell extraction request, loading the
 * home screen's user picture and name, and resolving a drop that mixes archives with other items.
 * Shell extraction checks every path first. It then asks the extraction plan whether a destination
 * folder must be picked. For each distinct archive it opens a tab, waits for the initial load, and
 * extracts through a throwaway staging folder under local app data. A missing tab, a failed load,
 * a zip-bomb block or a failed extraction stops work on the remaining archives. The drop handler
 * turns the dialog's numeric response into opening tabs, appending to the current archive or
 * creating a new archive.
 */
using CommunityToolkit.WinUI.Controls;
using Microsoft.UI;
using Microsoft.UI.Input;
using Microsoft.UI.Text;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.Web.WebView2.Core;
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection.Metadata;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;
using Vanara.PInvoke;
using Windows.ApplicationModel;
using Windows.ApplicationModel.DataTransfer;
using Windows.Graphics;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.System;
using WinUIEx;
using PridaRo.Dialogs;
using PridaRo.Utils;

namespace PridaRo
{
    public sealed partial class MainWindow : WindowEx
    {
        private async Task ExecuteStagedShellCommandAsync(ShellCommandRequest request)
        {
            // Every path is checked before any tab or picker appears, so one missing file or
            // unsupported extension throws before any work starts; the extension is matched
            // case-insensitively against the open filters.
            foreach (string archivePath in request.Paths)
            {
                if (!File.Exists(archivePath) ||
                    !FileUtils.OpenFileFilters.Contains(Path.GetExtension(archivePath), StringComparer.OrdinalIgnoreCase))
                {
                    throw new InvalidDataException(RF("mainShellArchiveInvalidPath", archivePath));
                }
            }

            var plan = ShellExtractionPlan.FromCommand(request.CommandId);

            string? selectedDestination = plan.ChooseDestination
                ? await FileUtils.PickFolderPath(PickerLocationId.Desktop)
                : null;
            // A cancelled folder picker leaves the picked path empty, and the whole request ends
            // silently.
            if (plan.ChooseDestination && string.IsNullOrWhiteSpace(selectedDestination))
                return;

            // Case-insensitive de-duplication means "A.zip" and "a.ZIP" are extracted once;
            // destinations are read by the same index, so the plan must return at least one entry
            // per distinct archive.
            var archives = request.Paths.Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
            var destinations = plan.GetDestinations(archives, selectedDestination);
            for (int index = 0; index < archives.Length; index++)
            {
                string archivePath = archives[index];
                string destination = destinations[index];
                // The destination is checked for reparse points before the archive is even opened.
                ExtractionPathSafety.RejectReparsePoints(destination);
                StorageFile file = await StorageFile.GetFileFromPathAsync(archivePath);
                // The returned session folder is compared below with the one the tab actually
                // adopted.
                string session = FileUtils.CreateSessionFolder(out string tempDir);
                CorePage? page = await CreateArchiveTabAsync(file, session, tempDir);
                if (page is null)
                    return;

                // A discarded session must not retain its temporary folder.
                if (!string.Equals(page.CurrentSession, session, StringComparison.OrdinalIgnoreCase))
                {
                    // A non-recursive delete only removes an empty folder; a non-empty one raises
                    // IOException, which is swallowed like access errors.
                    try { Directory.Delete(session); }
                    catch (IOException) { }
                    catch (UnauthorizedAccessException) { }
                }

                ToggleShowWorkPanel(true);
                tab1.SelectedItem = page.myTabItem;

                // InitPage runs only for a page that has not loaded its archive yet, so a reused
                // tab is not initialised twice.
                if (!page.ArchiveLoaded)
                    page.InitPage();

                // The tab's initial load task is awaited; a failed load or a zip-bomb block ends
                // the request without extracting.
                if (!await page.InitialArchiveLoad ||
                    page.IsExtractionBlockedByZipBomb)
                    return;

                // Extract into an isolated working folder first.
                string staging = Path.Combine(Environment.GetFolderPath(
                        Environment.SpecialFolder.LocalApplicationData),
                    "ElmeNex X", "ShellExtractions", Guid.NewGuid().ToString("N"));
                // The fresh GUID-named staging path is checked before it is created, so the
                // extraction never writes through a redirected folder.
                ExtractionPathSafety.RejectReparsePoints(staging);
                Directory.CreateDirectory(staging);
                try
                {
                    // The progress callback queues an indeterminate dialog on the UI thread
                    // without waiting for it, then pauses 25 ms so the dialog can appear; a false
                    // result stops the remaining archives.
                    if (!await page.ExtractShellArchiveAsync(staging, null,
                        async progress =>
                        {
                            _ = DispatcherQueue.TryEnqueue(async () =>
                            {
                                progress.SetIndeterminate();
                                await progress.ShowAsync();
                            });
                            await Task.Delay(25);
                        },
                        destination: destination))
                    {
                        return;
                    }
                }
                finally
                {
                    // Because this sits in finally, the staging tree is removed recursively even
                    // after an early return or an exception from the extraction.
                    try { Directory.Delete(staging, recursive: true); }
                    catch (IOException) { }
                    catch (UnauthorizedAccessException) { }
                }
            }
        }

        /// <summary>
        /// The loop runs at most twice: if the custom picture cannot be read, the preference is
        /// reset to the system marker and the next pass takes the system branch.
        /// </summary>
        private async void LoadUserImagesAsync()
        {
            while (true)
            {
                if (prefs.UserProfilePicture == "---SYSTEM---")
                {
                    string PicPath = Path.Combine(PridaRo.Utils.FileUtils.GetZGAppFolder(), "userpic.png");
                    var bmp = await PridaRo.Utils.UserUtils.GetUserSystemPicture(true);

                    HomeUserPic.ProfilePicture = bmp;
                    break;
                }

                try
                {
                    StorageFile userPictureFile = await StorageFile.GetFileFromPathAsync(prefs.UserProfilePicture);

                    using var stream = await userPictureFile.OpenReadAsync();
                    var bitmap = new BitmapImage();
                    bitmap.SetSource(stream);

                    HomeUserPic.ProfilePicture = bitmap;
                    break;
                }
                catch
                {
                    //settings lost track of picture file. Set back to default
                    prefs.UserProfilePicture = "---SYSTEM---";
                }
            }

            // An empty name or the system marker falls back to the account's display name; any
            // other stored value is shown as it is.
            string? userDisplayName = prefs.UserDisplayName;

            if (string.IsNullOrEmpty(userDisplayName) || userDisplayName.Equals("---SYSTEM---"))
                //only update view when it is ready
                HomeUserDisplayNameTxt.Text = await PridaRo.Utils.UserUtils.GetCurrentUserDisplayNameAlt();
            else
                HomeUserDisplayNameTxt.Text = userDisplayName;
        }

        private async Task<bool> ProcessSelectionDropAsync(IReadOnlyList<IStorageItem> items)
        {
            // Returning false tells the caller the drop was not handled here; true means the
            // dialog took it, even when the user cancelled.
            if (items == null || items.Count == 0) return false;

            // Detect archive items
            var archives = items.OfType<StorageFile>()
                .Where(file => FileUtils.IsArchive(file.Path)).ToList();

            // If there are no archives or only archives, do nothing
            if (archives.Count == 0 || archives.Count == items.Count) return false;

            // The selected tab decides whether the dialog offers append options; appending needs a
            // page that can add and is not blocked as a zip bomb.
            CorePage? currentPage = GetCurrentCorePage(tab1.SelectedItem as TabViewItem);

            // Dialog choice
            dlgHomeDrop dlg = new()
            {
                XamlRoot = Content.XamlRoot,
                HasArchiveOpen = currentPage is not null && currentPage.CanAdd && !currentPage.IsExtractionBlockedByZipBomb,
                fItems = items
            };

            // Dismissing the dialog still counts as handled, so the caller does no default
            // processing.
            if (await dlg.ShowAsync() != ContentDialogResult.Primary)
            {
                return true;
            }

            // Folders and any non-archive files remain here, since only StorageFile items with an
            // archive path are filtered out.
            var filesToAdd = items.Where(item => item is not StorageFile file || !FileUtils.IsArchive(file.Path)).ToList();

            switch (dlg.Response)
            {
                // Open as a distinct archive, Open multiple
                case 100 or 110:
                    {
                        // Open each archive
                        foreach (var file in archives)
                        {
                            // Each archive gets its own session folder before its tab is created.
                            string tmpDir = FileUtils.CreateSessionFolder(out string currentSession);
                            DoCreateTab(file, tmpDir, currentSession);
                        }
                        break;
                    }

                // Append All archives to existing ones, Append
                case 200 or 210:
                    {
                        if (currentPage is not null)
                        {
                            // Response 200 appends every dropped item, archives included, while
                            // 210 appends only the archive files.
                            await currentPage.AddStorageItemsToCurrentArchiveAsync(dlg.Response == 200 ? items : archives.Cast<IStorageItem>().ToList());
                        }
                        break;
                    }

                // Open all and Add remaining items
                case 300:
                    {
                        // Open all archives
                        foreach (var file in archives)
                        {
                            string tmpDir = FileUtils.CreateSessionFolder(out string currentSession);
                            DoCreateTab(file, tmpDir, currentSession);
                        }

                        // Add other files/folders to active archive
                        if (currentPage is not null && filesToAdd.Count > 0)
                        {
                            await currentPage.AddStorageItemsToCurrentArchiveAsync(filesToAdd);
                        }
                        break;
                    }

                // Create new Archive
                case 400:
                    {
                        // All dropped items, archives included, become the contents of the new
                        // archive.
                        CreateArchiveFromDroppedItems(items);
                        break;
                    }
            }

            return true;
        }
    }
}
