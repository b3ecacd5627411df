using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Interop;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Navigation;
using Windows.UI.Text;
namespace PridaRo.PridaRo_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
        private int LookupTypeIndexByName(string typeName)
        {
            if (_typeNameTable == null)
            {
                InitTypeTables();
            }
            for (int i=0; i<_typeNameTable.Length; i++)
            {
                if (string.CompareOrdinal(_typeNameTable[i], typeName)==0)
                {
                    return i;
                }
            } 
            return -1;
        }

        private int LookupTypeIndexByType(global::System.Type type)
        {
            if (_typeTable == null)
            {
                InitTypeTables();
            }
            for (int i=0; i<_typeTable.Length; i++)
            {
                if (type == _typeTable[i])
                {
                    return i;
                }
            } 
            return -1;
        }

        private object Activate_0_lv1ItemTemplateSelector() { return new global::PridaRo.CorePage.ArchiveEntryTemplateSelector();}
        private object Activate_3_TreeView() { return new global::Microsoft.UI.Xaml.Controls.TreeView();}
        private object Activate_11_TreeViewNode() { return new global::Microsoft.UI.Xaml.Controls.TreeViewNode();}
        private object Activate_18_TreeViewItem() { return new global::Microsoft.UI.Xaml.Controls.TreeViewItem();}
        private object Activate_24_TreeViewItemTemplateSettings() { return new global::Microsoft.UI.Xaml.Controls.TreeViewItemTemplateSettings();}
        private object Activate_25_AttachedCardShadow() { return new global::CommunityToolkit.WinUI.Media.AttachedCardShadow();}
        private object Activate_30_TreeViewList() { return new global::Microsoft.UI.Xaml.Controls.TreeViewList();}
        private object Activate_33_InfoBar() { return new global::Microsoft.UI.Xaml.Controls.InfoBar();}
        private object Activate_38_InfoBarTemplateSettings() { return new global::Microsoft.UI.Xaml.Controls.InfoBarTemplateSettings();}
        private object Activate_39_AlphaFeatureBehavior() { return new global::PridaRo.Utils.AlphaFeatureBehavior();}
        private object Activate_40_TeachingTip() { return new global::Microsoft.UI.Xaml.Controls.TeachingTip();}
        private object Activate_47_TeachingTipTemplateSettings() { return new global::Microsoft.UI.Xaml.Controls.TeachingTipTemplateSettings();}
        private object Activate_48_RadioMenuFlyoutItem() { return new global::Microsoft.UI.Xaml.Controls.RadioMenuFlyoutItem();}
        private object Activate_51_GridSplitter() { return new global::CommunityToolkit.WinUI.Controls.GridSplitter();}
        private object Activate_57_ProgressRing() { return new global::Microsoft.UI.Xaml.Controls.ProgressRing();}
        private object Activate_59_BetterBreadcrumbBar() { return new global::BetterBreadcrumbBar.Control.BetterBreadcrumbBar();}
        private object Activate_63_ObservableCollection() { return new global::System.Collections.ObjectModel.ObservableCollection<global::BetterBreadcrumbBar.Control.BreadcrumbContextMenuItem>();}
        private object Activate_64_Collection() { return new global::System.Collections.ObjectModel.Collection<global::BetterBreadcrumbBar.Control.BreadcrumbContextMenuItem>();}
        private object Activate_65_BreadcrumbContextMenuItem() { return new global::BetterBreadcrumbBar.Control.BreadcrumbContextMenuItem();}
        private object Activate_67_Expander() { return new global::Microsoft.UI.Xaml.Controls.Expander();}
        private object Activate_70_CorePage() { return new global::PridaRo.CorePage();}
        private object Activate_72_MainWindow() { return new global::PridaRo.MainWindow();}
        private object Activate_73_WindowEx() { return new global::WinUIEx.WindowEx();}
        private object Activate_75_TabViewItem() { return new global::Microsoft.UI.Xaml.Controls.TabViewItem();}
        private object Activate_78_NestedArchiveTabContext() { return new global::PridaRo.NestedArchiveTabContext();}
        private object Activate_79_CustomModalDialog() { return new global::PridaRo.CustomControls.CustomModalDialog();}
        private object Activate_83_dlgAbout() { return new global::PridaRo.Dialogs.dlgAbout();}
        private object Activate_91_ComparisonColumnLayout() { return new global::PridaRo.Dialogs.ComparisonColumnLayout();}
        private object Activate_96_ProgressBar() { return new global::Microsoft.UI.Xaml.Controls.ProgressBar();}
        private object Activate_99_DropDownButton() { return new global::Microsoft.UI.Xaml.Controls.DropDownButton();}
        private object Activate_101_dlgArchiveComparison() { return new global::PridaRo.Dialogs.dlgArchiveComparison();}
        private object Activate_102_TabView() { return new global::Microsoft.UI.Xaml.Controls.TabView();}
        private object Activate_105_TabViewItemTemplateSettings() { return new global::Microsoft.UI.Xaml.Controls.TabViewItemTemplateSettings();}
        private object Activate_106_SplitButton() { return new global::Microsoft.UI.Xaml.Controls.SplitButton();}
        private object Activate_108_ImageIconSource() { return new global::Microsoft.UI.Xaml.Controls.ImageIconSource();}
        private object Activate_110_ItemsRepeater() { return new global::Microsoft.UI.Xaml.Controls.ItemsRepeater();}
        private object Activate_112_ItemCollectionTransitionProvider() { return new global::Microsoft.UI.Xaml.Controls.ItemCollectionTransitionProvider();}
        private object Activate_114_StackLayout() { return new global::Microsoft.UI.Xaml.Controls.StackLayout();}
        private object Activate_115_VirtualizingLayout() { return new global::Microsoft.UI.Xaml.Controls.VirtualizingLayout();}
        private object Activate_117_dlgArcProperties() { return new global::PridaRo.Dialogs.dlgArcProperties();}
        private object Activate_119_ArcStats() { return new global::PridaRo.Models.ArcStats();}
        private object Activate_120_ObservableCollection() { return new global::System.Collections.ObjectModel.ObservableCollection<global::PridaRo.Dialogs.dlgArcProperties.IsoDetail>();}
        private object Activate_121_Collection() { return new global::System.Collections.ObjectModel.Collection<global::PridaRo.Dialogs.dlgArcProperties.IsoDetail>();}
        private object Activate_123_dlgAskDeobfuscation() { return new global::PridaRo.Dialogs.dlgAskDeobfuscation();}
        private object Activate_124_dlgAskObfuscation() { return new global::PridaRo.Dialogs.dlgAskObfuscation();}
        private object Activate_125_NumberBox() { return new global::Microsoft.UI.Xaml.Controls.NumberBox();}
        private object Activate_131_dlgAskPassword() { return new global::PridaRo.Dialogs.dlgAskPassword();}
        private object Activate_132_dlgAttributesEditor() { return new global::PridaRo.Dialogs.dlgAttributesEditor();}
        private object Activate_133_PrefUtilsIni() { return new global::PridaRo.Utils.PrefUtilsIni();}
        private object Activate_134_HeaderedContentControl() { return new global::CommunityToolkit.WinUI.Controls.HeaderedContentControl();}
        private object Activate_135_dlgCompression() { return new global::PridaRo.Dialogs.dlgCompression();}
        private object Activate_138_CompressionParcel() { return new global::PridaRo.Utils.CompressionParcel();}
        private object Activate_139_BetterProgressBar() { return new global::ElmeNex.BetterProgressBar.BetterProgressBar();}
        private object Activate_143_dlgComprProgress() { return new global::PridaRo.Dialogs.dlgComprProgress();}
        private object Activate_144_IsoCreationParcel() { return new global::PridaRo.Utils.IsoCreationParcel();}
        private object Activate_145_TokenizingTextBox() { return new global::CommunityToolkit.WinUI.Controls.TokenizingTextBox();}
        private object Activate_147_dlgExtraction() { return new global::PridaRo.Dialogs.dlgExtraction();}
        private object Activate_148_List() { return new global::System.Collections.Generic.List<string>();}
        private object Activate_149_dlgExtrProgress() { return new global::PridaRo.Dialogs.dlgExtrProgress();}
        private object Activate_151_List() { return new global::System.Collections.Generic.List<global::PridaRo.Models.ArcEntry>();}
        private object Activate_156_dlgFileAssociations() { return new global::PridaRo.Dialogs.dlgFileAssociations();}
        private object Activate_157_dlgFindInArchive() { return new global::PridaRo.Dialogs.dlgFindInArchive();}
        private object Activate_158_FileTemplateSelector() { return new global::PridaRo.Dialogs.FileTemplateSelector();}
        private object Activate_159_dlgHistory() { return new global::PridaRo.Dialogs.dlgHistory();}
        private object Activate_160_HashSet() { return new global::System.Collections.Generic.HashSet<global::System.DateTimeOffset>();}
        private object Activate_164_dlgHomeDrop() { return new global::PridaRo.Dialogs.dlgHomeDrop();}
        private object Activate_165_dlgImapBackup() { return new global::PridaRo.Dialogs.dlgImapBackup();}
        private object Activate_166_dlgInstallFonts() { return new global::PridaRo.Dialogs.dlgInstallFonts();}
        private object Activate_167_List() { return new global::System.Collections.Generic.List<global::PridaRo.Dialogs.FontsEntry>();}
        private object Activate_168_FontsEntry() { return new global::PridaRo.Dialogs.FontsEntry();}
        private object Activate_174_dlgIsoCreation() { return new global::PridaRo.Dialogs.dlgIsoCreation();}
        private object Activate_175_dlgLoader() { return new global::PridaRo.Dialogs.dlgLoader();}
        private object Activate_176_dlgMessage() { return new global::PridaRo.Dialogs.dlgMessage();}
        private object Activate_177_dlgMoCopyProgress() { return new global::PridaRo.Dialogs.dlgMoCopyProgress();}
        private object Activate_179_dlgMultiOpen() { return new global::PridaRo.Dialogs.dlgMultiOpen();}
        private object Activate_180_ObservableCollection() { return new global::System.Collections.ObjectModel.ObservableCollection<global::PridaRo.Dialogs.moArchiveEntry>();}
        private object Activate_181_Collection() { return new global::System.Collections.ObjectModel.Collection<global::PridaRo.Dialogs.moArchiveEntry>();}
        private object Activate_182_moArchiveEntry() { return new global::PridaRo.Dialogs.moArchiveEntry();}
        private object Activate_186_RadioButtons() { return new global::Microsoft.UI.Xaml.Controls.RadioButtons();}
        private object Activate_187_PersonPicture() { return new global::Microsoft.UI.Xaml.Controls.PersonPicture();}
        private object Activate_188_Contact() { return new global::Windows.ApplicationModel.Contacts.Contact();}
        private object Activate_190_dlgOptions() { return new global::PridaRo.Dialogs.dlgOptions();}
        private object Activate_191_dlgOverWritePrompt() { return new global::PridaRo.Dialogs.dlgOverWritePrompt();}
        private object Activate_192_dlgPasteFiles() { return new global::PridaRo.Dialogs.dlgPasteFiles();}
        private object Activate_193_List() { return new global::System.Collections.Generic.List<global::Windows.Storage.IStorageItem>();}
        private object Activate_196_dlgProgressDialog() { return new global::PridaRo.Dialogs.dlgProgressDialog();}
        private object Activate_197_dlgRestoreDb() { return new global::PridaRo.Dialogs.dlgRestoreDb();}
        private object Activate_198_dlgTestProgress() { return new global::PridaRo.Dialogs.dlgTestProgress();}
        private object Activate_199_dlgUpxOptions() { return new global::PridaRo.Dialogs.dlgUpxOptions();}
        private object Activate_200_UpxOptions() { return new global::PridaRo.Utils.UpxOptions();}
        private object Activate_201_AnimatedVisualPlayer() { return new global::Microsoft.UI.Xaml.Controls.AnimatedVisualPlayer();}
        private object Activate_206_dlgWait() { return new global::PridaRo.Dialogs.dlgWait();}
        private object Activate_207_dlgWimManifestView() { return new global::PridaRo.Dialogs.dlgWimManifestView();}
        private object Activate_208_dlgZipBombAlert() { return new global::PridaRo.Dialogs.dlgZipBombAlert();}
        private object Activate_211_UniformGridLayout() { return new global::Microsoft.UI.Xaml.Controls.UniformGridLayout();}
        private object Activate_215_BackgroundPatternPanel() { return new global::PridaRo.CustomControls.BackgroundPatternPanel();}
        private object Activate_218_TitleBar() { return new global::Microsoft.UI.Xaml.Controls.TitleBar();}
        private object Activate_219_TitleBarTemplateSettings() { return new global::Microsoft.UI.Xaml.Controls.TitleBarTemplateSettings();}
        private object Activate_221_AcrylicBrush() { return new global::Microsoft.UI.Xaml.Media.AcrylicBrush();}
        private object Activate_224_ImageIcon() { return new global::Microsoft.UI.Xaml.Controls.ImageIcon();}
        private object Activate_225_MenuBar() { return new global::Microsoft.UI.Xaml.Controls.MenuBar();}
        private object Activate_227_MenuBarItem() { return new global::Microsoft.UI.Xaml.Controls.MenuBarItem();}
        private object Activate_231_XamlControlsResources() { return new global::Microsoft.UI.Xaml.Controls.XamlControlsResources();}
        private object Activate_234_WebView2() { return new global::Microsoft.UI.Xaml.Controls.WebView2();}
        private void StaticInitializer_0_lv1ItemTemplateSelector() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.CorePage.ArchiveEntryTemplateSelector).TypeHandle); }
        private void StaticInitializer_3_TreeView() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.TreeView).TypeHandle); }
        private void StaticInitializer_10_IList() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.Generic.IList<global::Microsoft.UI.Xaml.Controls.TreeViewNode>).TypeHandle); }
        private void StaticInitializer_11_TreeViewNode() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.TreeViewNode).TypeHandle); }
        private void StaticInitializer_14_IList() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.Generic.IList<object>).TypeHandle); }
        private void StaticInitializer_15_TreeViewSelectionMode() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.TreeViewSelectionMode).TypeHandle); }
        private void StaticInitializer_16_Enum() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Enum).TypeHandle); }
        private void StaticInitializer_17_ValueType() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.ValueType).TypeHandle); }
        private void StaticInitializer_18_TreeViewItem() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.TreeViewItem).TypeHandle); }
        private void StaticInitializer_24_TreeViewItemTemplateSettings() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.TreeViewItemTemplateSettings).TypeHandle); }
        private void StaticInitializer_25_AttachedCardShadow() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::CommunityToolkit.WinUI.Media.AttachedCardShadow).TypeHandle); }
        private void StaticInitializer_26_AttachedShadowBase() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::CommunityToolkit.WinUI.AttachedShadowBase).TypeHandle); }
        private void StaticInitializer_27_Color() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Windows.UI.Color).TypeHandle); }
        private void StaticInitializer_28_InnerContentClipMode() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::CommunityToolkit.WinUI.Media.InnerContentClipMode).TypeHandle); }
        private void StaticInitializer_30_TreeViewList() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.TreeViewList).TypeHandle); }
        private void StaticInitializer_33_InfoBar() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.InfoBar).TypeHandle); }
        private void StaticInitializer_34_InfoBarSeverity() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.InfoBarSeverity).TypeHandle); }
        private void StaticInitializer_36_ICommand() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Windows.Input.ICommand).TypeHandle); }
        private void StaticInitializer_38_InfoBarTemplateSettings() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.InfoBarTemplateSettings).TypeHandle); }
        private void StaticInitializer_39_AlphaFeatureBehavior() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Utils.AlphaFeatureBehavior).TypeHandle); }
        private void StaticInitializer_40_TeachingTip() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.TeachingTip).TypeHandle); }
        private void StaticInitializer_42_TeachingTipPlacementMode() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode).TypeHandle); }
        private void StaticInitializer_43_TeachingTipTailVisibility() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.TeachingTipTailVisibility).TypeHandle); }
        private void StaticInitializer_45_TeachingTipHeroContentPlacementMode() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.TeachingTipHeroContentPlacementMode).TypeHandle); }
        private void StaticInitializer_46_Thickness() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Thickness).TypeHandle); }
        private void StaticInitializer_47_TeachingTipTemplateSettings() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.TeachingTipTemplateSettings).TypeHandle); }
        private void StaticInitializer_48_RadioMenuFlyoutItem() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.RadioMenuFlyoutItem).TypeHandle); }
        private void StaticInitializer_51_GridSplitter() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::CommunityToolkit.WinUI.Controls.GridSplitter).TypeHandle); }
        private void StaticInitializer_52_SizerBase() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::CommunityToolkit.WinUI.Controls.SizerBase).TypeHandle); }
        private void StaticInitializer_53_GridResizeDirection() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::CommunityToolkit.WinUI.Controls.GridSplitter.GridResizeDirection).TypeHandle); }
        private void StaticInitializer_54_GridResizeBehavior() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::CommunityToolkit.WinUI.Controls.GridSplitter.GridResizeBehavior).TypeHandle); }
        private void StaticInitializer_55_InputSystemCursorShape() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Input.InputSystemCursorShape).TypeHandle); }
        private void StaticInitializer_57_ProgressRing() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ProgressRing).TypeHandle); }
        private void StaticInitializer_58_ProgressRingTemplateSettings() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ProgressRingTemplateSettings).TypeHandle); }
        private void StaticInitializer_59_BetterBreadcrumbBar() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::BetterBreadcrumbBar.Control.BetterBreadcrumbBar).TypeHandle); }
        private void StaticInitializer_61_IPathProvider() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::BetterBreadcrumbBar.Control.IPathProvider).TypeHandle); }
        private void StaticInitializer_63_ObservableCollection() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.ObjectModel.ObservableCollection<global::BetterBreadcrumbBar.Control.BreadcrumbContextMenuItem>).TypeHandle); }
        private void StaticInitializer_64_Collection() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.ObjectModel.Collection<global::BetterBreadcrumbBar.Control.BreadcrumbContextMenuItem>).TypeHandle); }
        private void StaticInitializer_65_BreadcrumbContextMenuItem() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::BetterBreadcrumbBar.Control.BreadcrumbContextMenuItem).TypeHandle); }
        private void StaticInitializer_67_Expander() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.Expander).TypeHandle); }
        private void StaticInitializer_68_ExpandDirection() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ExpandDirection).TypeHandle); }
        private void StaticInitializer_69_ExpanderTemplateSettings() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ExpanderTemplateSettings).TypeHandle); }
        private void StaticInitializer_70_CorePage() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.CorePage).TypeHandle); }
        private void StaticInitializer_72_MainWindow() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.MainWindow).TypeHandle); }
        private void StaticInitializer_73_WindowEx() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::WinUIEx.WindowEx).TypeHandle); }
        private void StaticInitializer_75_TabViewItem() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.TabViewItem).TypeHandle); }
        private void StaticInitializer_76_Task() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Threading.Tasks.Task<bool>).TypeHandle); }
        private void StaticInitializer_77_Task() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Threading.Tasks.Task).TypeHandle); }
        private void StaticInitializer_78_NestedArchiveTabContext() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.NestedArchiveTabContext).TypeHandle); }
        private void StaticInitializer_79_CustomModalDialog() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.CustomControls.CustomModalDialog).TypeHandle); }
        private void StaticInitializer_81_FontWeight() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Windows.UI.Text.FontWeight).TypeHandle); }
        private void StaticInitializer_83_dlgAbout() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgAbout).TypeHandle); }
        private void StaticInitializer_85_AppWindow() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Windowing.AppWindow).TypeHandle); }
        private void StaticInitializer_86_Icon() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::WinUIEx.Icon).TypeHandle); }
        private void StaticInitializer_87_WindowState() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::WinUIEx.WindowState).TypeHandle); }
        private void StaticInitializer_88_AppWindowPresenter() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Windowing.AppWindowPresenter).TypeHandle); }
        private void StaticInitializer_89_AppWindowPresenterKind() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Windowing.AppWindowPresenterKind).TypeHandle); }
        private void StaticInitializer_90_SystemBackdrop() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::WinUIEx.SystemBackdrop).TypeHandle); }
        private void StaticInitializer_91_ComparisonColumnLayout() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.ComparisonColumnLayout).TypeHandle); }
        private void StaticInitializer_93_Array() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Array).TypeHandle); }
        private void StaticInitializer_94_ComparisonColumn() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.ComparisonColumn).TypeHandle); }
        private void StaticInitializer_95_GridLength() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.GridLength).TypeHandle); }
        private void StaticInitializer_96_ProgressBar() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ProgressBar).TypeHandle); }
        private void StaticInitializer_98_ProgressBarTemplateSettings() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ProgressBarTemplateSettings).TypeHandle); }
        private void StaticInitializer_99_DropDownButton() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.DropDownButton).TypeHandle); }
        private void StaticInitializer_101_dlgArchiveComparison() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgArchiveComparison).TypeHandle); }
        private void StaticInitializer_102_TabView() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.TabView).TypeHandle); }
        private void StaticInitializer_103_TabViewWidthMode() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.TabViewWidthMode).TypeHandle); }
        private void StaticInitializer_104_TabViewCloseButtonOverlayMode() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.TabViewCloseButtonOverlayMode).TypeHandle); }
        private void StaticInitializer_105_TabViewItemTemplateSettings() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.TabViewItemTemplateSettings).TypeHandle); }
        private void StaticInitializer_106_SplitButton() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.SplitButton).TypeHandle); }
        private void StaticInitializer_108_ImageIconSource() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ImageIconSource).TypeHandle); }
        private void StaticInitializer_110_ItemsRepeater() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ItemsRepeater).TypeHandle); }
    }
}
