/*
 * Extends the main window with three dialog and file helpers that share no state. One asks for a
 * compression level and maps the user's choice to a numeric level. One copies a packaged default
 * user picture into the app data folder, once. One closes a tab together with every tab nested
 * under it: it asks for confirmation when nested tabs exist, then closes them children first,
 * drops them from the most-recently-used list and the TabView, and afterwards refreshes the
 * affected group headers and the empty-tab state.
 */
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Windows.Foundation;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Shapes;
using Microsoft.UI.Xaml.Markup;
using Microsoft.Windows.Storage.Pickers;
using System.Drawing.Imaging;
using System.IO;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using PridaRo;
using PridaRo.Dialogs;
using PridaRo.Utils;
using Microsoft.Web.WebView2.Core;
using System.Threading;
using WinRT.Interop;
using ComboBox = Microsoft.UI.Xaml.Controls.ComboBox;
using CheckBox = Microsoft.UI.Xaml.Controls.CheckBox;
using MenuFlyoutSeparator = Microsoft.UI.Xaml.Controls.MenuFlyoutSeparator; //  per risolvere  Ambiguous reference
using Selector = Microsoft.UI.Xaml.Controls.Primitives.Selector;
using Window = Microsoft.UI.Xaml.Window;
using Timer = System.Timers.Timer;
using TreeView = Microsoft.UI.Xaml.Controls.TreeView;
using TreeViewNode = Microsoft.UI.Xaml.Controls.TreeViewNode;
using TreeViewItem = Microsoft.UI.Xaml.Controls.TreeViewItem;
using TreeViewItemInvokedEventArgs = Microsoft.UI.Xaml.Controls.TreeViewItemInvokedEventArgs;
using SevenZip;
using Microsoft.Deployment.Compression.Cab;
using Windows.ApplicationModel.DataTransfer;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.GZip;
using System.Data;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Foundation.Metadata;
using System.Runtime.CompilerServices;
using System.Runtime.Intrinsics.X86;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Linq;
using WinUIEx;
using Vanara.PInvoke;
using static System.Net.Mime.MediaTypeNames;
using Windows.Data.Pdf;
using static Vanara.PInvoke.Kernel32;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;
using Clipboard = Windows.ApplicationModel.DataTransfer.Clipboard;
using System.Windows;
using ListView = Microsoft.UI.Xaml.Controls.ListView;
using System.IO.Compression;
using Microsoft.Win32;
using CommunityToolkit.WinUI.Helpers;
using static PridaRo.MainWindow;
using static PridaRo.Utils.FileUtils;
using System.Windows.Forms.VisualStyles;
using System.ComponentModel.Design;
using static PridaRo.Utils.StringUtils;
using System.Windows.Forms;
using System.Diagnostics.Eventing.Reader;
using System.Security.Claims;
using Microsoft.Win32.SafeHandles;
using CommunityToolkit.WinUI.Controls;
using IListView = Microsoft.UI.Xaml.Controls.ListView;
using IMenuFlyoutItem = Microsoft.UI.Xaml.Controls.MenuFlyoutItem;
using ITreeViewItem = Microsoft.UI.Xaml.Controls.TreeViewItem;
using MessageBox = System.Windows.Forms.MessageBox;
using static System.Environment;

#pragma warning disable CS8600 // Conversione del valore letterale Null o di una possibile stringa Null in tipo non nullable.
#pragma warning disable CS8602 // Deferenzia di un valore possibile Null.
#pragma warning disable CS8604 // Possibile argomento di riferimento Null.
namespace PridaRo
{
    public sealed partial class MainWindow : WindowEx
    {
        /// <summary>
        /// Chiede il livello di compressione. Ritorna -1 se l'utente annulla.
        /// </summary>
        private async System.Threading.Tasks.Task<int> AskCompressionLevelAsync(string archiveType, int selectedLevel = 5)
        {
            // Only the archive type "tar" (any casing) disables the level choice, and it also
            // switches the prompt text; every other type keeps the combo enabled.
            bool supportsLevel = !archiveType.Equals("tar", StringComparison.OrdinalIgnoreCase);

            // selectedLevel is an index into the six entries added below (0 = store … 5 = ultra),
            // not the returned level, so the default 5 preselects the last entry.
            var levelCombo = new ComboBox
            {
                SelectedIndex = selectedLevel,
                IsEnabled = supportsLevel,
                HorizontalAlignment = Microsoft.UI.Xaml.HorizontalAlignment.Stretch
            };
            // The order of these six entries matters, because the switch at the end converts the
            // selected position, not the text, into a level.
            levelCombo.Items.Add(R("mainCompressionStore"));
            levelCombo.Items.Add(R("mainCompressionFastest"));
            levelCombo.Items.Add(R("mainCompressionFast"));
            levelCombo.Items.Add(R("mainCompressionNormal"));
            levelCombo.Items.Add(R("mainCompressionMaximum"));
            levelCombo.Items.Add(R("mainCompressionUltra"));

            var panel = new StackPanel { Spacing = 8 };
            panel.Children.Add(new TextBlock
            {
                Text = supportsLevel ? R("mainCompressionLevelPrompt") : R("mainTarNoCompression"),
                TextWrapping = Microsoft.UI.Xaml.TextWrapping.Wrap
            });
            panel.Children.Add(levelCombo);

            var dialog = new ContentDialog
            {
                XamlRoot = this.Content.XamlRoot,
                Title = R("mainCompressionOptions"),
                Content = panel,
                PrimaryButtonText = R("mainConvert"),
                SecondaryButtonText = R("commonCancel"),
                DefaultButton = ContentDialogButton.Primary
            };

            // Cancel and any other dismissal give -1, which the caller must treat as abort; only
            // the primary button goes on to the level mapping.
            if (await dialog.ShowAsync() != ContentDialogResult.Primary)
                return -1;

            // Maps the position to levels 0, 1, 3, 5, 7, 9; for example "Normal" at index 3
            // returns 5, and a missing selection (-1) falls to the default 5. The mapping runs
            // even when the combo was disabled for tar.
            return levelCombo.SelectedIndex switch
            {
                0 => 0,
                1 => 1,
                2 => 3,
                3 => 5,
                4 => 7,
                5 => 9,
                _ => 5
            };
        }

        /// <summary>
        /// Copia l'immagine utente predefinita nella cartella dati dell'app, se non esiste già.
        /// </summary>
        private static async void EnsureDefaultUserPicture()
        {
            // The picture lives under the folder returned by FileUtils.GetZGAppData, with the
            // fixed name userpic.png.
            string userPicPath = System.IO.Path.Combine(FileUtils.GetZGAppData(), "userpic.png");
            try
            {
                // Any exception from the existence check is swallowed and execution falls through
                // to the copy attempt, so an unreadable state leads to a copy rather than a skip.
                if (System.IO.File.Exists(userPicPath))
                    return;
            }
            catch
            {
            }

            try
            {
                // As an async void method, callers cannot await it or see errors; every failure
                // while reading the packaged asset or writing the copy is caught and ignored,
                // leaving no file.
                StorageFile asset = await StorageFile.GetFileFromApplicationUriAsync(new Uri("ms-appx:///Assets/png/userpic.png"));
                using System.IO.Stream source = await asset.OpenStreamForReadAsync();
                // FileMode.Create overwrites a file that appeared after the existence check, and
                // FileShare.None blocks other readers while the copy runs.
                using var target = new System.IO.FileStream(userPicPath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
                await source.CopyToAsync(target);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Chiude il tab indicato e tutti i tab annidati (prima i figli, poi il padre),
        /// li rimuove dal TabView e aggiorna le intestazioni dei gruppi coinvolti.
        /// Se ci sono tab annidati chiede conferma all'utente.
        /// </summary>
        public async System.Threading.Tasks.Task CloseNestedTabChainAsync(
            Microsoft.UI.Xaml.Controls.TabViewItem rootTab)
        {
            // A null tab or content that is not a CorePage ends the call after a log line, without
            // closing anything.
            if (rootTab?.Content is not CorePage rootPage)
            {
                System.Diagnostics.Debug.WriteLine($"?? [NESTED-CHAIN] No CorePage found in rootTab");
                return;
            }

            // The "Unknown" fallback is used only in log output.
            var rootTitle = rootTab.Header as string ?? "Unknown";
            System.Diagnostics.Debug.WriteLine(
                $"?? [NESTED-CHAIN-START] Closing chain starting from '{rootTitle}'");

            // ========== 1. RACCOGLI TUTTI I TAB NESTED (POST-ORDER) ==========
            var nestedTabsToClose = new List<Microsoft.UI.Xaml.Controls.TabViewItem>();
            // The list is filled in post-order, children before their parent. The code counts the
            // root inside it, so Count - 1 is the number of nested tabs, as both the log and the
            // check below assume.
            CollectNestedTabsPostOrder(rootPage, nestedTabsToClose);

            System.Diagnostics.Debug.WriteLine(
                $"   ?? Found {nestedTabsToClose.Count} total tabs to close (1 root + {nestedTabsToClose.Count - 1} nested)");

            // ========== 1B. SE C'SONO NESTED TAB, CHIEDI CONFERMA ==========
            if (nestedTabsToClose.Count > 1)  // Maggiore di 1 = ci sono nested tab
            {
                // The buttons are reversed from the usual layout: the default primary button
                // cancels and the secondary one closes everything. The message is formatted with
                // the nested count, e.g. 3 when four tabs were collected.
                var confirmDialog = new ContentDialog
                {
                    XamlRoot = this.Content.XamlRoot,
                    Title = PridaRo.Utils.StringUtils.GetResString("nestedCloseChainTitle"),
                    Content = string.Format(
                        PridaRo.Utils.StringUtils.GetResString("nestedCloseChainMessage"),
                        nestedTabsToClose.Count - 1
                    ),
                    PrimaryButtonText = PridaRo.Utils.StringUtils.GetResString("nestedCancelButton"),
                    SecondaryButtonText = PridaRo.Utils.StringUtils.GetResString("nestedCloseAllButton"),
                    DefaultButton = ContentDialogButton.Primary
                };

                var result = await confirmDialog.ShowAsync();

                // Se l'utente sceglie Cancel o chiude il dialog, esci
                if (result != ContentDialogResult.Secondary)  // Secondary = "Close all"
                    return;
            }
            // ========== 2. COLLECT TUTTI I TabGroupKey UNIQUE COINVOLTI ==========
            var tabGroupKeysAffected = nestedTabsToClose
                .Select(tab => (tab.DataContext as TabEntry)?.tabGroupKey)
                .Where(key => !string.IsNullOrWhiteSpace(key))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

            // The keys gathered above skip tabs without a TabEntry or with a blank key and merge
            // case variants, so each group header is refreshed only once in step 4 even when
            // several of its tabs close.
            System.Diagnostics.Debug.WriteLine(
                $"   ?? Affected tab groups ({tabGroupKeysAffected.Count}): {string.Join(", ", tabGroupKeysAffected)}");

            // ========== 3. CHIUDE TUTTI I TABS (POST-ORDER) ==========
            foreach (var tab in nestedTabsToClose)
            {
                // Tabs close in list order, so a parent is asked only after all its children are
                // gone. A refusal returns at once: tabs already closed stay removed, and neither
                // the header refresh nor the empty-state update runs.
                var tabTitle = tab.Header as string ?? "Unknown";

                // Se un tab non ha una pagina o rifiuta la chiusura, interrompe la catena
                if (tab.Content is not CorePage page || !await page.CloseThisTab())
                    return;

                System.Diagnostics.Debug.WriteLine($"         ? Closed: '{tabTitle}'");

                // The page reference identifies the entry; only the first match is removed. The
                // tab is then taken out of tab1's items through its IList<object> view.
                var mruEntry = mruTabEntries.FirstOrDefault(entry => entry.Page == page);
                if (mruEntry != null)
                {
                    mruTabEntries.Remove(mruEntry);
                }

                // Remove from TabView
                ((System.Collections.Generic.IList<object>)tab1.TabItems).Remove(tab);
                System.Diagnostics.Debug.WriteLine($"         ??? Removed from TabView");
            }

            // ========== 4. AGGIORNA TUTTI I TabGroupKey AFFETTATI ==========
            foreach (var tabGroupKey in tabGroupKeysAffected)
            {
                // Headers are refreshed only after all removals, so each group sees its final tab
                // count.
                RefreshTabGroupHeader(tabGroupKey);
                System.Diagnostics.Debug.WriteLine($"      ?? '{tabGroupKey}' refreshed");
            }

            // ========== 5. UPDATE EMPTY TAB STATE ==========
            await UpdateEmptyTabStateAsync();

            // This point is reached only when every tab in the chain accepted closing, after the
            // empty-tab state has been updated.
            System.Diagnostics.Debug.WriteLine(
                $"?? [NESTED-CHAIN-COMPLETE] Closed {nestedTabsToClose.Count} tabs");
        }
    }
}
