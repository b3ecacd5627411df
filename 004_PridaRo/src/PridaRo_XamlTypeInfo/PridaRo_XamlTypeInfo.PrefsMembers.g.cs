using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

#pragma warning disable 169
#pragma warning disable 414
#pragma warning disable 649
#pragma warning disable 1591
#nullable enable

namespace PridaRo.PridaRo_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
        private object get_334_PrefUtilsIni_AppearanceLvDetailsAttrib(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).AppearanceLvDetailsAttrib;
        }
        private void set_334_PrefUtilsIni_AppearanceLvDetailsAttrib(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).AppearanceLvDetailsAttrib = (global::System.Boolean)Value;
        }
        private object get_335_PrefUtilsIni_AppearanceLvDetailsPath(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).AppearanceLvDetailsPath;
        }
        private void set_335_PrefUtilsIni_AppearanceLvDetailsPath(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).AppearanceLvDetailsPath = (global::System.Boolean)Value;
        }
        private object get_336_PrefUtilsIni_AppearanceLvDetailsMethod(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).AppearanceLvDetailsMethod;
        }
        private void set_336_PrefUtilsIni_AppearanceLvDetailsMethod(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).AppearanceLvDetailsMethod = (global::System.Boolean)Value;
        }
        private object get_337_PrefUtilsIni_AppearanceLvDetailsHostOs(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).AppearanceLvDetailsHostOs;
        }
        private void set_337_PrefUtilsIni_AppearanceLvDetailsHostOs(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).AppearanceLvDetailsHostOs = (global::System.Boolean)Value;
        }
        private object get_338_PrefUtilsIni_AppearanceLvDetailsFileType(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).AppearanceLvDetailsFileType;
        }
        private void set_338_PrefUtilsIni_AppearanceLvDetailsFileType(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).AppearanceLvDetailsFileType = (global::System.Boolean)Value;
        }
        private object get_339_PrefUtilsIni_AppearanceLvDetailsComment(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).AppearanceLvDetailsComment;
        }
        private void set_339_PrefUtilsIni_AppearanceLvDetailsComment(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).AppearanceLvDetailsComment = (global::System.Boolean)Value;
        }
        private object get_340_PrefUtilsIni_SecurityEnableZipBombCheck(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).SecurityEnableZipBombCheck;
        }
        private void set_340_PrefUtilsIni_SecurityEnableZipBombCheck(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).SecurityEnableZipBombCheck = (global::System.Boolean)Value;
        }
        private object get_341_PrefUtilsIni_AppearanceLvDetailsColumnOrder(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).AppearanceLvDetailsColumnOrder;
        }
        private void set_341_PrefUtilsIni_AppearanceLvDetailsColumnOrder(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).AppearanceLvDetailsColumnOrder = (global::System.String)Value;
        }
        private object get_342_PrefUtilsIni_AppearanceUseClassicListView(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).AppearanceUseClassicListView;
        }
        private void set_342_PrefUtilsIni_AppearanceUseClassicListView(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).AppearanceUseClassicListView = (global::System.Boolean)Value;
        }
        private object get_343_PrefUtilsIni_AppearanceClassicCompactLayout(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).AppearanceClassicCompactLayout;
        }
        private void set_343_PrefUtilsIni_AppearanceClassicCompactLayout(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).AppearanceClassicCompactLayout = (global::System.Boolean)Value;
        }
        private object get_344_PrefUtilsIni_AppearanceClassicListFontStyle(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).AppearanceClassicListFontStyle;
        }
        private void set_344_PrefUtilsIni_AppearanceClassicListFontStyle(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).AppearanceClassicListFontStyle = (global::System.String)Value;
        }
        private object get_345_PrefUtilsIni_AppearanceClassicListBold(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).AppearanceClassicListBold;
        }
        private void set_345_PrefUtilsIni_AppearanceClassicListBold(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).AppearanceClassicListBold = (global::System.Boolean)Value;
        }
        private object get_346_PrefUtilsIni_AppearanceClassicListItalic(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).AppearanceClassicListItalic;
        }
        private void set_346_PrefUtilsIni_AppearanceClassicListItalic(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).AppearanceClassicListItalic = (global::System.Boolean)Value;
        }
        private object get_347_PrefUtilsIni_AppearanceClassicListUnderline(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).AppearanceClassicListUnderline;
        }
        private void set_347_PrefUtilsIni_AppearanceClassicListUnderline(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).AppearanceClassicListUnderline = (global::System.Boolean)Value;
        }
        private object get_348_PrefUtilsIni_SecurityEnableHistoryEncryption(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).SecurityEnableHistoryEncryption;
        }
        private void set_348_PrefUtilsIni_SecurityEnableHistoryEncryption(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).SecurityEnableHistoryEncryption = (global::System.Boolean)Value;
        }
        private object get_349_PrefUtilsIni_SecurityEnableAntivirusSupport(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).SecurityEnableAntivirusSupport;
        }
        private void set_349_PrefUtilsIni_SecurityEnableAntivirusSupport(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).SecurityEnableAntivirusSupport = (global::System.Boolean)Value;
        }
        private object get_350_PrefUtilsIni_SecurityAntivirusExePath(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).SecurityAntivirusExePath;
        }
        private void set_350_PrefUtilsIni_SecurityAntivirusExePath(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).SecurityAntivirusExePath = (global::System.String)Value;
        }
        private object get_351_PrefUtilsIni_SecurityAntivirusExeParams(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).SecurityAntivirusExeParams;
        }
        private void set_351_PrefUtilsIni_SecurityAntivirusExeParams(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).SecurityAntivirusExeParams = (global::System.String)Value;
        }
        private object get_352_PrefUtilsIni_SecurityObfuscateNames(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).SecurityObfuscateNames;
        }
        private void set_352_PrefUtilsIni_SecurityObfuscateNames(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).SecurityObfuscateNames = (global::System.Boolean)Value;
        }
        private object get_353_PrefUtilsIni_SecurityStrictObfuscation(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).SecurityStrictObfuscation;
        }
        private void set_353_PrefUtilsIni_SecurityStrictObfuscation(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).SecurityStrictObfuscation = (global::System.Boolean)Value;
        }
        private object get_354_PrefUtilsIni_SecurityExportObfuscatedNamesList(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).SecurityExportObfuscatedNamesList;
        }
        private void set_354_PrefUtilsIni_SecurityExportObfuscatedNamesList(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).SecurityExportObfuscatedNamesList = (global::System.Boolean)Value;
        }
        private object get_355_PrefUtilsIni_SecurityAskForDeobfuscationFileAtReading(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).SecurityAskForDeobfuscationFileAtReading;
        }
        private void set_355_PrefUtilsIni_SecurityAskForDeobfuscationFileAtReading(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).SecurityAskForDeobfuscationFileAtReading = (global::System.Boolean)Value;
        }
        private object get_356_PrefUtilsIni_SecurityEnableSuspiciousFileMarker(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).SecurityEnableSuspiciousFileMarker;
        }
        private void set_356_PrefUtilsIni_SecurityEnableSuspiciousFileMarker(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).SecurityEnableSuspiciousFileMarker = (global::System.Boolean)Value;
        }
        private object get_357_PrefUtilsIni_SecuritySuspiciousFileMarkersJson(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).SecuritySuspiciousFileMarkersJson;
        }
        private void set_357_PrefUtilsIni_SecuritySuspiciousFileMarkersJson(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).SecuritySuspiciousFileMarkersJson = (global::System.String)Value;
        }
        private object get_358_PrefUtilsIni_AdvancedShowEntriesProgress(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).AdvancedShowEntriesProgress;
        }
        private void set_358_PrefUtilsIni_AdvancedShowEntriesProgress(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).AdvancedShowEntriesProgress = (global::System.Int32)Value;
        }
        private object get_359_PrefUtilsIni_AdvancedEnableLogging(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).AdvancedEnableLogging;
        }
        private void set_359_PrefUtilsIni_AdvancedEnableLogging(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).AdvancedEnableLogging = (global::System.Boolean)Value;
        }
        private object get_360_PrefUtilsIni_AdvancedLogDateTimeSource(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).AdvancedLogDateTimeSource;
        }
        private void set_360_PrefUtilsIni_AdvancedLogDateTimeSource(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).AdvancedLogDateTimeSource = (global::System.Int32)Value;
        }
        private object get_361_PrefUtilsIni_AdvancedAutosaveLogs(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).AdvancedAutosaveLogs;
        }
        private void set_361_PrefUtilsIni_AdvancedAutosaveLogs(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).AdvancedAutosaveLogs = (global::System.Boolean)Value;
        }
        private object get_362_PrefUtilsIni_AdvancedSaveEncrypted(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).AdvancedSaveEncrypted;
        }
        private void set_362_PrefUtilsIni_AdvancedSaveEncrypted(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).AdvancedSaveEncrypted = (global::System.Boolean)Value;
        }
        private object get_363_PrefUtilsIni_AdvancedDoNotLoadIcons(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).AdvancedDoNotLoadIcons;
        }
        private void set_363_PrefUtilsIni_AdvancedDoNotLoadIcons(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).AdvancedDoNotLoadIcons = (global::System.Boolean)Value;
        }
        private object get_364_PrefUtilsIni_AdvancedHidePathColumn(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).AdvancedHidePathColumn;
        }
        private void set_364_PrefUtilsIni_AdvancedHidePathColumn(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).AdvancedHidePathColumn = (global::System.Boolean)Value;
        }
        private object get_365_PrefUtilsIni_AdvancedHideTypeColumn(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).AdvancedHideTypeColumn;
        }
        private void set_365_PrefUtilsIni_AdvancedHideTypeColumn(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).AdvancedHideTypeColumn = (global::System.Boolean)Value;
        }
        private object get_366_PrefUtilsIni_AdvancedSingleTap(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).AdvancedSingleTap;
        }
        private void set_366_PrefUtilsIni_AdvancedSingleTap(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).AdvancedSingleTap = (global::System.Boolean)Value;
        }
        private object get_367_PrefUtilsIni_AdvancedHotTracking(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).AdvancedHotTracking;
        }
        private void set_367_PrefUtilsIni_AdvancedHotTracking(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).AdvancedHotTracking = (global::System.Boolean)Value;
        }
        private object get_368_PrefUtilsIni_AdvancedHideAttrColumn(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).AdvancedHideAttrColumn;
        }
        private void set_368_PrefUtilsIni_AdvancedHideAttrColumn(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).AdvancedHideAttrColumn = (global::System.Boolean)Value;
        }
        private object get_369_PrefUtilsIni_AdvancedHideRatioColumn(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).AdvancedHideRatioColumn;
        }
        private void set_369_PrefUtilsIni_AdvancedHideRatioColumn(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).AdvancedHideRatioColumn = (global::System.Boolean)Value;
        }
        private object get_370_PrefUtilsIni_AdvancedMruPathsLimit(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).AdvancedMruPathsLimit;
        }
        private void set_370_PrefUtilsIni_AdvancedMruPathsLimit(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).AdvancedMruPathsLimit = (global::System.Int32)Value;
        }
        private object get_371_PrefUtilsIni_AdvancedUpxExePath(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).AdvancedUpxExePath;
        }
        private void set_371_PrefUtilsIni_AdvancedUpxExePath(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).AdvancedUpxExePath = (global::System.String)Value;
        }
        private object get_372_PrefUtilsIni_AdvancedBufferSize(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).AdvancedBufferSize;
        }
        private void set_372_PrefUtilsIni_AdvancedBufferSize(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).AdvancedBufferSize = (global::System.Int32)Value;
        }
        private object get_373_PrefUtilsIni_UiShouldInstallFontMessageShow(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).UiShouldInstallFontMessageShow;
        }
        private void set_373_PrefUtilsIni_UiShouldInstallFontMessageShow(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).UiShouldInstallFontMessageShow = (global::System.Boolean)Value;
        }
        private object get_374_PrefUtilsIni_UiShouldShowZipObfuscationMessage(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).UiShouldShowZipObfuscationMessage;
        }
        private void set_374_PrefUtilsIni_UiShouldShowZipObfuscationMessage(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).UiShouldShowZipObfuscationMessage = (global::System.Boolean)Value;
        }
        private object get_375_PrefUtilsIni_UiShouldShowNestedArchivesMessage(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).UiShouldShowNestedArchivesMessage;
        }
        private void set_375_PrefUtilsIni_UiShouldShowNestedArchivesMessage(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).UiShouldShowNestedArchivesMessage = (global::System.Boolean)Value;
        }
        private object get_376_PrefUtilsIni_UiShouldShowWimToolsMessage(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).UiShouldShowWimToolsMessage;
        }
        private void set_376_PrefUtilsIni_UiShouldShowWimToolsMessage(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).UiShouldShowWimToolsMessage = (global::System.Boolean)Value;
        }
        private object get_377_PrefUtilsIni_UiShowAddBtnTipForObfuscatedZip(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).UiShowAddBtnTipForObfuscatedZip;
        }
        private void set_377_PrefUtilsIni_UiShowAddBtnTipForObfuscatedZip(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).UiShowAddBtnTipForObfuscatedZip = (global::System.Boolean)Value;
        }
        private object get_378_PrefUtilsIni_ProxyEnabled(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).ProxyEnabled;
        }
        private void set_378_PrefUtilsIni_ProxyEnabled(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).ProxyEnabled = (global::System.Boolean)Value;
        }
        private object get_379_PrefUtilsIni_ProxyAddress(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).ProxyAddress;
        }
        private void set_379_PrefUtilsIni_ProxyAddress(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).ProxyAddress = (global::System.String)Value;
        }
        private object get_380_PrefUtilsIni_ProxyPort(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).ProxyPort;
        }
        private void set_380_PrefUtilsIni_ProxyPort(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).ProxyPort = (global::System.Int32)Value;
        }
        private object get_381_PrefUtilsIni_ProxyUserName(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).ProxyUserName;
        }
        private void set_381_PrefUtilsIni_ProxyUserName(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).ProxyUserName = (global::System.String)Value;
        }
        private object get_382_PrefUtilsIni_ProxyPassword(object instance)
        {
            return ((global::PridaRo.Utils.PrefUtilsIni)instance).ProxyPassword;
        }
        private void set_382_PrefUtilsIni_ProxyPassword(object instance, object Value)
        {
            ((global::PridaRo.Utils.PrefUtilsIni)instance).ProxyPassword = (global::System.String)Value;
        }
        private object get_383_HeaderedContentControl_Header(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.HeaderedContentControl)instance).Header;
        }
        private void set_383_HeaderedContentControl_Header(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.HeaderedContentControl)instance).Header = (global::System.Object)Value;
        }
        private object get_384_HeaderedContentControl_Orientation(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.HeaderedContentControl)instance).Orientation;
        }
        private void set_384_HeaderedContentControl_Orientation(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.HeaderedContentControl)instance).Orientation = (global::Microsoft.UI.Xaml.Controls.Orientation)Value;
        }
        private object get_385_HeaderedContentControl_HeaderTemplate(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.HeaderedContentControl)instance).HeaderTemplate;
        }
        private void set_385_HeaderedContentControl_HeaderTemplate(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.HeaderedContentControl)instance).HeaderTemplate = (global::Microsoft.UI.Xaml.DataTemplate)Value;
        }
        private object get_386_dlgCompression_StorageItems(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgCompression)instance).StorageItems;
        }
        private void set_386_dlgCompression_StorageItems(object instance, object Value)
        {
            ((global::PridaRo.Dialogs.dlgCompression)instance).StorageItems = (global::System.Collections.Generic.IReadOnlyList<global::Windows.Storage.IStorageItem>)Value;
        }
        private object get_387_dlgCompression_DoContinue(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgCompression)instance).DoContinue;
        }
        private void set_387_dlgCompression_DoContinue(object instance, object Value)
        {
            ((global::PridaRo.Dialogs.dlgCompression)instance).DoContinue = (global::System.Boolean)Value;
        }
        private object get_388_dlgCompression_ArcFile(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgCompression)instance).ArcFile;
        }
        private void set_388_dlgCompression_ArcFile(object instance, object Value)
        {
            ((global::PridaRo.Dialogs.dlgCompression)instance).ArcFile = (global::Windows.Storage.StorageFile)Value;
        }
        private object get_389_dlgCompression_Session(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgCompression)instance).Session;
        }
        private void set_389_dlgCompression_Session(object instance, object Value)
        {
            ((global::PridaRo.Dialogs.dlgCompression)instance).Session = (global::System.String)Value;
        }
        private object get_390_dlgCompression_PageGuid(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgCompression)instance).PageGuid;
        }
        private void set_390_dlgCompression_PageGuid(object instance, object Value)
        {
            ((global::PridaRo.Dialogs.dlgCompression)instance).PageGuid = (global::System.String)Value;
        }
        private object get_391_dlgCompression_ArchiveTargetPath(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgCompression)instance).ArchiveTargetPath;
        }
        private void set_391_dlgCompression_ArchiveTargetPath(object instance, object Value)
        {
            ((global::PridaRo.Dialogs.dlgCompression)instance).ArchiveTargetPath = (global::System.String)Value;
        }
        private object get_392_dlgCompression_DefaultZipPathStorage(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgCompression)instance).DefaultZipPathStorage;
        }
        private void set_392_dlgCompression_DefaultZipPathStorage(object instance, object Value)
        {
            ((global::PridaRo.Dialogs.dlgCompression)instance).DefaultZipPathStorage = (global::PridaRo.Utils.ComprEnums.zipPathStorage)Value;
        }
        private object get_393_dlgCompression_UseDragDropPathPolicy(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgCompression)instance).UseDragDropPathPolicy;
        }
        private void set_393_dlgCompression_UseDragDropPathPolicy(object instance, object Value)
        {
            ((global::PridaRo.Dialogs.dlgCompression)instance).UseDragDropPathPolicy = (global::System.Boolean)Value;
        }
        private object get_394_dlgCompression_OptionsOnlyMode(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgCompression)instance).OptionsOnlyMode;
        }
        private void set_394_dlgCompression_OptionsOnlyMode(object instance, object Value)
        {
            ((global::PridaRo.Dialogs.dlgCompression)instance).OptionsOnlyMode = (global::System.Boolean)Value;
        }
        private object get_395_dlgCompression_FolderBackupMode(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgCompression)instance).FolderBackupMode;
        }
        private void set_395_dlgCompression_FolderBackupMode(object instance, object Value)
        {
            ((global::PridaRo.Dialogs.dlgCompression)instance).FolderBackupMode = (global::System.Boolean)Value;
        }
        private object get_396_dlgCompression_ForceRelativePathStorage(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgCompression)instance).ForceRelativePathStorage;
        }
        private void set_396_dlgCompression_ForceRelativePathStorage(object instance, object Value)
        {
            ((global::PridaRo.Dialogs.dlgCompression)instance).ForceRelativePathStorage = (global::System.Boolean)Value;
        }
        private object get_397_dlgCompression_ForceZipArchiveAttributeReset(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgCompression)instance).ForceZipArchiveAttributeReset;
        }
        private void set_397_dlgCompression_ForceZipArchiveAttributeReset(object instance, object Value)
        {
            ((global::PridaRo.Dialogs.dlgCompression)instance).ForceZipArchiveAttributeReset = (global::System.Boolean)Value;
        }
        private object get_398_dlgCompression_DoObfuscation(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgCompression)instance).DoObfuscation;
        }
        private void set_398_dlgCompression_DoObfuscation(object instance, object Value)
        {
            ((global::PridaRo.Dialogs.dlgCompression)instance).DoObfuscation = (global::System.Boolean)Value;
        }
        private object get_399_dlgCompression_DoStrictObfuscation(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgCompression)instance).DoStrictObfuscation;
        }
        private void set_399_dlgCompression_DoStrictObfuscation(object instance, object Value)
        {
            ((global::PridaRo.Dialogs.dlgCompression)instance).DoStrictObfuscation = (global::System.Boolean)Value;
        }
        private object get_400_dlgCompression_DoExportObfuscatedFilesList(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgCompression)instance).DoExportObfuscatedFilesList;
        }
        private void set_400_dlgCompression_DoExportObfuscatedFilesList(object instance, object Value)
        {
            ((global::PridaRo.Dialogs.dlgCompression)instance).DoExportObfuscatedFilesList = (global::System.Boolean)Value;
        }
        private object get_401_dlgCompression_compParcel(object instance)
        {
            return ((global::PridaRo.Dialogs.dlgCompression)instance).compParcel;
        }
        private void set_401_dlgCompression_compParcel(object instance, object Value)
        {
            ((global::PridaRo.Dialogs.dlgCompression)instance).compParcel = (global::PridaRo.Utils.CompressionParcel)Value;
        }
        private object get_402_BetterProgressBar_Minimum(object instance)
        {
            return ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).Minimum;
        }
        private void set_402_BetterProgressBar_Minimum(object instance, object Value)
        {
            ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).Minimum = (global::System.Double)Value;
        }
        private object get_403_BetterProgressBar_Maximum(object instance)
        {
            return ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).Maximum;
        }
        private void set_403_BetterProgressBar_Maximum(object instance, object Value)
        {
            ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).Maximum = (global::System.Double)Value;
        }
        private object get_404_BetterProgressBar_Value(object instance)
        {
            return ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).Value;
        }
        private void set_404_BetterProgressBar_Value(object instance, object Value)
        {
            ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).Value = (global::System.Double)Value;
        }
        private object get_405_BetterProgressBar_IsIndeterminate(object instance)
        {
            return ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).IsIndeterminate;
        }
        private void set_405_BetterProgressBar_IsIndeterminate(object instance, object Value)
        {
            ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).IsIndeterminate = (global::System.Boolean)Value;
        }
        private object get_406_BetterProgressBar_Theme(object instance)
        {
            return ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).Theme;
        }
        private void set_406_BetterProgressBar_Theme(object instance, object Value)
        {
            ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).Theme = (global::ElmeNex.BetterProgressBar.ProgressBarTheme)Value;
        }
        private object get_407_BetterProgressBar_SyncTaskbar(object instance)
        {
            return ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).SyncTaskbar;
        }
        private void set_407_BetterProgressBar_SyncTaskbar(object instance, object Value)
        {
            ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).SyncTaskbar = (global::System.Boolean)Value;
        }
        private object get_408_BetterProgressBar_ProgressState(object instance)
        {
            return ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).ProgressState;
        }
        private void set_408_BetterProgressBar_ProgressState(object instance, object Value)
        {
            ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).ProgressState = (global::ElmeNex.BetterProgressBar.ProgressBarState)Value;
        }
        private object get_409_BetterProgressBar_Ticks(object instance)
        {
            return ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).Ticks;
        }
        private void set_409_BetterProgressBar_Ticks(object instance, object Value)
        {
            ((global::ElmeNex.BetterProgressBar.BetterProgressBar)instance).Ticks = (global::ElmeNex.BetterProgressBar.TickPlacement)Value;
        }
    }
}

#pragma warning restore 1591
