/*
 * Wraps the Windows folder and save pickers and turns their results into paths, StorageFolder
 * objects or a StorageFile. Two of the three pickers are parented to the window supplied by
 * OperationEnvironment, while SaveFile uses the currently active window handle.
 * PickMultipleFolderssAsync builds on PickFolderPaths, so both report cancellation as null. The
 * file also writes a two-section text map beside an archive, supplies a descending comparer for
 * access-list entries, and declares enums for overwrite choices, size tiers and VHD flag bits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;
using System.Threading.Tasks;
using Vanara.PInvoke;
using Windows.Storage;
using Windows.Storage.AccessCache;
using Windows.Storage.Pickers;
using WinRT.Interop;
using static Microsoft.UI.Xaml.Application;
using static System.Environment;
using static PridaRo.Utils.FileUtils;
namespace PridaRo.Utils
{
    internal static partial class FileUtils
    {
        /// <summary>
        /// omAsk sits at -1, outside the 0 to 3 range used by the concrete actions.
        /// </summary>
        public enum OverwriteMode
        {
            omAsk = -1,
            omOverwrite = 0,
            omOverwriteIfNewer = 1,
            omKeepCopy = 2,
            omSkip = 3
        };

        /// <summary>
        /// mFolderSize and mIconSize share the values 0 to 3 in the same order, so a cast between
        /// them keeps the same tier.
        /// </summary>
        public enum mFolderSize
        {
            small = 0,
            large = 1,
            xlarge = 2,
            jumbo = 3
        }
        public enum mIconSize
        {
            mSmall = 0,
            mLarge = 1,
            mXLarge = 2,
            mJumbo = 3
        }

        // Flags per il VHD_HEADER.Flags
        public enum VhdFeatureFlags : Int32
        {
            /// <summary>
            /// Each member is a distinct bit, so values can be combined with | and tested with
            /// &amp;, and None is the empty set.
            /// </summary>
            None = 0x0,
            Reserved = 0x1,
            Temporary = 0x2,
            Reserved2 = 0x4
        }

        // Flags per il VHD Footer.Saved State field
        public enum VhdSavedStateFlags : Int32
        {
            /// <summary>
            /// Same bit-flag layout as above, with SavedStatePresent in bit 0.
            /// </summary>
            None = 0x0,
            SavedStatePresent = 0x1,
            Reserved = 0x2
        }

        public static async System.Threading.Tasks.Task<List<string>> PickFolderPaths(
            PickerLocationId idLocation,
            PickerViewMode vMode,
            Microsoft.UI.Xaml.Window? owner = null)
        {
            // When no owner is passed, this falls back to the OperationEnvironment window, and the
            // picker is tied to that window's AppWindow id.
            Microsoft.UI.Xaml.Window? resolvedOwner = owner ?? OperationEnvironment.Window();

            System.Collections.Generic.IReadOnlyList<Microsoft.Windows.Storage.Pickers.PickFolderResult> results =
                await new Microsoft.Windows.Storage.Pickers.FolderPicker(resolvedOwner.AppWindow.Id)
                {
                    SuggestedStartLocation = ConvertPickerLocationId(idLocation),
                    ViewMode = ConvertPickerViewMode(vMode),
                }.PickMultipleFoldersAsync();

            // Cancelling or choosing nothing yields null rather than an empty list, so callers
            // must test for null.
            if (results == null || results.Count == 0)
            {
                return null;
            }

            List<string> paths = new List<string>();
            foreach (Microsoft.Windows.Storage.Pickers.PickFolderResult result in results)
            {
                // Results with a blank path are dropped, so the list can still be empty even when
                // results came back.
                if (!string.IsNullOrWhiteSpace(result.Path))
                {
                    paths.Add(result.Path);
                }
            }

            return paths;
        }

        public static async System.Threading.Tasks.Task<List<StorageFolder>> PickMultipleFolderssAsync(
            PickerLocationId idLocation,
            PickerViewMode vMode,
            Microsoft.UI.Xaml.Window? owner = null)
        {
            List<string> paths = await PickFolderPaths(idLocation, vMode, owner);
            // PickFolderPaths may return null or an empty list, and both are reported here as
            // null.
            if (paths == null || paths.Count == 0)
            {
                return null;
            }

            List<StorageFolder> folders = new List<StorageFolder>();
            foreach (string path in paths)
            {
                // Folders are opened one after another, and if any path cannot be opened, the
                // exception ends the whole call with no partial list.
                folders.Add(await StorageFolder.GetFolderFromPathAsync(path));
            }

            return folders;
        }

        public static async Task<StorageFile> SaveFile(PickerLocationId idLocation, List<Tuple<String, List<String>>> tFilters)
        {
            var savePicker = new Windows.Storage.Pickers.FileSavePicker();
            // tFilters must not be null here, since foreach would throw. Each tuple adds a choice
            // named by Item1 with the extensions in Item2, for example ("Text", [".txt"]).
            foreach (var ItemTuple in tFilters)
                savePicker.FileTypeChoices.Add(ItemTuple.Item1, ItemTuple.Item2);

            // This WinRT picker needs a window handle before it is shown, so it is initialized
            // with the active window instead of OperationEnvironment.
            var owner = WinUIEx.HwndExtensions.GetActiveWindow();
            WinRT.Interop.InitializeWithWindow.Initialize(savePicker, owner);

            // Set suggested start location
            savePicker.SuggestedStartLocation = idLocation;

            // Returns null when the user cancels.
            return await savePicker.PickSaveFileAsync();
        }

        public static async System.Threading.Tasks.Task<string> PickSaveFilePathAsync(
            PickerLocationId idLocation,
            string suggestedFileName = null,
            string defaultFileExtension = null,
            string commitButtonText = null,
            List<Tuple<String, List<String>>> tFilters = null)
        {
            // There is no owner parameter here, so a missing window becomes an
            // InvalidOperationException before anything is shown.
            Microsoft.UI.Xaml.Window owner = OperationEnvironment.Window.Invoke()
                ?? throw new System.InvalidOperationException("No picker owner is available.");

            Microsoft.Windows.Storage.Pickers.FileSavePicker savePicker = new Microsoft.Windows.Storage.Pickers.FileSavePicker(owner.AppWindow.Id)
            {
                SuggestedStartLocation = ConvertPickerLocationId(idLocation)
            };

            // Each optional setting is applied only when it is not blank; otherwise the picker
            // keeps its own default.
            if (!string.IsNullOrWhiteSpace(suggestedFileName))
            {
                savePicker.SuggestedFileName = suggestedFileName;
            }

            if (!string.IsNullOrWhiteSpace(defaultFileExtension))
            {
                savePicker.DefaultFileExtension = defaultFileExtension;
            }

            if (!string.IsNullOrWhiteSpace(commitButtonText))
            {
                savePicker.CommitButtonText = commitButtonText;
            }

            // A null filter list is treated as empty.
            foreach (Tuple<String, List<String>> itemTuple in tFilters ?? new List<Tuple<String, List<String>>>())
            {
                savePicker.FileTypeChoices.Add(itemTuple.Item1, itemTuple.Item2);
            }

            Microsoft.Windows.Storage.Pickers.PickFileResult file = await savePicker.PickSaveFileAsync();
            // Null when the user cancels, otherwise the chosen full path.
            return file?.Path;
        }

        public static async Task<StorageFile> SaveDeobfuscateMap(string ArcName, Dictionary<string, string> ObFiles)
        {
            // Apri la cartella dell'archivio e crea subito il file .deob
            var docPath = GetFolderPath(Environment.SpecialFolder.MyDocuments);
            StorageFolder folder = await StorageFolder.GetFolderFromPathAsync(Path.GetDirectoryName(ArcName));
            // The map sits beside the archive and shares its base name, so D:\x\data.zip gives
            // D:\x\data.deob, replacing any earlier file.
            StorageFile file = await folder.CreateFileAsync(Path.GetFileNameWithoutExtension(ArcName) + ".deob", CreationCollisionOption.ReplaceExisting);

            // Scrivo i dati in formato .INI
            string sContents = "[INFO]" + Environment.NewLine;
            sContents += "Archive=" + ArcName + Environment.NewLine;
            // Local time written as eight date digits, a space, @ and 24-hour time, with a space
            // kept after the equals sign.
            sContents += "Created= " + DateTime.Now.ToString("yyyyMMdd @HH:mm:ss") + Environment.NewLine;
            sContents += "[FILES]" + Environment.NewLine;

            // Salvo i dati del file
            await FileIO.AppendTextAsync(file, sContents);

            // Each pair is written reversed as value=key, so key a.txt with value f01 becomes the
            // line f01=a.txt, and every line is a separate append.
            foreach (var item in ObFiles)
            {
                // Salvo i dati sul file
                string sNewItem = item.Value + "=" + item.Key;
                sNewItem += Environment.NewLine;
                await FileIO.AppendTextAsync(file, sNewItem);
            }
            return file;
        }
    }

    internal class MRUComparer : IComparer<AccessListEntry>
    {
        /// <summary>
        /// Orders by Metadata in descending string order, so "9" comes before "10". An empty
        /// Metadata on either side counts as equal to anything.
        /// </summary>
        public int Compare(AccessListEntry x, AccessListEntry y)
        {
            string a = x.Metadata;
            string b = y.Metadata;

            if (a == string.Empty || b == string.Empty)
                return 0;

            return b.CompareTo(a);
        }
    }

    public class FolderInfo
    {
        /// <summary>
        /// The count is stored apart from nFoldersList, and nothing here keeps the two equal.
        /// </summary>
        public Int64 nFoldersCount;
        public string[] nFoldersList;
    }
}
