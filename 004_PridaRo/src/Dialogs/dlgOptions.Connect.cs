/*
 * Connects the options window's markup elements to this class. The XAML loader calls Connect once
 * per connection ID and passes the element it built for that ID. Each case casts the element to
 * its control type, stores it in a field of the partial dlgOptions class, and for interactive
 * controls subscribes the dialog's handlers, which become the entry points for user actions such
 * as import, export, toolbar preview changes and marker editing. Several controls share one
 * handler, and a few elements only get events wired without being kept in a field.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Media;
using Windows.Storage.Pickers;
using Microsoft.UI.Xaml.Input;
using Windows.ApplicationModel.DataTransfer;
using static PridaRo.MainWindow;

namespace PridaRo.Dialogs
{
    public sealed partial class dlgOptions: WinUIEx.WindowEx, Microsoft.UI.Xaml.Markup.IComponentConnector
    {
        /// <summary>
        /// connectionId picks the element and target is the object the loader created for it. If
        /// target's runtime type differs from the cast in its case, the cast throws
        /// InvalidCastException. A null target leaves the field null in store-only cases, but
        /// throws NullReferenceException where an event is then subscribed. Because += appends,
        /// calling Connect twice with the same ID subscribes the handler twice, so it runs twice
        /// per event.
        /// </summary>
        public void Connect(int connectionId, object target)
        {
            // The IDs are matched against the numbers the loader passes for each named or
            // event-bearing element, so a case number must agree with the markup's numbering for
            // that element. An ID that matches no case drops through the switch and leaves every
            // field untouched. There is no default branch, so an unmatched ID raises no error.
            switch (connectionId)
            {
                // This Grid is not kept in a field; only its Loaded event is wired.
                // OptionsWindow_Loaded therefore runs when this grid is loaded, and any code that
                // needs the grid itself must take it from the handler's sender.
                case 2:
                    ((Grid)target).Loaded += OptionsWindow_Loaded;
                    break;
                case 3:
                    // The tab container is stored without handlers, so tab switching raises
                    // nothing in this method.
                    dlgOptTabs = (TabView)target;
                    break;
                case 4:
                    dlgOptInfoBar = (InfoBar)target;
                    break;
                case 5:
                    // The field is assigned before the subscription because the += goes through
                    // the field. Swapping the two lines would subscribe on a null field and throw.
                    dlOptButtonRevertToDefault = (Button)target;
                    dlOptButtonRevertToDefault.Click += dlOptButtonRevertToDefault_Click;
                    break;
                case 6:
                    // Import and Export are wired the same way as Revert, one Click handler each,
                    // and their handlers are separate methods.
                    dlgOptButtonImport = (Button)target;
                    dlgOptButtonImport.Click += dlgOptButtonImport_Click;
                    break;
                case 7:
                    dlgOptButtonExport = (Button)target;
                    dlgOptButtonExport.Click += dlgOptButtonExport_Click;
                    break;
                case 8:
                    // The Close button has its own Click handler, so any closing work is driven by
                    // dlgOptButtonClose_Click rather than by a framework close event in this
                    // method.
                    dlgOptButtonClose = (Button)target;
                    dlgOptButtonClose.Click += dlgOptButtonClose_Click;
                    break;
                case 9:
                    dlgOptTabMain = (TabViewItem)target;
                    break;
                case 10:
                    dlgOptTabAppearance = (TabViewItem)target;
                    break;
                case 11:
                    ContextMenuCommandsPanel = (StackPanel)target;
                    break;
                case 12:
                    dlgOptAdvEnableLogging = (CheckBox)target;
                    break;
                case 13:
                    dlgOptAppearanceHideIcons = (CheckBox)target;
                    break;
                case 14:
                    dlgOptAppearanceMruPathsRows = (NumberBox)target;
                    // NumberBox.ValueChanged passes both the old and the new value in its
                    // arguments, so the handler can compare them when the row count is edited.
                    dlgOptAppearanceMruPathsRows.ValueChanged += dlgOptAppearanceMruPathsRows_ValueChanged;
                    break;
                case 15:
                    dlgOptAdvClearMruFilesList = (Button)target;
                    // Both maintenance buttons on the advanced tab are wired to separate Click
                    // handlers and kept in fields.
                    dlgOptAdvClearMruFilesList.Click += dlgOptAdvClearMruFilesList_Click;
                    break;
                case 16:
                    dlgOptAdvResetAllWarnings = (Button)target;
                    dlgOptAdvResetAllWarnings.Click += dlgOptAdvResetAllWarnings_Click;
                    break;
                case 17:
                    dlgOptAdvancedLoadingDialogCutoffSlider = (Slider)target;
                    break;
                case 18:
                    dlgOptAdvancedLodingDialogCutoffTextbox = (TextBox)target;
                    // The loading-dialog cutoff has a slider and a text box. Only the text box's
                    // TextChanged is subscribed here, so edits typed into the box reach
                    // dlgOptAdvancedLodingDialogCutoffTextbox_TextChanged, while slider moves
                    // raise nothing in this method.
                    dlgOptAdvancedLodingDialogCutoffTextbox.TextChanged += dlgOptAdvancedLodingDialogCutoffTextbox_TextChanged;
                    break;
                case 19:
                    dlgOptAdvVisualHeader = (TextBlock)target;
                    break;
                case 20:
                    DlgOptionsAdvBufferSizeCb = (ComboBox)target;
                    break;
                case 21:
                    DlgOptionsAdvBufferSizeTipBtn = (Button)target;
                    // The tip button gets a Click handler. The TeachingTip in the next case is
                    // only stored, so showing it is up to whatever code reads
                    // DlgOptionsAdvBufferSizeTip.
                    DlgOptionsAdvBufferSizeTipBtn.Click += DlgOptionsAdvBufferSizeTipBtn_Click;
                    break;
                case 22:
                    DlgOptionsAdvBufferSizeTip = (TeachingTip)target;
                    break;
                case 24:
                    dlgOptAdvancedUpxPath = (TextBox)target;
                    break;
                case 25:
                    dlgOptAdvancedUpxPathBrowse = (Button)target;
                    // Browse and Clear for the path field each have their own Click handler, and
                    // both are kept in fields alongside the text box stored in the previous case.
                    dlgOptAdvancedUpxPathBrowse.Click += dlgOptAdvancedUpxPathBrowse_Click;
                    break;
                case 26:
                    dlgOptAdvancedUpxPathClear = (Button)target;
                    dlgOptAdvancedUpxPathClear.Click += dlgOptAdvancedUpxPathClear_Click;
                    break;
                case 27:
                    dlgOptAdvPerfHeader = (TextBlock)target;
                    break;
                case 28:
                    dlgOptAdvLoggingHeader = (TextBlock)target;
                    break;
                case 29:
                    dlgOptProxyEnabled = (CheckBox)target;
                    break;
                case 30:
                    dlgOptProxyUserName = (TextBox)target;
                    break;
                case 31:
                    // The proxy password sits in a PasswordBox, whose text is read through its
                    // Password property rather than Text, unlike the user name and address boxes
                    // around it.
                    dlgOptProxyPassword = (PasswordBox)target;
                    break;
                case 32:
                    dlgOptProxyAddress = (TextBox)target;
                    break;
                case 33:
                    // The proxy port is a NumberBox, so its Value is a double. With no
                    // ValueChanged subscription here, edits to it raise nothing in this method.
                    dlgOptProxyPort = (NumberBox)target;
                    break;
                case 34:
                    dlgOptAppearanceScrollViewer = (ScrollViewer)target;
                    break;
                case 35:
                    dlgOptSecEnableZipBombCheck = (CheckBox)target;
                    break;
                case 36:
                    dlgOptSecAlwaysObfuscate = (CheckBox)target;
                    // A CheckBox raises Checked when IsChecked becomes true and Unchecked when it
                    // becomes false. Subscribing both lets each security option react in either
                    // direction. An indeterminate state raises neither event.
                    dlgOptSecAlwaysObfuscate.Checked += dlgOptSecAlwaysObfuscate_Checked;
                    dlgOptSecAlwaysObfuscate.Unchecked += dlgOptSecAlwaysObfuscate_Unchecked;
                    break;
                case 37:
                    dlgOptSecStrictObfuscation = (CheckBox)target;
                    dlgOptSecStrictObfuscation.Checked += dlgOptSecStrictObfuscation_Checked;
                    dlgOptSecStrictObfuscation.Unchecked += dlgOptSecStrictObfuscation_Unchecked;
                    break;
                case 38:
                    dlgOptSecExportObfuscatedList = (CheckBox)target;
                    dlgOptSecExportObfuscatedList.Checked += dlgOptSecExportObfuscatedList_Checked;
                    dlgOptSecExportObfuscatedList.Unchecked += dlgOptSecExportObfuscatedList_Unchecked;
                    break;
                case 39:
                    dlgOptSecAskForDeObfuscationFile = (CheckBox)target;
                    dlgOptSecAskForDeObfuscationFile.Checked += dlgOptSecAskForDeObfuscationFile_Checked;
                    dlgOptSecAskForDeObfuscationFile.Unchecked += dlgOptSecAskForDeObfuscationFile_Unchecked;
                    break;
                case 40:
                    dlgOptSecEnableHistoryEncryption = (CheckBox)target;
                    // History encryption follows the same two-handler pattern, so both enabling
                    // and disabling this option reach code in the dialog.
                    dlgOptSecEnableHistoryEncryption.Checked += dlgOptSecEnableHistoryEncryption_Checked;
                    dlgOptSecEnableHistoryEncryption.Unchecked += dlgOptSecEnableHistoryEncryption_Unchecked;
                    break;
                case 41:
                    dlgOptSecSuspiciousMarkerEnable = (CheckBox)target;
                    // The marker-enable checkbox has its own handler pair. The ContentControl
                    // stored in the next case holds the marker editor panel.
                    dlgOptSecSuspiciousMarkerEnable.Checked += dlgOptSecSuspiciousMarkerEnable_Checked;
                    dlgOptSecSuspiciousMarkerEnable.Unchecked += dlgOptSecSuspiciousMarkerEnable_Unchecked;
                    break;
                case 42:
                    dlgOptSecSuspiciousMarkerPanel = (ContentControl)target;
                    break;
                case 43:
                    // The antivirus checkbox, its browse button, header and help button are stored
                    // only; this method wires none of their events.
                    dlgOptSecAntivirusEnable = (CheckBox)target;
                    break;
                case 44:
                    dlgOptSecAntivirusPathBrowse = (Button)target;
                    break;
                case 45:
                    dlgOptSecAntivirusHeader = (TextBlock)target;
                    break;
                case 46:
                    dlgOptSecAntivirusHelp = (Button)target;
                    break;
                case 47:
                    dlgOptSecSuspiciousMarkerList = (ListView)target;
                    // SelectionChanged on the marker list fires when the selected marker changes.
                    // SelectionChangedEventArgs carries both the added and the removed items, so
                    // the handler can see what was deselected as well as what was selected.
                    dlgOptSecSuspiciousMarkerList.SelectionChanged += dlgOptSecSuspiciousMarkerList_SelectionChanged;
                    break;
                case 48:
                    dlgOptSecSuspiciousMarkerAdd = (Button)target;
                    // Add and Delete for suspicious markers each get a Click handler, and the
                    // Delete button is also kept in a field.
                    dlgOptSecSuspiciousMarkerAdd.Click += dlgOptSecSuspiciousMarkerAdd_Click;
                    break;
                case 49:
                    dlgOptSecSuspiciousMarkerDelete = (Button)target;
                    dlgOptSecSuspiciousMarkerDelete.Click += dlgOptSecSuspiciousMarkerDelete_Click;
                    break;
                case 50:
                    dlgOptSecSuspiciousMarkerPreview = (TextBlock)target;
                    break;
                case 51:
                    dlgOptSecSuspiciousMarkerForegroundButton = (Button)target;
                    // Each colour has a button with a Click handler, a Border stored for its
                    // swatch preview and a TextBlock stored for its value text. The foreground
                    // trio occupies IDs 51 to 53 and the background trio 54 to 56.
                    dlgOptSecSuspiciousMarkerForegroundButton.Click += dlgOptSecSuspiciousMarkerForegroundButton_Click;
                    break;
                case 52:
                    dlgOptSecSuspiciousMarkerForegroundPreview = (Border)target;
                    break;
                case 53:
                    dlgOptSecSuspiciousMarkerForegroundColorValue = (TextBlock)target;
                    break;
                case 54:
                    dlgOptSecSuspiciousMarkerBackgroundButton = (Button)target;
                    dlgOptSecSuspiciousMarkerBackgroundButton.Click += dlgOptSecSuspiciousMarkerBackgroundButton_Click;
                    break;
                case 55:
                    dlgOptSecSuspiciousMarkerBackgroundPreview = (Border)target;
                    break;
                case 56:
                    dlgOptSecSuspiciousMarkerBackgroundColorValue = (TextBlock)target;
                    break;
                case 57:
                    dlgOptSecSuspiciousMarkerName = (TextBox)target;
                    // Five subscriptions across four controls share
                    // dlgOptSecSuspiciousMarkerEditor_Changed: TextChanged on the name and pattern
                    // boxes, SelectionChanged on the match-type combo, and Checked and Unchecked
                    // on the item checkbox. One method can serve TextChangedEventHandler,
                    // SelectionChangedEventHandler and RoutedEventHandler because their argument
                    // types all derive from RoutedEventArgs. The handler therefore has to take
                    // RoutedEventArgs or a base type, and it can only tell which editor field
                    // changed from sender.
                    dlgOptSecSuspiciousMarkerName.TextChanged += dlgOptSecSuspiciousMarkerEditor_Changed;
                    break;
                case 58:
                    dlgOptSecSuspiciousMarkerPattern = (TextBox)target;
                    dlgOptSecSuspiciousMarkerPattern.TextChanged += dlgOptSecSuspiciousMarkerEditor_Changed;
                    break;
                case 59:
                    dlgOptSecSuspiciousMarkerMatchType = (ComboBox)target;
                    // A ComboBox raises SelectionChanged, not TextChanged, so the combo joins the
                    // shared editor handler through a different event than the two text boxes.
                    dlgOptSecSuspiciousMarkerMatchType.SelectionChanged += dlgOptSecSuspiciousMarkerEditor_Changed;
                    break;
                case 60:
                    dlgOptSecSuspiciousMarkerItemEnable = (CheckBox)target;
                    // Both the Checked and the Unchecked events of the per-marker enable box go to
                    // the shared editor handler, so toggling it in either direction is handled
                    // like any other edit.
                    dlgOptSecSuspiciousMarkerItemEnable.Checked += dlgOptSecSuspiciousMarkerEditor_Changed;
                    dlgOptSecSuspiciousMarkerItemEnable.Unchecked += dlgOptSecSuspiciousMarkerEditor_Changed;
                    break;
                case 62:
                    dlgOptSecFileMarkerHeader = (TextBlock)target;
                    break;
                case 63:
                    dlgOptDangerousFileMarkerHelp = (Button)target;
                    break;
                case 64:
                    dlgOptHistorySecHeader = (TextBlock)target;
                    break;
                case 65:
                    dlgOptHistorySecHelp = (Button)target;
                    break;
                case 66:
                    dlgOptObfuscationHeader = (TextBlock)target;
                    break;
                case 67:
                    dlgOptObfuscationHelp = (Button)target;
                    dlgOptObfuscationHelp.Click += dlgOptObfuscationHelp_Click;
                    break;
                case 68:
                    DlgOptionsSecObfuscationTip = (TeachingTip)target;
                    break;
                case 69:
                    // The language combo is stored without a SelectionChanged subscription, so
                    // picking a language raises nothing in this method.
                    dlgOptApplicationLanguage = (ComboBox)target;
                    break;
                case 70:
                    dlgOptAppearanceGrid = (Grid)target;
                    break;
                case 71:
                    dlgOptTbPreviewFrame = (Border)target;
                    // The preview frame reacts both to ActualThemeChanged, which fires when the
                    // effective light or dark theme of the element changes, and to SizeChanged,
                    // which fires after layout gives it a new size. Both route to the toolbar
                    // preview handlers.
                    dlgOptTbPreviewFrame.ActualThemeChanged += ToolbarPreview_ActualThemeChanged;
                    dlgOptTbPreviewFrame.SizeChanged += ToolbarPreview_SizeChanged;
                    break;
                case 72:
                    // The overflow button, its menu items and the preview buttons with their
                    // images and labels, IDs 72 to 87, are stored in fields only. No events are
                    // wired to the preview elements in this method.
                    dlgOptTbPreviewOverflow = (DropDownButton)target;
                    break;
                case 73:
                    dlgOptTbPreviewMnuExtract = (MenuFlyoutItem)target;
                    break;
                case 74:
                    dlgOptTbPreviewMnuSettings = (MenuFlyoutItem)target;
                    break;
                case 75:
                    dlgOptAppearanceToolbarPreview = (Grid)target;
                    break;
                case 76:
                    dlgOptTbPreviewNew = (Button)target;
                    break;
                case 77:
                    dlgOptTbPreviewOpen = (SplitButton)target;
                    break;
                // Open and Extract in the preview are SplitButtons while New and Settings are
                // plain Buttons, so their fields are typed differently even though none of them
                // gets a handler here.
                case 78:
                    dlgOptTbPreviewExtract = (SplitButton)target;
                    break;
                case 79:
                    dlgOptTbPreviewSettings = (Button)target;
                    break;
                case 80:
                    dlgOptTbPreviewSettingsImage = (Image)target;
                    break;
                case 81:
                    dlgOptTbPreviewSettingsText = (TextBlock)target;
                    break;
                case 82:
                    dlgOptTbPreviewExtractImage = (Image)target;
                    break;
                case 83:
                    dlgOptTbPreviewExtractText = (TextBlock)target;
                    break;
                case 84:
                    dlgOptTbPreviewOpenImage = (Image)target;
                    break;
                case 85:
                    dlgOptTbPreviewOpenText = (TextBlock)target;
                    break;
                case 86:
                    dlgOptTbPreviewNewImage = (Image)target;
                    break;
                case 87:
                    dlgOptTbPreviewNewText = (TextBlock)target;
                    break;
                case 88:
                    dlgOptAppearanceToolbarAcrylic = (CheckBox)target;
                    // The acrylic checkbox sends both Checked and Unchecked to one handler. That
                    // handler gets no direction from which event fired and must take the state
                    // from the control.
                    dlgOptAppearanceToolbarAcrylic.Checked += ToolbarAcrylic_Changed;
                    dlgOptAppearanceToolbarAcrylic.Unchecked += ToolbarAcrylic_Changed;
                    break;
                case 89:
                    dlgOptAppearanceToolbarIcons = (CheckBox)target;
                    // Icons, labels and the no-overflow option share
                    // ToolbarPreviewSettings_Changed for both states. Three checkboxes times two
                    // events gives six subscriptions to one method, which can only tell them apart
                    // by sender.
                    dlgOptAppearanceToolbarIcons.Checked += ToolbarPreviewSettings_Changed;
                    dlgOptAppearanceToolbarIcons.Unchecked += ToolbarPreviewSettings_Changed;
                    break;
                case 90:
                    dlgOptAppearanceToolbarLabel = (CheckBox)target;
                    dlgOptAppearanceToolbarLabel.Checked += ToolbarPreviewSettings_Changed;
                    dlgOptAppearanceToolbarLabel.Unchecked += ToolbarPreviewSettings_Changed;
                    break;
                case 91:
                    dlgOptAppearanceToolbarNoOverflow = (CheckBox)target;
                    dlgOptAppearanceToolbarNoOverflow.Checked += ToolbarPreviewSettings_Changed;
                    dlgOptAppearanceToolbarNoOverflow.Unchecked += ToolbarPreviewSettings_Changed;
                    break;
                case 92:
                    dlgOptAppearanceToolbarHeader = (TextBlock)target;
                    break;
                case 93:
                    dlgOptAppearanceDetailsCbDateTime = (CheckBox)target;
                    // Each details-column checkbox, IDs 93 to 102 and 104, has its own Checked and
                    // Unchecked methods, eleven columns in all. A change to one column never runs
                    // another column's handler.
                    dlgOptAppearanceDetailsCbDateTime.Checked += dlgOptAppearanceDetailsCbDateTime_Checked;
                    dlgOptAppearanceDetailsCbDateTime.Unchecked += dlgOptAppearanceDetailsCbDateTime_Unchecked;
                    break;
                case 94:
                    dlgOptAppearanceDetailsCbOrigSize = (CheckBox)target;
                    dlgOptAppearanceDetailsCbOrigSize.Checked += dlgOptAppearanceDetailsCbOrigSize_Checked;
                    dlgOptAppearanceDetailsCbOrigSize.Unchecked += dlgOptAppearanceDetailsCbOrigSize_Unchecked;
                    break;
                case 95:
                    dlgOptAppearanceDetailsCbPackedSize = (CheckBox)target;
                    dlgOptAppearanceDetailsCbPackedSize.Checked += dlgOptAppearanceDetailsCbPackedSize_Checked;
                    dlgOptAppearanceDetailsCbPackedSize.Unchecked += dlgOptAppearanceDetailsCbPackedSize_Unchecked;
                    break;
                case 96:
                    dlgOptAppearanceDetailsCbRatio = (CheckBox)target;
                    dlgOptAppearanceDetailsCbRatio.Checked += dlgOptAppearanceDetailsCbRatio_Checked;
                    dlgOptAppearanceDetailsCbRatio.Unchecked += dlgOptAppearanceDetailsCbRatio_Unchecked;
                    break;
                case 97:
                    dlgOptAppearanceDetailsCbCrc32 = (CheckBox)target;
                    dlgOptAppearanceDetailsCbCrc32.Checked += dlgOptAppearanceDetailsCbCrc32_Checked;
                    dlgOptAppearanceDetailsCbCrc32.Unchecked += dlgOptAppearanceDetailsCbCrc32_Unchecked;
                    break;
                case 98:
                    dlgOptAppearanceDetailsCbAttributes = (CheckBox)target;
                    dlgOptAppearanceDetailsCbAttributes.Checked += dlgOptAppearanceDetailsCbAttributes_Checked;
                    dlgOptAppearanceDetailsCbAttributes.Unchecked += dlgOptAppearanceDetailsCbAttributes_Unchecked;
                    break;
                case 99:
                    dlgOptAppearanceDetailsCbPath = (CheckBox)target;
                    dlgOptAppearanceDetailsCbPath.Checked += dlgOptAppearanceDetailsCbPath_Checked;
                    dlgOptAppearanceDetailsCbPath.Unchecked += dlgOptAppearanceDetailsCbPath_Unchecked;
                    break;
                case 100:
                    dlgOptAppearanceDetailsCbMethod = (CheckBox)target;
                    dlgOptAppearanceDetailsCbMethod.Checked += dlgOptAppearanceDetailsCbMethod_Checked;
                    dlgOptAppearanceDetailsCbMethod.Unchecked += dlgOptAppearanceDetailsCbMethod_Unchecked;
                    break;
                case 101:
                    dlgOptAppearanceDetailsCbHostOs = (CheckBox)target;
                    dlgOptAppearanceDetailsCbHostOs.Checked += dlgOptAppearanceDetailsCbHostOs_Checked;
                    dlgOptAppearanceDetailsCbHostOs.Unchecked += dlgOptAppearanceDetailsCbHostOs_Unchecked;
                    break;
                case 102:
                    dlgOptAppearanceDetailsCbComment = (CheckBox)target;
                    dlgOptAppearanceDetailsCbComment.Checked += dlgOptAppearanceDetailsCbComment_Checked;
                    dlgOptAppearanceDetailsCbComment.Unchecked += dlgOptAppearanceDetailsCbComment_Unchecked;
                    break;
                case 103:
                    dlgOptAppearanceBtnResetDetauils = (Button)target;
                    // The reset button for the details columns sits at ID 103, between the column
                    // checkboxes, so the column cases are not one unbroken range.
                    dlgOptAppearanceBtnResetDetauils.Click += dlgOptAppearanceBtnResetDetauils_Click;
                    break;
                case 104:
                    dlgOptAppearanceDetailsCbFileType = (CheckBox)target;
                    dlgOptAppearanceDetailsCbFileType.Checked += dlgOptAppearanceDetailsCbFileType_Checked;
                    dlgOptAppearanceDetailsCbFileType.Unchecked += dlgOptAppearanceDetailsCbFileType_Unchecked;
                    break;
                case 105:
                    dlgOptAppearanceDetailsColumnsHeader = (TextBlock)target;
                    break;
                case 106:
                    dlgOptAppearanceModernFontSettings = (StackPanel)target;
                    break;
                case 107:
                    dlgOptAppearanceClassicFontSettings = (StackPanel)target;
                    break;
                case 108:
                    // The bold, italic and underline ToggleButtons for the classic font are stored
                    // only. The size value TextBlock at ID 112 sits between the minus and plus
                    // buttons, which do get Click handlers.
                    dlgOptAppearanceClassicFontBold = (ToggleButton)target;
                    break;
                case 109:
                    dlgOptAppearanceClassicFontItalic = (ToggleButton)target;
                    break;
                case 110:
                    dlgOptAppearanceClassicFontUnderline = (ToggleButton)target;
                    break;
                case 111:
                    dlgOptAppearanceClassicFontSizeMinus = (Button)target;
                    dlgOptAppearanceClassicFontSizeMinus.Click += dlgOptAppearanceClassicFontSizeMinus_Click;
                    break;
                case 112:
                    dlgOptAppearanceClassicFontSizeValue = (TextBlock)target;
                    break;
                case 113:
                    dlgOptAppearanceClassicFontSizePlus = (Button)target;
                    dlgOptAppearanceClassicFontSizePlus.Click += dlgOptAppearanceClassicFontSizePlus_Click;
                    break;
                case 114:
                    dlgOptAppearanceClassicFontList = (ComboBox)target;
                    // Choosing a classic font raises
                    // dlgOptAppearanceClassicFontList_SelectionChanged. The modern font list at ID
                    // 139 is stored without any handler.
                    dlgOptAppearanceClassicFontList.SelectionChanged += dlgOptAppearanceClassicFontList_SelectionChanged;
                    break;
                case 116:
                    dlgOptAppearanceResetFontDefault = (StackPanel)target;
                    break;
                case 117:
                    dlgOptAppearanceFontReset = (Button)target;
                    // The font reset button has a Click handler, and the StackPanel around it at
                    // ID 116 is stored separately.
                    dlgOptAppearanceFontReset.Click += dlgOptAppearanceFontReset_Click;
                    break;
                case 118:
                    dlgOptAppearanceDetailsHeaderBold = (CheckBox)target;
                    // The details header and value text each have separate bold and italic
                    // checkbox pairs. Underline is wired only for the header, at ID 122.
                    dlgOptAppearanceDetailsHeaderBold.Checked += dlgOptAppearanceDetailsHeaderBold_Checked;
                    dlgOptAppearanceDetailsHeaderBold.Unchecked += dlgOptAppearanceDetailsHeaderBold_Unchecked;
                    break;
                case 119:
                    dlgOptAppearanceDetailsValueBold = (CheckBox)target;
                    dlgOptAppearanceDetailsValueBold.Checked += dlgOptAppearanceDetailsValueBold_Checked;
                    dlgOptAppearanceDetailsValueBold.Unchecked += dlgOptAppearanceDetailsValueBold_Unchecked;
                    break;
                case 120:
                    dlgOptAppearanceDetailsHeaderItalic = (CheckBox)target;
                    dlgOptAppearanceDetailsHeaderItalic.Checked += dlgOptAppearanceDetailsHeaderItalic_Checked;
                    dlgOptAppearanceDetailsHeaderItalic.Unchecked += dlgOptAppearanceDetailsHeaderItalic_Unchecked;
                    break;
                case 121:
                    dlgOptAppearanceDetailsValueItalic = (CheckBox)target;
                    dlgOptAppearanceDetailsValueItalic.Checked += dlgOptAppearanceDetailsValueItalic_Checked;
                    dlgOptAppearanceDetailsValueItalic.Unchecked += dlgOptAppearanceDetailsValueItalic_Unchecked;
                    break;
                case 122:
                    dlgOptAppearanceDetailsHeaderUnderline = (CheckBox)target;
                    dlgOptAppearanceDetailsHeaderUnderline.Checked += dlgOptAppearanceDetailsHeaderUnderline_Checked;
                    dlgOptAppearanceDetailsHeaderUnderline.Unchecked += dlgOptAppearanceDetailsHeaderUnderline_Unchecked;
                    break;
                case 123:
                    dlgOptAppearanceDetailsFontSizeMinus = (Button)target;
                    // The details font size uses the same minus, value and plus layout as the
                    // classic font, IDs 123 to 125, with the TextBlock stored so the shown size
                    // can be updated.
                    dlgOptAppearanceDetailsFontSizeMinus.Click += dlgOptAppearanceDetailsFontSizeMinus_Click;
                    break;
                case 124:
                    dlgOptAppearanceDetailsFontSizeValue = (TextBlock)target;
                    break;
                case 125:
                    dlgOptAppearanceDetailsFontSizePlus = (Button)target;
                    dlgOptAppearanceDetailsFontSizePlus.Click += dlgOptAppearanceDetailsFontSizePlus_Click;
                    break;
                case 126:
                    // The filename style checkboxes, IDs 126 to 128, each have their own Checked
                    // and Unchecked pair, like the details style options.
                    dlgOptAppearanceFilenameBold = (CheckBox)target;
                    dlgOptAppearanceFilenameBold.Checked += dlgOptAppearanceFilenameBold_Checked;
                    dlgOptAppearanceFilenameBold.Unchecked += dlgOptAppearanceFilenameBold_Unchecked;
                    break;
                case 127:
                    dlgOptAppearanceFileNameItalic = (CheckBox)target;
                    dlgOptAppearanceFileNameItalic.Checked += dlgOptAppearanceFileNameItalic_Checked;
                    dlgOptAppearanceFileNameItalic.Unchecked += dlgOptAppearanceFileNameItalic_Unchecked;
                    break;
                case 128:
                    dlgOptAppearanceFilenameUnderline = (CheckBox)target;
                    dlgOptAppearanceFilenameUnderline.Checked += dlgOptAppearanceFilenameUnderline_Checked;
                    dlgOptAppearanceFilenameUnderline.Unchecked += dlgOptAppearanceFilenameUnderline_Unchecked;
                    break;
                case 129:
                    dlgOptAppearanceShowHorizLine = (CheckBox)target;
                    dlgOptAppearanceShowHorizLine.Checked += dlgOptAppearanceShowHorizLine_Checked;
                    dlgOptAppearanceShowHorizLine.Unchecked += dlgOptAppearanceShowHorizLine_Unchecked;
                    break;
                case 130:
                    // The warning image and its TeachingTip are stored only. Whatever shows them
                    // reads these fields.
                    dlgOptAppearanceFileDetailsFontSizeWarning = (Image)target;
                    break;
                case 131:
                    ttDetailsSizeWarning = (TeachingTip)target;
                    break;
                case 132:
                    dlgOptAppearanceFilenameFontSizeMinus = (Button)target;
                    dlgOptAppearanceFilenameFontSizeMinus.Click += dlgOptAppearanceFilenameFontSizeMinus_Click;
                    break;
                case 133:
                    dlgOptAppearanceFilenameFontSizeValue = (TextBlock)target;
                    break;
                case 134:
                    dlgOptAppearanceFilenameFontSizePlus = (Button)target;
                    dlgOptAppearanceFilenameFontSizePlus.Click += dlgOptAppearanceFilenameFontSizePlus_Click;
                    break;
                case 135:
                    dlgOptAppearanceFileItemBorders = (CheckBox)target;
                    dlgOptAppearanceFileItemBorders.Checked += dlgOptAppearanceFileItemBorders_Checked;
                    dlgOptAppearanceFileItemBorders.Unchecked += dlgOptAppearanceFileItemBorders_Unchecked;
                    break;
                case 136:
                    dlgOptAppearanceFileItemBorderThickness = (Slider)target;
                    // RangeBase.ValueChanged is raised for every change of Value, so dragging a
                    // slider thumb calls these handlers repeatedly rather than once at release.
                    // The border thickness, border radius and item spacing sliders each have their
                    // own handler.
                    dlgOptAppearanceFileItemBorderThickness.ValueChanged += dlgOptAppearanceFileItemBorderThickness_ValueChanged;
                    break;
                case 137:
                    dlgOptAppearanceFileItemBorderRadius = (Slider)target;
                    dlgOptAppearanceFileItemBorderRadius.ValueChanged += dlgOptAppearanceFileItemBorderRadius_ValueChanged;
                    break;
                case 138:
                    dlgOptAppearanceItemsSpacingInListView = (Slider)target;
                    dlgOptAppearanceItemsSpacingInListView.ValueChanged += dlgOptAppearanceItemsSpacingInListView_ValueChanged;
                    break;
                case 139:
                    dlgOptAppearanceFontList = (ComboBox)target;
                    break;
                case 141:
                    // The sample grids, filename panel and the paired header and value TextBlocks,
                    // IDs 141 to 155, are stored for the appearance preview. None of them gets an
                    // event here.
                    dlgOptAppearanceFolderItemGrid = (Grid)target;
                    break;
                case 142:
                    dlgOptAppearanceFileItemGrid = (Grid)target;
                    break;
                case 143:
                    dlgOptAppearanceFilenamePanel = (StackPanel)target;
                    break;
                case 144:
                    dlgOptAppearanceDetailsSampleHeaderPath = (TextBlock)target;
                    break;
                case 145:
                    dlgOptAppearanceDetailsSampleValuePath = (TextBlock)target;
                    break;
                case 146:
                    dlgOptAppearanceDetailsSampleHeaderCompressedSize = (TextBlock)target;
                    break;
                case 147:
                    dlgOptAppearanceDetailsSampleValueCompressedSize = (TextBlock)target;
                    break;
                case 148:
                    dlgOptAppearanceDetailsSampleHeaderOriginalSize = (TextBlock)target;
                    break;
                case 149:
                    dlgOptAppearanceDetailsSampleValueOriginalSize = (TextBlock)target;
                    break;
                case 150:
                    dlgOptAppearanceDetailsSampleHeaderFileType = (TextBlock)target;
                    break;
                case 151:
                    dlgOptAppearanceDetailsSampleValueFileType = (TextBlock)target;
                    break;
                case 152:
                    dlgOptAppearanceDetailsSampleHeaderDateTime = (TextBlock)target;
                    break;
                case 153:
                    dlgOptAppearanceDetailsSampleValueDateTime = (TextBlock)target;
                    break;
                case 154:
                    dlgOptAppearanceFilenameSampleText = (TextBlock)target;
                    break;
                case 155:
                    ucFolderItemName = (TextBlock)target;
                    break;
                case 156:
                    dlgOptAppearanceFontHeader = (TextBlock)target;
                    break;
                case 157:
                    dlgOptAppearanceViewMode = (RadioButtons)target;
                    // The view-mode RadioButtons container raises SelectionChanged for the whole
                    // group. The preview Image beside it is stored only.
                    dlgOptAppearanceViewMode.SelectionChanged += dlgOptAppearanceViewMode_SelectionChanged;
                    break;
                case 158:
                    imgViewModePreview = (Image)target;
                    break;
                case 159:
                    WindowPatternSelector = (ComboBox)target;
                    // The window pattern has a combo for the pattern and a slider for opacity,
                    // each with its own handler; the slider's handler runs on every value change.
                    WindowPatternSelector.SelectionChanged += WindowPatternSelector_SelectionChanged;
                    break;
                case 160:
                    WindowPatternOpacity = (Slider)target;
                    WindowPatternOpacity.ValueChanged += WindowPatternOpacity_ValueChanged;
                    break;
                case 161:
                    WindowPatternHeader = (TextBlock)target;
                    break;
                case 162:
                    imgBackdropPreview = (Image)target;
                    break;
                case 163:
                    dlgOptAppearanceBWindowBg = (RadioButtons)target;
                    // Selection changes are taken from the RadioButtons container, not from the
                    // four RadioButton items. The Mica, Mica Alt, Acrylic and Flat items are
                    // stored in fields only, for code that needs to address a single option.
                    dlgOptAppearanceBWindowBg.SelectionChanged += dlgOptAppearanceBWindowBg_SelectionChanged;
                    break;
                case 164:
                    rbMica = (RadioButton)target;
                    break;
                case 165:
                    rbMicaAlt = (RadioButton)target;
                    break;
                case 166:
                    rbAcrylic = (RadioButton)target;
                    break;
                case 167:
                    rbFlat = (RadioButton)target;
                    break;
                case 168:
                    dlgOptAppearanceWindowBackground = (TextBlock)target;
                    break;
                case 169:
                    dlgOptUserScrollDetails = (Grid)target;
                    break;
                case 170:
                    // The user detail text boxes, IDs 170 to 183, are stored without handlers, so
                    // their contents are only read when other dialog code asks for them.
                    dlgOptUserFax = (TextBox)target;
                    break;
                case 171:
                    dlgOptUserTelePhone = (TextBox)target;
                    break;
                case 172:
                    dlgOptUserCellPhone = (TextBox)target;
                    break;
                case 173:
                    dlgOptUserCountry = (TextBox)target;
                    break;
                case 174:
                    dlgOptUserStateRegion = (TextBox)target;
                    break;
                case 175:
                    dlgOptUserZipCode = (TextBox)target;
                    break;
                case 176:
                    dlgOptUserCity = (TextBox)target;
                    break;
                case 177:
                    dlgOptUserAddress = (TextBox)target;
                    break;
                case 178:
                    dlgOptUserTitle = (TextBox)target;
                    break;
                case 179:
                    dlgOptUserCompany = (TextBox)target;
                    break;
                case 180:
                    dlgOptUserWeb = (TextBox)target;
                    break;
                case 181:
                    dlgOptUserMail = (TextBox)target;
                    break;
                case 182:
                    dlgOptUserLastName = (TextBox)target;
                    break;
                case 183:
                    dlgOptUserFirstName = (TextBox)target;
                    break;
                case 184:
                    dlgOptUserExportVcf = (Button)target;
                    // vCard export and clearing the details each have a Click handler, separate
                    // from the details reset button at ID 190.
                    dlgOptUserExportVcf.Click += dlgOptUserExportVcf_Click;
                    break;
                case 185:
                    dlgOptUserClearDetails = (Button)target;
                    dlgOptUserClearDetails.Click += dlgOptUserClearDetails_Click;
                    break;
                case 186:
                    dlgOptUserVCardInfoBtnTip = (TeachingTip)target;
                    break;
                case 187:
                    dlgOptUserVCardMemo = (TextBlock)target;
                    dlgOptUserVCardMemo.Tapped += dlgOptUserVCardMemo_Tapped;
                    // The memo TextBlock shares HomeUserPic_PointerEntered and
                    // HomeUserPic_PointerExited with the picture, so hovering either element runs
                    // the same pair of handlers. Tapping the memo goes to its own Tapped handler
                    // instead.
                    dlgOptUserVCardMemo.PointerEntered += HomeUserPic_PointerEntered;
                    dlgOptUserVCardMemo.PointerExited += HomeUserPic_PointerExited;
                    break;
                case 188:
                    HomeUserPic = (PersonPicture)target;
                    HomeUserPic.PointerEntered += HomeUserPic_PointerEntered;
                    HomeUserPic.PointerExited += HomeUserPic_PointerExited;
                    HomeUserPic.Tapped += HomeUserPic_Tapped;
                    // The picture handles DragEnter, DragOver and Drop. Drop is raised only when
                    // the element allows drops and a DragEnter or DragOver handler has set an
                    // accepted operation on the drag event arguments.
                    HomeUserPic.DragOver += HomeUserPic_DragOver;
                    HomeUserPic.Drop += HomeUserPic_Drop;
                    HomeUserPic.DragEnter += HomeUserPic_DragEnter;
                    break;
                case 189:
                    HomeUserDisplayNameTxt = (TextBox)target;
                    break;
                case 190:
                    dlgOptUsrDetailsReset = (Button)target;
                    dlgOptUsrDetailsReset.Click += dlgOptUsrDetailsReset_Click;
                    break;
                case 191:
                    FileAssociationsPanel = (Grid)target;
                    // The file associations grid is stored, and FileAssociationsPanel_Loaded runs
                    // when it is loaded into the tree.
                    FileAssociationsPanel.Loaded += FileAssociationsPanel_Loaded;
                    break;
                case 192:
                    FileAssociationError = (InfoBar)target;
                    break;
                case 193:
                    ((Button)target).Click += FileAssociationsApply_Click;
                    break;
                case 194:
                    ((Button)target).Click += FileAssociationsSelectAll_Click;
                    break;
                case 195:
                    ((Button)target).Click += FileAssociationsClear_Click;
                    break;
                case 196:
                    ((Button)target).Click += FileAssociationsSuggested_Click;
                    break;
                case 197:
                    FileAssociationExtensionGrid = (Grid)target;
                    break;
                case 198:
                    dlgOptMainStartupGrid = (Grid)target;
                    break;
                case 199:
                    dlgOptMainHomePanelStack = (ContentControl)target;
                    break;
                case 200:
                    dlOptMainShowCustomMessage = (CheckBox)target;
                    break;
                case 201:
                    dlgOptRbHomeLogo = (RadioButtons)target;
                    // The home logo RadioButtons group raises SelectionChanged. The sample Image,
                    // the button panel and the custom-logo button, IDs 202 to 204, are stored, and
                    // only the button gets a Click handler.
                    dlgOptRbHomeLogo.SelectionChanged += dlgOptRbHomeLogo_SelectionChanged;
                    break;
                case 202:
                    dlgOptLogoSample = (Image)target;
                    break;
                case 203:
                    dlgOptMainLogoButtons = (StackPanel)target;
                    break;
                case 204:
                    dlgOptBtnLoadCustomLogo = (Button)target;
                    dlgOptBtnLoadCustomLogo.Click += dlgOptBtnLoadCustomLogo_Click;
                    break;
                case 205:
                    dlgOptMainHomePanelOptions = (TextBlock)target;
                    break;
                case 206:
                    dlgOptMainStartupMode = (RadioButtons)target;
                    // The startup mode RadioButtons group has a SelectionChanged handler. Its
                    // header TextBlock in the last case is stored only.
                    dlgOptMainStartupMode.SelectionChanged += dlgOptMainStartupMode_SelectionChanged;
                    break;
                case 207:
                    dlgOptMainStartUpModeHeader = (TextBlock)target;
                    break;
            }
            // This assignment runs after every call, whether or not the ID matched a case, so
            // _contentLoaded is true after the first Connect call of any kind.
            _contentLoaded = true;
        }
    }
}
