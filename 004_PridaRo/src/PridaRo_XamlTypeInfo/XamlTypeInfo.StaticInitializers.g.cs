#pragma warning disable 219, 612, 618

namespace PridaRo.PridaRo_XamlTypeInfo
{
        internal partial class XamlTypeInfoProvider
        {
                #pragma warning disable 0612
                void StaticInitializer_111_Layout()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.Layout).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_112_ItemCollectionTransitionProvider()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ItemCollectionTransitionProvider).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_113_ItemsSourceView()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ItemsSourceView).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_114_StackLayout()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.StackLayout).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_115_VirtualizingLayout()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.VirtualizingLayout).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_116_IndexBasedLayoutOrientation()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.IndexBasedLayoutOrientation).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_117_dlgArcProperties()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgArcProperties).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_118_StorageFile()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Windows.Storage.StorageFile).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_119_ArcStats()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Models.ArcStats).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_120_ObservableCollection()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.ObjectModel.ObservableCollection<global::PridaRo.Dialogs.dlgArcProperties.IsoDetail>).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_121_Collection()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.ObjectModel.Collection<global::PridaRo.Dialogs.dlgArcProperties.IsoDetail>).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_122_IsoDetail()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgArcProperties.IsoDetail).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_123_dlgAskDeobfuscation()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgAskDeobfuscation).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_124_dlgAskObfuscation()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgAskObfuscation).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_125_NumberBox()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.NumberBox).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_126_INumberFormatter2()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Windows.Globalization.NumberFormatting.INumberFormatter2).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_128_NumberBoxSpinButtonPlacementMode()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_130_NumberBoxValidationMode()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.NumberBoxValidationMode).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_131_dlgAskPassword()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgAskPassword).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_132_dlgAttributesEditor()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgAttributesEditor).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_133_PrefUtilsIni()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Utils.PrefUtilsIni).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_134_HeaderedContentControl()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::CommunityToolkit.WinUI.Controls.HeaderedContentControl).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_135_dlgCompression()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgCompression).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_136_IReadOnlyList()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.Generic.IReadOnlyList<global::Windows.Storage.IStorageItem>).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_137_zipPathStorage()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Utils.ComprEnums.zipPathStorage).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_138_CompressionParcel()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Utils.CompressionParcel).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_139_BetterProgressBar()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::ElmeNex.BetterProgressBar.BetterProgressBar).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_140_ProgressBarTheme()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::ElmeNex.BetterProgressBar.ProgressBarTheme).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_141_ProgressBarState()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::ElmeNex.BetterProgressBar.ProgressBarState).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_142_TickPlacement()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::ElmeNex.BetterProgressBar.TickPlacement).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_143_dlgComprProgress()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgComprProgress).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_144_IsoCreationParcel()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Utils.IsoCreationParcel).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_145_TokenizingTextBox()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::CommunityToolkit.WinUI.Controls.TokenizingTextBox).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_147_dlgExtraction()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgExtraction).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_148_List()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.Generic.List<global::System.String>).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_149_dlgExtrProgress()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgExtrProgress).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_151_List()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.Generic.List<global::PridaRo.Models.ArcEntry>).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_152_ArcEntry()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Models.ArcEntry).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_154_DateTime()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.DateTime).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_156_dlgFileAssociations()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgFileAssociations).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_157_dlgFindInArchive()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgFindInArchive).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_158_FileTemplateSelector()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.FileTemplateSelector).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_159_dlgHistory()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgHistory).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_160_HashSet()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.Generic.HashSet<global::System.DateTimeOffset>).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_161_DateTimeOffset()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.DateTimeOffset).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_162_DayOfWeek()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.DayOfWeek).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_163_TimeSpan()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.TimeSpan).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_164_dlgHomeDrop()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgHomeDrop).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_165_dlgImapBackup()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgImapBackup).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_166_dlgInstallFonts()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgInstallFonts).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_167_List()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.Generic.List<global::PridaRo.Dialogs.FontsEntry>).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_168_FontsEntry()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.FontsEntry).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_171_Func()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Func<global::PridaRo.Dialogs.FontsEntry, global::System.String, global::System.String, global::System.Threading.Tasks.Task>).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_172_MulticastDelegate()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.MulticastDelegate).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_173_Delegate()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Delegate).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_174_dlgIsoCreation()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgIsoCreation).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_175_dlgLoader()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgLoader).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_176_dlgMessage()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgMessage).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_177_dlgMoCopyProgress()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgMoCopyProgress).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_178_IntPtr()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.IntPtr).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_179_dlgMultiOpen()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgMultiOpen).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_180_ObservableCollection()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.ObjectModel.ObservableCollection<global::PridaRo.Dialogs.moArchiveEntry>).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_181_Collection()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.ObjectModel.Collection<global::PridaRo.Dialogs.moArchiveEntry>).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_182_moArchiveEntry()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.moArchiveEntry).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_183_CompressionLevel()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::SevenZip.CompressionLevel).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_184_MultiOpenOverwriteMode()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.MultiOpenOverwriteMode).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_185_AdminPolicyBehavior()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Utils.AdminPolicyBehavior).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_186_RadioButtons()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.RadioButtons).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_187_PersonPicture()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.PersonPicture).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_188_Contact()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Windows.ApplicationModel.Contacts.Contact).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_189_PersonPictureTemplateSettings()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.PersonPictureTemplateSettings).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_190_dlgOptions()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgOptions).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_191_dlgOverWritePrompt()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgOverWritePrompt).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_192_dlgPasteFiles()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgPasteFiles).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_193_List()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.Generic.List<global::Windows.Storage.IStorageItem>).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_194_IStorageItem()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Windows.Storage.IStorageItem).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_195_FileAttributes()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Windows.Storage.FileAttributes).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_196_dlgProgressDialog()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgProgressDialog).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_197_dlgRestoreDb()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgRestoreDb).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_198_dlgTestProgress()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgTestProgress).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_199_dlgUpxOptions()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgUpxOptions).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_200_UpxOptions()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Utils.UpxOptions).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_201_AnimatedVisualPlayer()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.AnimatedVisualPlayer).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_202_IAnimatedVisualSource()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.IAnimatedVisualSource).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_203_PlayerAnimationOptimization()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.PlayerAnimationOptimization).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_204_CompositionObject()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Composition.CompositionObject).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_206_dlgWait()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgWait).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_207_dlgWimManifestView()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgWimManifestView).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_208_dlgZipBombAlert()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.Dialogs.dlgZipBombAlert).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_209_EmailSourceWindow()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.EmailSourceWindow).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_210_EmailThreadWindow()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.EmailThreadWindow).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_211_UniformGridLayout()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.UniformGridLayout).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_212_UniformGridLayoutItemsJustification()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsJustification).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_213_UniformGridLayoutItemsStretch()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsStretch).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_214_EmailViewerWindow()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.EmailViewerWindow).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_215_BackgroundPatternPanel()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.CustomControls.BackgroundPatternPanel).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_218_TitleBar()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.TitleBar).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_219_TitleBarTemplateSettings()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.TitleBarTemplateSettings).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_220_Nullable()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Nullable<global::System.Boolean>).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_221_AcrylicBrush()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Media.AcrylicBrush).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_223_Nullable()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Nullable<global::System.Double>).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_224_ImageIcon()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ImageIcon).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_225_MenuBar()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.MenuBar).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_226_IList()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.Generic.IList<global::Microsoft.UI.Xaml.Controls.MenuBarItem>).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_227_MenuBarItem()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.MenuBarItem).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_228_IList()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.Generic.IList<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItemBase>).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_231_XamlControlsResources()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.XamlControlsResources).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_233_Byte()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Byte).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_234_WebView2()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.WebView2).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_235_CoreWebView2()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.Web.WebView2.Core.CoreWebView2).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_236_Uri()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Uri).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void StaticInitializer_237_TextPreview()
                {
                	System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PridaRo.TextPreview).TypeHandle);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void VectorAdd_10_IList(object instance,  object item)
                {
                        ((global::System.Collections.Generic.ICollection<global::Microsoft.UI.Xaml.Controls.TreeViewNode>)instance).Add((global::Microsoft.UI.Xaml.Controls.TreeViewNode)item);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void VectorAdd_14_IList(object instance,  object item)
                {
                        ((global::System.Collections.Generic.ICollection<object>)instance).Add((object)item);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void VectorAdd_63_ObservableCollection(object instance,  object item)
                {
                        ((global::System.Collections.Generic.ICollection<global::BetterBreadcrumbBar.Control.BreadcrumbContextMenuItem>)instance).Add((global::BetterBreadcrumbBar.Control.BreadcrumbContextMenuItem)item);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void VectorAdd_64_Collection(object instance,  object item)
                {
                        ((global::System.Collections.Generic.ICollection<global::BetterBreadcrumbBar.Control.BreadcrumbContextMenuItem>)instance).Add((global::BetterBreadcrumbBar.Control.BreadcrumbContextMenuItem)item);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void VectorAdd_120_ObservableCollection(object instance,  object item)
                {
                        ((global::System.Collections.Generic.ICollection<global::PridaRo.Dialogs.dlgArcProperties.IsoDetail>)instance).Add((global::PridaRo.Dialogs.dlgArcProperties.IsoDetail)item);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void VectorAdd_121_Collection(object instance,  object item)
                {
                        ((global::System.Collections.Generic.ICollection<global::PridaRo.Dialogs.dlgArcProperties.IsoDetail>)instance).Add((global::PridaRo.Dialogs.dlgArcProperties.IsoDetail)item);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void VectorAdd_148_List(object instance,  object item)
                {
                        ((global::System.Collections.Generic.ICollection<global::System.String>)instance).Add((global::System.String)item);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void VectorAdd_151_List(object instance,  object item)
                {
                        ((global::System.Collections.Generic.ICollection<global::PridaRo.Models.ArcEntry>)instance).Add((global::PridaRo.Models.ArcEntry)item);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void VectorAdd_160_HashSet(object instance,  object item)
                {
                        ((global::System.Collections.Generic.ICollection<global::System.DateTimeOffset>)instance).Add((global::System.DateTimeOffset)item);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void VectorAdd_167_List(object instance,  object item)
                {
                        ((global::System.Collections.Generic.ICollection<global::PridaRo.Dialogs.FontsEntry>)instance).Add((global::PridaRo.Dialogs.FontsEntry)item);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void VectorAdd_180_ObservableCollection(object instance,  object item)
                {
                        ((global::System.Collections.Generic.ICollection<global::PridaRo.Dialogs.moArchiveEntry>)instance).Add((global::PridaRo.Dialogs.moArchiveEntry)item);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void VectorAdd_181_Collection(object instance,  object item)
                {
                        ((global::System.Collections.Generic.ICollection<global::PridaRo.Dialogs.moArchiveEntry>)instance).Add((global::PridaRo.Dialogs.moArchiveEntry)item);
                }
                #pragma warning restore 0612

                #pragma warning disable 0612
                void VectorAdd_193_List(object instance,  object item)
                {
                        ((global::System.Collections.Generic.ICollection<global::Windows.Storage.IStorageItem>)instance).Add((global::Windows.Storage.IStorageItem)item);
                }
                #pragma warning restore 0612
        }
}

#pragma warning restore 219, 612, 618
