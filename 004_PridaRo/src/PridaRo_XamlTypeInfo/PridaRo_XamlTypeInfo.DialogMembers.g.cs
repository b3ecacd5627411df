using System;

namespace PridaRo.PridaRo_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {

        // Property getters.

        private object get_410_BetterProgressBar_TickFrequency(object instance)
        {
            return ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).TickFrequency;
        }
        private object get_411_BetterProgressBar_ShowPercentage(object instance)
        {
            return ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).ShowPercentage;
        }
        private object get_412_BetterProgressBar_BarHeight(object instance)
        {
            return ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).BarHeight;
        }
        private object get_413_BetterProgressBar_FillThickness(object instance)
        {
            return ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).FillThickness;
        }
        private object get_414_BetterProgressBar_FillBrush(object instance)
        {
            return ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).FillBrush;
        }
        private object get_415_BetterProgressBar_TrackBrush(object instance)
        {
            return ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).TrackBrush;
        }
        private object get_416_BetterProgressBar_WarningBrush(object instance)
        {
            return ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).WarningBrush;
        }
        private object get_417_BetterProgressBar_ErrorBrush(object instance)
        {
            return ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).ErrorBrush;
        }
        private object get_418_BetterProgressBar_DisabledBrush(object instance)
        {
            return ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).DisabledBrush;
        }
        private object get_419_BetterProgressBar_TickBrush(object instance)
        {
            return ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).TickBrush;
        }
        private object get_420_dlgComprProgress_CanContinue(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgComprProgress)instance).CanContinue;
        }
        private object get_421_dlgComprProgress_HasCanceled(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgComprProgress)instance).HasCanceled;
        }
        private object get_422_dlgComprProgress_IsPaused(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgComprProgress)instance).IsPaused;
        }
        private object get_423_dlgComprProgress_IsCompletedSuccessfully(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgComprProgress)instance).IsCompletedSuccessfully;
        }
        private object get_424_dlgComprProgress_HasNotification(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgComprProgress)instance).HasNotification;
        }
        private object get_425_dlgComprProgress_NotificationTitle(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgComprProgress)instance).NotificationTitle;
        }
        private object get_426_dlgComprProgress_NotificationMessage(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgComprProgress)instance).NotificationMessage;
        }
        private object get_427_dlgComprProgress_NotificationSeverity(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgComprProgress)instance).NotificationSeverity;
        }
        private object get_428_dlgComprProgress_ArcName(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgComprProgress)instance).ArcName;
        }
        private object get_429_dlgComprProgress_ArcFile(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgComprProgress)instance).ArcFile;
        }
        private object get_430_dlgComprProgress_cParcel(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgComprProgress)instance).cParcel;
        }
        private object get_431_dlgComprProgress_IsoParcel(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgComprProgress)instance).IsoParcel;
        }
        private object get_432_dlgComprProgress_DoObfuscation(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgComprProgress)instance).DoObfuscation;
        }
        private object get_433_dlgComprProgress_DoStrictObfuscation(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgComprProgress)instance).DoStrictObfuscation;
        }
        private object get_434_Thickness_Left(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Thickness)instance).Left;
        }
        private object get_435_Thickness_Top(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Thickness)instance).Top;
        }
        private object get_436_Thickness_Right(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Thickness)instance).Right;
        }
        private object get_437_Thickness_Bottom(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Thickness)instance).Bottom;
        }
        private object get_438_TokenizingTextBox_PlaceholderText(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).PlaceholderText;
        }
        private object get_439_TokenizingTextBox_TextMemberPath(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).TextMemberPath;
        }
        private object get_440_TokenizingTextBox_TokenDelimiter(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).TokenDelimiter;
        }
        private object get_441_TokenizingTextBox_AutoSuggestBoxStyle(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).AutoSuggestBoxStyle;
        }
        private object get_442_TokenizingTextBox_AutoSuggestBoxTextBoxStyle(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).AutoSuggestBoxTextBoxStyle;
        }
        private object get_443_TokenizingTextBox_TokenItemTemplate(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).TokenItemTemplate;
        }
        private object get_444_TokenizingTextBox_TokenItemTemplateSelector(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).TokenItemTemplateSelector;
        }
        private object get_445_TokenizingTextBox_TokenSpacing(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).TokenSpacing;
        }
        private object get_446_TokenizingTextBox_QueryIcon(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).QueryIcon;
        }
        private object get_447_TokenizingTextBox_Text(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).Text;
        }
        private object get_448_TokenizingTextBox_SuggestedItemsSource(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).SuggestedItemsSource;
        }
        private object get_449_TokenizingTextBox_SuggestedItemTemplate(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).SuggestedItemTemplate;
        }
        private object get_450_TokenizingTextBox_SuggestedItemTemplateSelector(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).SuggestedItemTemplateSelector;
        }
        private object get_451_TokenizingTextBox_SuggestedItemContainerStyle(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).SuggestedItemContainerStyle;
        }
        private object get_452_TokenizingTextBox_TabNavigateBackOnArrow(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).TabNavigateBackOnArrow;
        }
        private object get_453_TokenizingTextBox_SelectedTokenText(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).SelectedTokenText;
        }
        private object get_454_TokenizingTextBox_MaximumTokens(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).MaximumTokens;
        }
        private object get_455_dlgExtraction_mWindow(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtraction)instance).mWindow;
        }
        private object get_456_dlgExtraction_cFolders(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtraction)instance).cFolders;
        }
        private object get_457_dlgExtraction_cExt(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtraction)instance).cExt;
        }
        private object get_458_dlgExtraction_DoEnableSelectedItemsOptions(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtraction)instance).DoEnableSelectedItemsOptions;
        }
        private object get_459_dlgExtraction_aFile(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtraction)instance).aFile;
        }
        private object get_460_dlgExtraction_dlgExtractFileTypes(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgExtractFileTypes;
        }
        private object get_461_dlgExtraction_IsObfuscationActive(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtraction)instance).IsObfuscationActive;
        }
        private object get_462_dlgExtraction_IsDeobfuscationFileAvailable(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtraction)instance).IsDeobfuscationFileAvailable;
        }
        private object get_463_dlgExtraction_HasMacOsMetadata(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtraction)instance).HasMacOsMetadata;
        }
        private object get_464_dlgExtraction_IgnoreMacOsMetadata(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtraction)instance).IgnoreMacOsMetadata;
        }
        private object get_465_dlgExtraction_dlgDestFolder(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgDestFolder;
        }
        private object get_466_dlgExtraction_dlgArcPath(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgArcPath;
        }
        private object get_467_dlgExtraction_dlgCreateNewSubFolder(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgCreateNewSubFolder;
        }
        private object get_468_dlgExtraction_dlgRecreateFolders(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgRecreateFolders;
        }
        private object get_469_dlgExtraction_dlgExtractionMode(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgExtractionMode;
        }
        private object get_470_dlgExtraction_dlgPassword(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgPassword;
        }
        private object get_471_dlgExtraction_dlgExtractFromFolderPath(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgExtractFromFolderPath;
        }
        private object get_472_dlgExtraction_dlgExtrOverWrite(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgExtrOverWrite;
        }
        private object get_473_dlgExtraction_dlgOpenDestinationFolder(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgOpenDestinationFolder;
        }
        private object get_474_dlgExtraction_dlgDoCrcCheck(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgDoCrcCheck;
        }
        private object get_475_dlgExtraction_dlgRunSetup(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgRunSetup;
        }
        private object get_476_dlgExtraction_dlgVerifyFileIntegrity(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgVerifyFileIntegrity;
        }
        private object get_477_dlgExtraction_dlgEnableLogging(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgEnableLogging;
        }
        private object get_478_dlgExtraction_dlgDateTimeSource(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgDateTimeSource;
        }
        private object get_479_dlgExtraction_dlgDeleteArchive(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgDeleteArchive;
        }
        private object get_480_dlgExtraction_dlgQuitElmeNex(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgQuitElmeNex;
        }
        private object get_481_dlgExtraction_IsCanceled(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtraction)instance).IsCanceled;
        }
        private object get_482_dlgExtrProgress_DlgMessage(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtrProgress)instance).DlgMessage;
        }
        private object get_483_dlgExtrProgress_ArcName(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtrProgress)instance).ArcName;
        }
        private object get_484_dlgExtrProgress_ArcSize(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtrProgress)instance).ArcSize;
        }
        private object get_485_dlgExtrProgress_ArcEntries(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtrProgress)instance).ArcEntries;
        }
        private object get_486_dlgExtrProgress_ArcEntriesDone(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtrProgress)instance).ArcEntriesDone;
        }
        private object get_487_dlgExtrProgress_DestFolder(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtrProgress)instance).DestFolder;
        }
        private object get_488_dlgExtrProgress_CurrItem(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtrProgress)instance).CurrItem;
        }
        private object get_489_dlgExtrProgress_PathFilter(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtrProgress)instance).PathFilter;
        }
        private object get_490_dlgExtrProgress_SelectedEntries(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgExtrProgress)instance).SelectedEntries;
        }
        private object get_491_ArcEntry_Fileicon(object instance)
        {
            return ((global::PridaRo.Models.ArcEntry)instance).Fileicon;
        }
        private object get_492_ArcEntry_Filename(object instance)
        {
            return ((global::PridaRo.Models.ArcEntry)instance).Filename;
        }
        // Property setters.

        private void set_410_BetterProgressBar_TickFrequency(object instance, global::System.Object Value)
        {
            ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).TickFrequency = (global::System.Double) Value;
        }
        private void set_411_BetterProgressBar_ShowPercentage(object instance, global::System.Object Value)
        {
            ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).ShowPercentage = (global::System.Boolean) Value;
        }
        private void set_412_BetterProgressBar_BarHeight(object instance, global::System.Object Value)
        {
            ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).BarHeight = (global::System.Double) Value;
        }
        private void set_413_BetterProgressBar_FillThickness(object instance, global::System.Object Value)
        {
            ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).FillThickness = (global::System.Double) Value;
        }
        private void set_414_BetterProgressBar_FillBrush(object instance, global::System.Object Value)
        {
            ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).FillBrush = (global::Microsoft.UI.Xaml.Media.Brush) Value;
        }
        private void set_415_BetterProgressBar_TrackBrush(object instance, global::System.Object Value)
        {
            ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).TrackBrush = (global::Microsoft.UI.Xaml.Media.Brush) Value;
        }
        private void set_416_BetterProgressBar_WarningBrush(object instance, global::System.Object Value)
        {
            ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).WarningBrush = (global::Microsoft.UI.Xaml.Media.Brush) Value;
        }
        private void set_417_BetterProgressBar_ErrorBrush(object instance, global::System.Object Value)
        {
            ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).ErrorBrush = (global::Microsoft.UI.Xaml.Media.Brush) Value;
        }
        private void set_418_BetterProgressBar_DisabledBrush(object instance, global::System.Object Value)
        {
            ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).DisabledBrush = (global::Microsoft.UI.Xaml.Media.Brush) Value;
        }
        private void set_419_BetterProgressBar_TickBrush(object instance, global::System.Object Value)
        {
            ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).TickBrush = (global::Microsoft.UI.Xaml.Media.Brush) Value;
        }
        private void set_420_dlgComprProgress_CanContinue(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgComprProgress)instance).CanContinue = (global::System.Boolean) Value;
        }
        private void set_421_dlgComprProgress_HasCanceled(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgComprProgress)instance).HasCanceled = (global::System.Boolean) Value;
        }
        private void set_422_dlgComprProgress_IsPaused(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgComprProgress)instance).IsPaused = (global::System.Boolean) Value;
        }
        private void set_428_dlgComprProgress_ArcName(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgComprProgress)instance).ArcName = (global::System.String) Value;
        }
        private void set_429_dlgComprProgress_ArcFile(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgComprProgress)instance).ArcFile = (global::Windows.Storage.StorageFile) Value;
        }
        private void set_430_dlgComprProgress_cParcel(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgComprProgress)instance).cParcel = (global::PridaRo.Utils.CompressionParcel) Value;
        }
        private void set_431_dlgComprProgress_IsoParcel(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgComprProgress)instance).IsoParcel = (global::PridaRo.Utils.IsoCreationParcel) Value;
        }
        private void set_432_dlgComprProgress_DoObfuscation(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgComprProgress)instance).DoObfuscation = (global::System.Boolean) Value;
        }
        private void set_433_dlgComprProgress_DoStrictObfuscation(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgComprProgress)instance).DoStrictObfuscation = (global::System.Boolean) Value;
        }
        private void set_434_Thickness_Left(object instance, global::System.Object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Thickness)instance;
            that.Left = (global::System.Double) Value;
        }
        private void set_435_Thickness_Top(object instance, global::System.Object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Thickness)instance;
            that.Top = (global::System.Double) Value;
        }
        private void set_436_Thickness_Right(object instance, global::System.Object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Thickness)instance;
            that.Right = (global::System.Double) Value;
        }
        private void set_437_Thickness_Bottom(object instance, global::System.Object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Thickness)instance;
            that.Bottom = (global::System.Double) Value;
        }
        private void set_438_TokenizingTextBox_PlaceholderText(object instance, global::System.Object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).PlaceholderText = (global::System.String) Value;
        }
        private void set_439_TokenizingTextBox_TextMemberPath(object instance, global::System.Object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).TextMemberPath = (global::System.String) Value;
        }
        private void set_440_TokenizingTextBox_TokenDelimiter(object instance, global::System.Object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).TokenDelimiter = (global::System.String) Value;
        }
        private void set_441_TokenizingTextBox_AutoSuggestBoxStyle(object instance, global::System.Object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).AutoSuggestBoxStyle = (global::Microsoft.UI.Xaml.Style) Value;
        }
        private void set_442_TokenizingTextBox_AutoSuggestBoxTextBoxStyle(object instance, global::System.Object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).AutoSuggestBoxTextBoxStyle = (global::Microsoft.UI.Xaml.Style) Value;
        }
        private void set_443_TokenizingTextBox_TokenItemTemplate(object instance, global::System.Object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).TokenItemTemplate = (global::Microsoft.UI.Xaml.DataTemplate) Value;
        }
        private void set_444_TokenizingTextBox_TokenItemTemplateSelector(object instance, global::System.Object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).TokenItemTemplateSelector = (global::Microsoft.UI.Xaml.Controls.DataTemplateSelector) Value;
        }
        private void set_445_TokenizingTextBox_TokenSpacing(object instance, global::System.Object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).TokenSpacing = (global::System.Double) Value;
        }
        private void set_446_TokenizingTextBox_QueryIcon(object instance, global::System.Object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).QueryIcon = (global::Microsoft.UI.Xaml.Controls.IconSource) Value;
        }
        private void set_447_TokenizingTextBox_Text(object instance, global::System.Object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).Text = (global::System.String) Value;
        }
        private void set_448_TokenizingTextBox_SuggestedItemsSource(object instance, global::System.Object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).SuggestedItemsSource = (global::System.Object) Value;
        }
        private void set_449_TokenizingTextBox_SuggestedItemTemplate(object instance, global::System.Object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).SuggestedItemTemplate = (global::Microsoft.UI.Xaml.DataTemplate) Value;
        }
        private void set_450_TokenizingTextBox_SuggestedItemTemplateSelector(object instance, global::System.Object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).SuggestedItemTemplateSelector = (global::Microsoft.UI.Xaml.Controls.DataTemplateSelector) Value;
        }
        private void set_451_TokenizingTextBox_SuggestedItemContainerStyle(object instance, global::System.Object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).SuggestedItemContainerStyle = (global::Microsoft.UI.Xaml.Style) Value;
        }
        private void set_452_TokenizingTextBox_TabNavigateBackOnArrow(object instance, global::System.Object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).TabNavigateBackOnArrow = (global::System.Boolean) Value;
        }
        private void set_454_TokenizingTextBox_MaximumTokens(object instance, global::System.Object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.TokenizingTextBox)instance).MaximumTokens = (global::System.Int32) Value;
        }
        private void set_455_dlgExtraction_mWindow(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtraction)instance).mWindow = (global::PridaRo.MainWindow) Value;
        }
        private void set_456_dlgExtraction_cFolders(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtraction)instance).cFolders = (global::System.Collections.Generic.List<global::System.String>) Value;
        }
        private void set_457_dlgExtraction_cExt(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtraction)instance).cExt = (global::System.Collections.Generic.List<global::System.String>) Value;
        }
        private void set_458_dlgExtraction_DoEnableSelectedItemsOptions(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtraction)instance).DoEnableSelectedItemsOptions = (global::System.Boolean) Value;
        }
        private void set_459_dlgExtraction_aFile(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtraction)instance).aFile = (global::Windows.Storage.StorageFile) Value;
        }
        private void set_460_dlgExtraction_dlgExtractFileTypes(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgExtractFileTypes = (global::System.Collections.Generic.List<global::System.String>) Value;
        }
        private void set_461_dlgExtraction_IsObfuscationActive(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtraction)instance).IsObfuscationActive = (global::System.Boolean) Value;
        }
        private void set_462_dlgExtraction_IsDeobfuscationFileAvailable(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtraction)instance).IsDeobfuscationFileAvailable = (global::System.Boolean) Value;
        }
        private void set_463_dlgExtraction_HasMacOsMetadata(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtraction)instance).HasMacOsMetadata = (global::System.Boolean) Value;
        }
        private void set_464_dlgExtraction_IgnoreMacOsMetadata(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtraction)instance).IgnoreMacOsMetadata = (global::System.Boolean) Value;
        }
        private void set_465_dlgExtraction_dlgDestFolder(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgDestFolder = (global::System.String) Value;
        }
        private void set_466_dlgExtraction_dlgArcPath(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgArcPath = (global::System.String) Value;
        }
        private void set_467_dlgExtraction_dlgCreateNewSubFolder(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgCreateNewSubFolder = (global::System.Boolean) Value;
        }
        private void set_468_dlgExtraction_dlgRecreateFolders(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgRecreateFolders = (global::System.Boolean) Value;
        }
        private void set_469_dlgExtraction_dlgExtractionMode(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgExtractionMode = (global::System.Int32) Value;
        }
        private void set_470_dlgExtraction_dlgPassword(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgPassword = (global::System.String) Value;
        }
        private void set_471_dlgExtraction_dlgExtractFromFolderPath(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgExtractFromFolderPath = (global::System.String) Value;
        }
        private void set_472_dlgExtraction_dlgExtrOverWrite(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgExtrOverWrite = (global::System.Int32) Value;
        }
        private void set_473_dlgExtraction_dlgOpenDestinationFolder(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgOpenDestinationFolder = (global::System.Boolean) Value;
        }
        private void set_474_dlgExtraction_dlgDoCrcCheck(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgDoCrcCheck = (global::System.Boolean) Value;
        }
        private void set_475_dlgExtraction_dlgRunSetup(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgRunSetup = (global::System.Boolean) Value;
        }
        private void set_476_dlgExtraction_dlgVerifyFileIntegrity(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgVerifyFileIntegrity = (global::System.Boolean) Value;
        }
        private void set_477_dlgExtraction_dlgEnableLogging(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgEnableLogging = (global::System.Boolean) Value;
        }
        private void set_478_dlgExtraction_dlgDateTimeSource(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgDateTimeSource = (global::System.Int32) Value;
        }
        private void set_479_dlgExtraction_dlgDeleteArchive(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgDeleteArchive = (global::System.Boolean) Value;
        }
        private void set_480_dlgExtraction_dlgQuitElmeNex(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtraction)instance).dlgQuitElmeNex = (global::System.Boolean) Value;
        }
        private void set_481_dlgExtraction_IsCanceled(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtraction)instance).IsCanceled = (global::System.Boolean) Value;
        }
        private void set_482_dlgExtrProgress_DlgMessage(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtrProgress)instance).DlgMessage = (global::System.String) Value;
        }
        private void set_483_dlgExtrProgress_ArcName(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtrProgress)instance).ArcName = (global::System.String) Value;
        }
        private void set_484_dlgExtrProgress_ArcSize(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtrProgress)instance).ArcSize = (global::System.String) Value;
        }
        private void set_485_dlgExtrProgress_ArcEntries(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtrProgress)instance).ArcEntries = (global::System.Int64) Value;
        }
        private void set_486_dlgExtrProgress_ArcEntriesDone(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtrProgress)instance).ArcEntriesDone = (global::System.Int64) Value;
        }
        private void set_487_dlgExtrProgress_DestFolder(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtrProgress)instance).DestFolder = (global::System.String) Value;
        }
        private void set_488_dlgExtrProgress_CurrItem(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtrProgress)instance).CurrItem = (global::System.String) Value;
        }
        private void set_489_dlgExtrProgress_PathFilter(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtrProgress)instance).PathFilter = (global::System.String) Value;
        }
        private void set_490_dlgExtrProgress_SelectedEntries(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Dialogs.dlgExtrProgress)instance).SelectedEntries = (global::System.Collections.Generic.List<global::PridaRo.Models.ArcEntry>) Value;
        }
        private void set_491_ArcEntry_Fileicon(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Models.ArcEntry)instance).Fileicon = (global::Microsoft.UI.Xaml.Media.Imaging.BitmapImage) Value;
        }
        private void set_492_ArcEntry_Filename(object instance, global::System.Object Value)
        {
            ((global::PridaRo.Models.ArcEntry)instance).Filename = (global::System.String) Value;
        }
    }
}
