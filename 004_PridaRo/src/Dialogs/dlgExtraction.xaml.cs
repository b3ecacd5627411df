/*
 * Implements a modal extraction-options window for one archive file and carries the user's choices
 * back to the caller through public properties. The caller fills inputs such as aFile, cFolders,
 * origExtList, cExt and dlgExtractFromFolderPath, then awaits ShowModalAsync. The owner stays
 * disabled until the Closed event completes the pending task. On load the window populates its
 * controls from those inputs and builds a menu of recently used destinations. The start button
 * validates the selection, copies the control values into the dlg* properties and closes; the
 * cancel button sets IsCanceled before closing, so the caller should check IsCanceled first.
 */
using CommunityToolkit.WinUI.Controls;
using DiscUtils;
using Microsoft.UI;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage.Pickers;
using PridaRo.Utils;
using static PridaRo.Utils.ModalWindowUtils;
using WinUIEx;

namespace PridaRo.Dialogs
{
    public sealed partial class dlgExtraction : WinUIEx.WindowEx
    {

        public MainWindow mWindow { get; set; }

        /// <summary>
        /// Created by ShowModalAsync and completed by DlgExtraction_Closed; while it is null,
        /// closing the window signals nothing.
        /// </summary>
        private TaskCompletionSource<bool> modalCompletionSource;

        public List<string> cFolders { get; set; }

        /// <summary>
        /// Extensions still offered as suggestions. An entry leaves this list when it becomes a
        /// token and returns when that token is removed, as long as it is also in origExtList.
        /// </summary>
        public List<string> cExt { get; set; }

        public bool DoEnableSelectedItemsOptions { get; set; }

        /// <summary>
        /// Win32 call that turns mouse and keyboard input to a window off or on; used to make the
        /// owner inert while this window is open.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool EnableWindow(IntPtr hWnd, bool bEnable);

        public Windows.Storage.StorageFile aFile { get; set; }

        public List<string> dlgExtractFileTypes { get; set; }

        public bool IsObfuscationActive { get; set; }
        public bool IsDeobfuscationFileAvailable { get; set; }
        public bool HasMacOsMetadata { get; set; }
        public bool IgnoreMacOsMetadata { get; set; }

        public string dlgDestFolder { get; set; }

        public string dlgArcPath { get; set; }

        public bool dlgCreateNewSubFolder { get; set; }

        public bool dlgRecreateFolders { get; set; }

        public int dlgExtractionMode { get; set; }

        public string dlgPassword { get; set; }

        public string dlgExtractFromFolderPath { get; set; }

        /// <summary>
        /// Overwrite choice as the overwrite combo's index minus one. The constructor sets -1,
        /// which matches index 0, so an untouched combo gives the same value.
        /// </summary>
        public int dlgExtrOverWrite { get; set; }

        public bool dlgOpenDestinationFolder { get; set; }

        public bool dlgDoCrcCheck { get; set; }

        public bool dlgRunSetup { get; set; }

        public bool dlgVerifyFileIntegrity { get; set; }

        public bool dlgEnableLogging { get; set; }

        public int dlgDateTimeSource { get; set; }

        public bool dlgDeleteArchive { get; set; }

        public bool dlgQuitElmeNex { get; set; }

        /// <summary>
        /// The full set of known extensions. Tokens missing from it count as unknown and open the
        /// warning tip.
        /// </summary>
        public List<string> origExtList;

        public PrefUtilsIni prefs = new PrefUtilsIni();

        /// <summary>
        /// Recent destination paths read by BuildFolderMenu; the path box also filters them for its
        /// suggestions.
        /// </summary>
        public List<string> cPaths;

        /// <summary>
        /// Set only by the cancel button. A close by any other route that does not go through the
        /// start button leaves it false.
        /// </summary>
        public bool IsCanceled { get; set; }

        public dlgExtraction()
        {
            this.InitializeComponent();
            
            this.AppWindow.SetIcon(System.IO.Path.Combine(AppContext.BaseDirectory, "Assets", "zgxlogo.ico"));

            Closed += DlgExtraction_Closed;

            IsCanceled = false;

            cExt = new List<string>();

            origExtList = new List<string>();

            cFolders = new List<string>();

            dlgExtrOverWrite = -1;
            
        }

        /// <summary>
        /// The completion source must exist before Activate so that any close, including one by the
        /// title bar, can finish the await. The finally block turns the owner back on and brings it
        /// forward even if the wait ends with an exception. When AttachToOwner returns a zero
        /// handle, the owner is neither disabled nor restored.
        /// </summary>
        public async Task ShowModalAsync(Microsoft.UI.Xaml.Window owner)
        {
            modalCompletionSource = new TaskCompletionSource<bool>();

            IntPtr ownerHandle = ModalWindowUtils.AttachToOwner(this, owner);

            if (ownerHandle != IntPtr.Zero)
                EnableWindow(ownerHandle, false);

            this.CenterOnScreen(this.Width, this.Height);

            this.Activate();

            try
            {
                await modalCompletionSource.Task;
            }
            finally
            {
                if (ownerHandle != IntPtr.Zero)
                {
                    EnableWindow(ownerHandle, true);
                    owner.SetForegroundWindow();
                }
            }
        }

        /// <summary>
        /// Completes the modal wait; TrySetResult keeps a repeated close from throwing.
        /// </summary>
        private void DlgExtraction_Closed(object sender, Microsoft.UI.Xaml.WindowEventArgs args)
        {
            // Signal completion để ShowModalAsync biết window đã đóng
            modalCompletionSource?.TrySetResult(true);
        }

        /// <summary>
        /// Turns a clicked suggestion into a token and removes it from the suggestions. The break
        /// means the body runs at most once, and it runs only when origExtList has at least one
        /// entry.
        /// </summary>
        private void ExtList_ItemClick(object sender, Microsoft.UI.Xaml.Controls.ItemClickEventArgs e)
        {

            foreach (string item in origExtList)
            {
                if (e.ClickedItem != null)
                {
                    string stringValue = e.ClickedItem as string;
                    if (stringValue != null)
                    {
                        dlgExtrTokensBox.AddTokenItem(stringValue);
                        cExt.Remove(stringValue);
                        dlgExtrTokensBox.Focus(FocusState.Programmatic);
                        break;
                    }
                }
            }

        }

        /// <summary>
        /// The removed token goes back into the suggestions only if it is a known extension that is
        /// not already listed, so unknown tokens typed by the user never become suggestions. The
        /// warning tip then stays open while any remaining token is unknown.
        /// </summary>
        private void TokensExt_TokenItemRemoved(TokenizingTextBox sender, object args)
        {
            if (cExt.IndexOf(args.ToString()) < 0 && origExtList.IndexOf(args.ToString()) >=0)
            {
                cExt.Add(args.ToString());
            }

            if (sender.Items.Count == 0)
            {
                dlgExtrTokenTip.IsOpen = false;
            }
            else
            {
                dlgExtrTokenTip.IsOpen = CheckUnknownExtensions();
            }

        }

        /// <summary>
        /// Together the two tests let only text beginning with "*." through. For example, "*.txt"
        /// is accepted, while "txt" and "*txt" are cancelled.
        /// </summary>
        private void TokensExt_TokenItemAdding(TokenizingTextBox sender, TokenItemAddingEventArgs args)
        {
            string tokenText = args.TokenText;

            // Only allow items starting with *.
            if (!tokenText.StartsWith("*.") || !tokenText.StartsWith("*"))
            {
                args.Cancel = true;
                return;
            }

            // An accepted token is dropped from the suggestions so it cannot be offered twice.
            if (cExt.IndexOf(tokenText) >= 0)
            {
                cExt.Remove(tokenText);
            }

            // A token outside the known list opens the warning tip at once; TokenItemRemoved
            // closes it again once no unknown token is left.
            if(origExtList.IndexOf(tokenText) < 0)
            {
                dlgExtrTokenTip.IsOpen = true;
            }


        }


        /// <summary>
        /// Returns true when at least one non-empty token is missing from origExtList. For example,
        /// with tokens "*.jpg" and "*.xyz" and only "*.jpg" known, the count is 1 and the result is
        /// true.
        /// </summary>
        private bool CheckUnknownExtensions()
        {
            int check = 0;
            
            foreach (var item in dlgExtrTokensBox.Items)
            {
                bool exists = origExtList.IndexOf(item.ToString()) < 0 && !string.IsNullOrEmpty(item.ToString());
                if (exists)
                {
                    // mismatch found
                    check++;
                }
            }
            
            return check > 0;
        }

        /// <summary>
        /// The selected index is the extraction mode. Mode 2 shows the source-folder combo and mode
        /// 3 shows the file-type panel; every other mode hides both. The null checks let the
        /// handler run before those named controls exist.
        /// </summary>
        private void dlgExtraxtionComboMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dlgExtraxtionComboMode != null)
            {
                dlgExtractionMode = dlgExtraxtionComboMode.SelectedIndex;
            }
            
            if (dlgExtractionFolderCombo != null)
                dlgExtractionFolderCombo.Visibility = dlgExtraxtionComboMode.SelectedIndex == 2 ? Visibility.Visible : Visibility.Collapsed;

            if (dlgExtrTypesPanel != null)
                dlgExtrTypesPanel.Visibility = dlgExtraxtionComboMode.SelectedIndex == 3 ? Visibility.Visible : Visibility.Collapsed;

        }

        private async void dlgExtrBtnBrowsePath_Click(SplitButton sender, SplitButtonClickEventArgs args)
        {
            // A blank or whitespace result, such as a cancelled picker, leaves the path box
            // unchanged.
            string folder = await FileUtils.PickFolderPath(PickerLocationId.Desktop, PickerViewMode.List);

            if (!string.IsNullOrWhiteSpace(folder))
            {
                // Aggiorna il tuo TextBox
                dlgExtractPathBox.Text = folder;

            }

        }

        /// <summary>
        /// Declared async void, so the menu fills in after Loaded has returned. Paths that no
        /// longer exist as directories are skipped, but they stay in cPaths for the suggestions.
        /// </summary>
        private async void BuildFolderMenu()
        {

            // The number of paths is capped by the MRU limit in the preferences.
            cPaths = await DbUtils.GetMruPaths((int)prefs.AdvancedMruPathsLimit);

            if (cPaths.Count > 0)
            {

                MenuFlyoutSeparator separator = new MenuFlyoutSeparator();
                dlgExtrSplitMenu.Items.Add(separator);

                foreach (string item in cPaths)
                {

                    if (System.IO.Directory.Exists(item))
                    {

                        MenuFlyoutItem mnuItem = new MenuFlyoutItem();
                        string[] parts = item.Split(System.IO.Path.DirectorySeparatorChar);
                        // Only the last path segment is shown. For example, "C:\Data\Out" becomes
                        // "(...)\Out", and the full path goes into the tooltip and the Tag.
                        mnuItem.Text = "(...)" + System.IO.Path.DirectorySeparatorChar + parts.Last();
                        mnuItem.Tag = item;
                        ToolTip tip = new ToolTip();
                        tip.Content = item;
                        ToolTipService.SetToolTip(mnuItem, tip);

                        FontIcon symbol = new FontIcon();
                        symbol.Glyph = "\uE8B7";

                        mnuItem.Icon = symbol;
                        mnuItem.Click += MnuItem_Click;

                        dlgExtrSplitMenu.Items.Add(mnuItem);
                    }
                }
            }


        }

        /// <summary>
        /// Tags that begin with "mnu" name a special folder; any other Tag is a full recent path
        /// set by BuildFolderMenu, so it is used as the destination directly.
        /// </summary>
        private async void MnuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuFlyoutItem item = sender as MenuFlyoutItem;

            if (item.Tag.ToString().StartsWith("mnu"))
            {
                switch (item.Tag as string)
                {
                    case "mnuDesktop":
                        // Logica per Desktop
                        dlgDestFolder = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                        dlgExtractPathBox.Text = dlgDestFolder;

                        break;
                    case "mnuDownloads":
                        // Logica per Scarichi
                        dlgDestFolder = FileUtils.GetDownloadsPath();
                        dlgExtractPathBox.Text = dlgDestFolder;
                        break;
                    case "mnuDocuments":
                        // Logica per Documenti
                        dlgDestFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                        dlgExtractPathBox.Text = dlgDestFolder;
                        break;
                    case "mnuPictures":
                        dlgDestFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                        dlgExtractPathBox.Text = dlgDestFolder;
                        break;
                    case "mnuMusic":
                        dlgDestFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
                        dlgExtractPathBox.Text = dlgDestFolder;
                        break;
                    case "mnuVideo":
                        dlgDestFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
                        dlgExtractPathBox.Text = dlgDestFolder;
                        break;
                }
            }
            else
            {
                dlgDestFolder = item.Tag.ToString();
                dlgExtractPathBox.Text = dlgDestFolder;
            }

            // Every menu choice also turns the path box back on.
            dlgExtractPathBox.IsEnabled = true;

        }

        /// <summary>
        /// Fills the controls from the properties the caller set, so aFile must already be
        /// assigned. The stored source folder is added to cFolders before the list is bound to the
        /// combo, so SelectExtractionFolder can find it.
        /// </summary>
        private void dlgExtraction_Loaded(object sender, RoutedEventArgs e)
        {
            dlgExtrCreateSubFolderName.Text = "\"" + System.IO.Path.GetFileNameWithoutExtension(aFile.Name) + "\"";
            dlgArcPath = aFile.Name;
            dlgExtrArcName.Text = dlgArcPath;
            dlgExtrComboSelFiles.IsEnabled = DoEnableSelectedItemsOptions;
            
            if (string.IsNullOrWhiteSpace(dlgExtractPathBox.Text))
            {
                dlgExtractPathBox.Text = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            }

            if (cFolders == null)
            {
                cFolders = new List<string>();
            }
            EnsureExtractionFolderAvailable(dlgExtractFromFolderPath);

            // Setting the index fires the SelectionChanged handler, which shows or hides the
            // folder combo and type panel to match the stored mode.
            dlgExtraxtionComboMode.SelectedIndex = dlgExtractionMode;
            dlgExtractionFolderCombo.ItemsSource = cFolders;
            if (!string.IsNullOrWhiteSpace(dlgExtractFromFolderPath))
            {
                SelectExtractionFolder(dlgExtractFromFolderPath);
            }

            BitmapImage iconImage = FileUtils.GetFileIcon(dlgArcPath, FileUtils.mIconSize.mXLarge);
            dlgExtrArcIcon.Source = iconImage;


            if (!IsObfuscationActive)
            {
                brdExtrDeobMessage.Visibility = Visibility.Collapsed;
            }
            else if (IsObfuscationActive && IsDeobfuscationFileAvailable)
            {
                brdExtrDeobMessage.Visibility = Visibility.Visible;
                // Set Source invece di Icon
                dlgExtrDeobMessageIcon.Source = new SvgImageSource(new Uri("ms-appx:///Assets/svg/info.svg"));
                dlgExtrDeobMessageText.Text = StringUtils.GetResString("dlgExtrDeobMessageFileOk");
            }
            else if (IsObfuscationActive && !IsDeobfuscationFileAvailable)
            {
                brdExtrDeobMessage.Visibility = Visibility.Visible;
                // Set Source invece di Icon
                dlgExtrDeobMessageIcon.Source = new SvgImageSource(new Uri("ms-appx:///Assets/svg/warning.svg"));
                dlgExtrDeobMessageText.Text = StringUtils.GetResString("dlgExtrDeobMessageNoFile");
            }

            // The ignore option only shows, and can only start checked, when the archive has macOS
            // metadata.
            dlgIgnoreMacOsMetadata.Visibility = HasMacOsMetadata ? Visibility.Visible : Visibility.Collapsed;
            dlgIgnoreMacOsMetadata.IsChecked = HasMacOsMetadata && IgnoreMacOsMetadata;

            BuildFolderMenu();

        }

        /// <summary>
        /// Commits the dialog. In mode 2 it first tries to select the stored source folder. If no
        /// folder is selected after that, it opens the combo and returns without closing. Otherwise
        /// it copies each control into its property, records the destination as recently used and
        /// closes, which ends ShowModalAsync.
        /// </summary>
        private async void dlgExtrStartBtn_Click(object sender, RoutedEventArgs e)
        {
            dlgExtractionMode = dlgExtraxtionComboMode.SelectedIndex;

            if (dlgExtractionMode == 2 && dlgExtractionFolderCombo.SelectedItem == null)
            {
                if (!string.IsNullOrWhiteSpace(dlgExtractFromFolderPath))
                {
                    EnsureExtractionFolderAvailable(dlgExtractFromFolderPath);
                    // A plain List raises no change notifications, so the source is cleared and
                    // set again to make the combo show the folder that was just added.
                    dlgExtractionFolderCombo.ItemsSource = null;
                    dlgExtractionFolderCombo.ItemsSource = cFolders;
                    SelectExtractionFolder(dlgExtractFromFolderPath);
                }
            }

            if (dlgExtractionMode == 2 && dlgExtractionFolderCombo.SelectedItem == null)
            {

                dlgExtractionFolderCombo.Focus(FocusState.Programmatic); ;
                dlgExtractionFolderCombo.IsDropDownOpen = true;
                return;

            }

            // With the subfolder option the destination gets the archive's name without its
            // extension. For example, "Out" with "D:\a\photos.zip" gives "Out\photos".
            if (dlgExtractToSubfolder.IsChecked.Value)
            {
                dlgDestFolder = System.IO.Path.Combine(dlgExtractPathBox.Text, System.IO.Path.GetFileNameWithoutExtension(aFile.Path));
            }
            else
            {
                dlgDestFolder = dlgExtractPathBox.Text;
            }

            //Adds extraction folder
            await PridaRo.Utils.DbUtils.InsertMruPath(dlgDestFolder);

            // In mode 2 a selected folder replaces the stored source; any other mode clears it.
            if (dlgExtractionMode == 2 && dlgExtractionFolderCombo.SelectedItem != null)
            {
                dlgExtractFromFolderPath = dlgExtractionFolderCombo.SelectedItem.ToString();
            }
            else if (dlgExtractionMode != 2)
            {
                dlgExtractFromFolderPath = string.Empty;
            }

            // An empty password box leaves any password set by the caller unchanged.
            if (!string.IsNullOrEmpty(dlgExtrPasswordBox.Password))
            {
                dlgPassword = dlgExtrPasswordBox.Password;
            }

            dlgExtractFileTypes = new List<string>();

            // Types are collected only when the token box holds more than one item, and empty
            // entries are skipped.
            if (dlgExtrTokensBox.Items.Count > 1)
            {
                foreach (var item in dlgExtrTokensBox.Items)
                {
                    if (!string.IsNullOrEmpty(item.ToString()))
                    {
                        dlgExtractFileTypes.Add(item.ToString());
                    }
                }
            }

            dlgVerifyFileIntegrity = dlgExtrVerifyFile.IsChecked.Value;
            dlgOpenDestinationFolder = dlgExtrOpenDest.IsChecked.Value;
            dlgEnableLogging = cbExtractionLogginEnabled.IsChecked.Value;
            dlgDoCrcCheck = dlgExtrVerifyFile.IsChecked.Value;
            IgnoreMacOsMetadata = dlgIgnoreMacOsMetadata.IsChecked.Value;

            // Example: index 0 gives -1, index 1 gives 0 and index 2 gives 1. With no selection,
            // the earlier value is kept.
            if (dlgExtractOverWriteMode.SelectedIndex  > -1)
            {
                dlgExtrOverWrite = dlgExtractOverWriteMode.SelectedIndex - 1;
            }

            this.Close();
        }

        /// <summary>
        /// Matching uses normalized paths and ignores case, but the combo is given the stored
        /// string. If nothing matches, the selection is left as it was.
        /// </summary>
        private void SelectExtractionFolder(string folderPath)
        {
            string normalizedFolder = NormalizeArchiveFolderPath(folderPath);
            foreach (string folder in cFolders)
            {
                if (NormalizeArchiveFolderPath(folder).Equals(normalizedFolder, StringComparison.OrdinalIgnoreCase))
                {
                    dlgExtractionFolderCombo.SelectedItem = folder;
                    return;
                }
            }
        }

        /// <summary>
        /// A blank path is ignored, and a path already present in normalized form is not added
        /// again. The original spelling of the path is the one stored.
        /// </summary>
        private void EnsureExtractionFolderAvailable(string folderPath)
        {
            string normalizedFolderPath = NormalizeArchiveFolderPath(folderPath);
            if (string.IsNullOrWhiteSpace(normalizedFolderPath))
            {
                return;
            }

            if (!cFolders.Any(folder => NormalizeArchiveFolderPath(folder).Equals(normalizedFolderPath, StringComparison.OrdinalIgnoreCase)))
            {
                cFolders.Add(folderPath);
            }
        }

        /// <summary>
        /// Makes separators uniform and trims them at both ends. For example, "\docs\img\" and
        /// "docs/img" both become "docs/img". Null or whitespace gives an empty string.
        /// </summary>
        private static string NormalizeArchiveFolderPath(string folderPath)
        {
            if (string.IsNullOrWhiteSpace(folderPath))
            {
                return string.Empty;
            }

            return folderPath.Replace('\\', '/').Trim('/');
        }


        private void dlgExtrCancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.IsCanceled = true;
            this.Close();
        }

        private void dlgExtractToSubfolder_Checked(object sender, RoutedEventArgs e)
        {
            dlgCreateNewSubFolder = true;
        }

        private void dlgExtractToSubfolder_Unchecked(object sender, RoutedEventArgs e)
        {
            dlgCreateNewSubFolder = false;
        }

        private void dlgExtrCreateFolderTree_Checked(object sender, RoutedEventArgs e)
        {
            dlgRecreateFolders = true;

        }

        private void dlgExtrCreateFolderTree_Unchecked(object sender, RoutedEventArgs e)
        {
            dlgRecreateFolders = false;
        }

        /// <summary>
        /// Validation is queued on the dispatcher, so it reads the box after the text change has
        /// settled. An empty or malformed path turns the start button off. A valid path turns it
        /// on, and the new-folder tip opens when the directory does not exist yet.
        /// </summary>
        private void AutoSuggestBox_TextChanged(AutoSuggestBox sender, AutoSuggestBoxTextChangedEventArgs args)
        {

            this.DispatcherQueue.TryEnqueue(() =>
            {
                string curPath = dlgExtractPathBox.Text;

                if (!string.IsNullOrEmpty(curPath))
                {

                    if (!PridaRo.Utils.FileUtils.IsValidPath(curPath))
                    {

                        dlgExtrTTipMalformedPath.IsOpen = true;
                        dlgExtrStartBtn.IsEnabled = false;

                    }
                    else
                    {
                        dlgExtrTTipMalformedPath.IsOpen = false;

                        if (!System.IO.Directory.Exists(curPath))
                        {
                            dlgExtrTTipNewFolder.IsOpen = true;
                            dlgExtrStartBtn.IsEnabled = true;
                        }
                        else
                        {
                            dlgExtrTTipNewFolder.IsOpen = false;
                            dlgExtrStartBtn.IsEnabled = true;
                        }
                    }

                }
                else
                {
                    dlgExtrTTipMalformedPath.IsOpen = false;
                    dlgExtrTTipNewFolder.IsOpen = false;
                    dlgExtrStartBtn.IsEnabled = false;
                }

            }
);

            // Only typing filters the suggestions; programmatic changes, such as a chosen
            // suggestion, leave the list alone.
            if (args.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
            {

                var matchingPaths = new List<string>();
                string[] keys = sender.Text.ToLower().Split(System.IO.Path.DirectorySeparatorChar);

                foreach (string curPath in cPaths)
                {

                    bool isMatch = keys.All(key => curPath.ToLower().Contains(key));

                    if (isMatch)
                    {

                        matchingPaths.Add(curPath);
                    }
                }
                // With no matches, the previous suggestion list stays in place.
                if (matchingPaths.Count == 0)
                {
                    return;
                }
                else
                {
                    sender.ItemsSource = matchingPaths;
                }
                
            }
        }

        /// <summary>
        /// Copies the chosen suggestion into the box, which triggers path validation through
        /// TextChanged.
        /// </summary>
        private void AutoSuggestBox_SuggestionChosen(AutoSuggestBox sender, AutoSuggestBoxSuggestionChosenEventArgs args)
        {

            dlgExtractPathBox.Text = args.SelectedItem.ToString();

        }

    }

}
