#pragma warning disable 1591

namespace TALMEVIO.TALMEVIO_XamlTypeInfo
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2606")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal partial class XamlTypeInfoProvider
    {
        private global::System.Collections.Generic.List<global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider> _otherProviders ;
        private global::System.Collections.Generic.List<global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider> OtherProviders
        {
            get
            {
                if(_otherProviders is null)
                {
                    _otherProviders = new global::System.Collections.Generic.List<global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider>();
                    global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider xmp;
                    xmp = new global::Microsoft.UI.Xaml.XamlTypeInfo.XamlControlsXamlMetaDataProvider();
                    _otherProviders.Add(xmp);
                    xmp = new global::BetterBreadcrumbBar.Control.BetterBreadcrumbBar_Control_XamlTypeInfo.XamlMetaDataProvider();
                    _otherProviders.Add(xmp);
                    xmp = new global::CommunityToolkit.WinUI.Controls.SettingsControlsRns.CommunityToolkit_WinUI_Controls_SettingsControls_XamlTypeInfo.XamlMetaDataProvider();
                    _otherProviders.Add(xmp);
                    xmp = new global::CommunityToolkit.WinUI.Controls.SizersRns.CommunityToolkit_WinUI_Controls_Sizers_XamlTypeInfo.XamlMetaDataProvider();
                    _otherProviders.Add(xmp);
                    xmp = new global::WinUI.TableView.WinUI_TableView_XamlTypeInfo.XamlMetaDataProvider();
                    _otherProviders.Add(xmp);
                }
                return _otherProviders;
            }
        }

        private global::Microsoft.UI.Xaml.Markup.IXamlType CheckOtherMetadataProvidersForName(string typeName)
        {
            global::Microsoft.UI.Xaml.Markup.IXamlType xt = null;
            global::Microsoft.UI.Xaml.Markup.IXamlType candidateXt = null;
            foreach(global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider xmp in OtherProviders)
            {
                xt = xmp.GetXamlType(typeName);
                if(xt != null)
                {
                    if(xt.IsConstructible)
                    {
                        return xt;
                    }
                    candidateXt = xt;
                }
            }
            return candidateXt;
        }

        private global::Microsoft.UI.Xaml.Markup.IXamlType CheckOtherMetadataProvidersForType(global::System.Type type)
        {
            global::Microsoft.UI.Xaml.Markup.IXamlType xt = null;
            global::Microsoft.UI.Xaml.Markup.IXamlType candidateXt = null;           
            foreach (global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider xmp in OtherProviders)
            {
                xt = xmp.GetXamlType(type);
                if (xt != null)
                {
                    if(xt.IsConstructible)
                    {
                        return xt;
                    }
                    candidateXt = xt;
                }
            }
            return candidateXt;
        }

        private object  get_0_XamlControlsResources_UseCompactResources(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.XamlControlsResources) instance).UseCompactResources;
        }
        private void set_0_XamlControlsResources_UseCompactResources(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.XamlControlsResources) instance).UseCompactResources = (bool) Value;
        }

        private object  get_1_SystemBackdropElement_CornerRadius(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.SystemBackdropElement) instance).CornerRadius;
        }
        private void set_1_SystemBackdropElement_CornerRadius(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.SystemBackdropElement) instance).CornerRadius = (global::Microsoft.UI.Xaml.CornerRadius) Value;
        }

        private object  get_2_SystemBackdropElement_SystemBackdrop(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.SystemBackdropElement) instance).SystemBackdrop;
        }
        private void set_2_SystemBackdropElement_SystemBackdrop(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.SystemBackdropElement) instance).SystemBackdrop = (global::Microsoft.UI.Xaml.Media.SystemBackdrop) Value;
        }

        private object  get_3_TALMEVIOBreadcrumb_CurrentPath(object instance)
        {
            return ((global::TALMEVIO.UserControls.TALMEVIOBreadcrumb) instance).CurrentPath;
        }
        private void set_3_TALMEVIOBreadcrumb_CurrentPath(object instance, object Value)
        {
            ((global::TALMEVIO.UserControls.TALMEVIOBreadcrumb) instance).CurrentPath = (string) Value;
        }

        private object  get_4_TALMEVIOBreadcrumb_NavigateCommand(object instance)
        {
            return ((global::TALMEVIO.UserControls.TALMEVIOBreadcrumb) instance).NavigateCommand;
        }
        private void set_4_TALMEVIOBreadcrumb_NavigateCommand(object instance, object Value)
        {
            ((global::TALMEVIO.UserControls.TALMEVIOBreadcrumb) instance).NavigateCommand = (global::System.Windows.Input.ICommand) Value;
        }

        private object  get_5_TALMEVIOBreadcrumb_NavigateSubCommand(object instance)
        {
            return ((global::TALMEVIO.UserControls.TALMEVIOBreadcrumb) instance).NavigateSubCommand;
        }
        private void set_5_TALMEVIOBreadcrumb_NavigateSubCommand(object instance, object Value)
        {
            ((global::TALMEVIO.UserControls.TALMEVIOBreadcrumb) instance).NavigateSubCommand = (global::System.Windows.Input.ICommand) Value;
        }

        private object  get_6_TALMEVIOBreadcrumb_GoBackCommand(object instance)
        {
            return ((global::TALMEVIO.UserControls.TALMEVIOBreadcrumb) instance).GoBackCommand;
        }
        private void set_6_TALMEVIOBreadcrumb_GoBackCommand(object instance, object Value)
        {
            ((global::TALMEVIO.UserControls.TALMEVIOBreadcrumb) instance).GoBackCommand = (global::System.Windows.Input.ICommand) Value;
        }

        private object  get_7_TALMEVIOBreadcrumb_GoForwardCommand(object instance)
        {
            return ((global::TALMEVIO.UserControls.TALMEVIOBreadcrumb) instance).GoForwardCommand;
        }
        private void set_7_TALMEVIOBreadcrumb_GoForwardCommand(object instance, object Value)
        {
            ((global::TALMEVIO.UserControls.TALMEVIOBreadcrumb) instance).GoForwardCommand = (global::System.Windows.Input.ICommand) Value;
        }

        private object  get_8_TALMEVIOBreadcrumb_GoUpCommand(object instance)
        {
            return ((global::TALMEVIO.UserControls.TALMEVIOBreadcrumb) instance).GoUpCommand;
        }
        private void set_8_TALMEVIOBreadcrumb_GoUpCommand(object instance, object Value)
        {
            ((global::TALMEVIO.UserControls.TALMEVIOBreadcrumb) instance).GoUpCommand = (global::System.Windows.Input.ICommand) Value;
        }

        private object  get_9_TALMEVIOBreadcrumb_CanGoBack(object instance)
        {
            return ((global::TALMEVIO.UserControls.TALMEVIOBreadcrumb) instance).CanGoBack;
        }
        private void set_9_TALMEVIOBreadcrumb_CanGoBack(object instance, object Value)
        {
            ((global::TALMEVIO.UserControls.TALMEVIOBreadcrumb) instance).CanGoBack = (bool) Value;
        }

        private object  get_10_TALMEVIOBreadcrumb_CanGoForward(object instance)
        {
            return ((global::TALMEVIO.UserControls.TALMEVIOBreadcrumb) instance).CanGoForward;
        }
        private void set_10_TALMEVIOBreadcrumb_CanGoForward(object instance, object Value)
        {
            ((global::TALMEVIO.UserControls.TALMEVIOBreadcrumb) instance).CanGoForward = (bool) Value;
        }

        private object  get_11_TALMEVIOBreadcrumb_Segments(object instance)
        {
            return ((global::TALMEVIO.UserControls.TALMEVIOBreadcrumb) instance).Segments;
        }

        private object  get_12_BreadcrumbSegment_DisplayName(object instance)
        {
            return ((global::TALMEVIO.UserControls.BreadcrumbSegment) instance).DisplayName;
        }
        private void set_12_BreadcrumbSegment_DisplayName(object instance, object Value)
        {
            ((global::TALMEVIO.UserControls.BreadcrumbSegment) instance).DisplayName = (string) Value;
        }

        private object  get_13_BreadcrumbSegment_FullPath(object instance)
        {
            return ((global::TALMEVIO.UserControls.BreadcrumbSegment) instance).FullPath;
        }
        private void set_13_BreadcrumbSegment_FullPath(object instance, object Value)
        {
            ((global::TALMEVIO.UserControls.BreadcrumbSegment) instance).FullPath = (string) Value;
        }

        private object  get_14_BreadcrumbSegment_IsLast(object instance)
        {
            return ((global::TALMEVIO.UserControls.BreadcrumbSegment) instance).IsLast;
        }
        private void set_14_BreadcrumbSegment_IsLast(object instance, object Value)
        {
            ((global::TALMEVIO.UserControls.BreadcrumbSegment) instance).IsLast = (bool) Value;
        }

        private object  get_15_BreadcrumbSegment_NavigateCommand(object instance)
        {
            return ((global::TALMEVIO.UserControls.BreadcrumbSegment) instance).NavigateCommand;
        }
        private void set_15_BreadcrumbSegment_NavigateCommand(object instance, object Value)
        {
            ((global::TALMEVIO.UserControls.BreadcrumbSegment) instance).NavigateCommand = (global::System.Windows.Input.ICommand) Value;
        }

        private object  get_16_BreadcrumbSegment_NavigateSubCommand(object instance)
        {
            return ((global::TALMEVIO.UserControls.BreadcrumbSegment) instance).NavigateSubCommand;
        }
        private void set_16_BreadcrumbSegment_NavigateSubCommand(object instance, object Value)
        {
            ((global::TALMEVIO.UserControls.BreadcrumbSegment) instance).NavigateSubCommand = (global::System.Windows.Input.ICommand) Value;
        }

        private object  get_17_TALMEVIOBreadcrumb_CopyPathCommand(object instance)
        {
            return ((global::TALMEVIO.UserControls.TALMEVIOBreadcrumb) instance).CopyPathCommand;
        }

        private object  get_18_TALMEVIOBreadcrumb_IsEditing(object instance)
        {
            return ((global::TALMEVIO.UserControls.TALMEVIOBreadcrumb) instance).IsEditing;
        }
        private void set_18_TALMEVIOBreadcrumb_IsEditing(object instance, object Value)
        {
            ((global::TALMEVIO.UserControls.TALMEVIOBreadcrumb) instance).IsEditing = (bool) Value;
        }

        private object  get_19_TreeView_ItemsSource(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).ItemsSource;
        }
        private void set_19_TreeView_ItemsSource(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).ItemsSource = (global::System.Object) Value;
        }

        private object  get_20_TreeView_ItemTemplate(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).ItemTemplate;
        }
        private void set_20_TreeView_ItemTemplate(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).ItemTemplate = (global::Microsoft.UI.Xaml.DataTemplate) Value;
        }

        private object  get_21_TreeView_CanDragItems(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).CanDragItems;
        }
        private void set_21_TreeView_CanDragItems(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).CanDragItems = (bool) Value;
        }

        private object  get_22_TreeView_CanReorderItems(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).CanReorderItems;
        }
        private void set_22_TreeView_CanReorderItems(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).CanReorderItems = (bool) Value;
        }

        private object  get_23_TreeView_ItemContainerStyle(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).ItemContainerStyle;
        }
        private void set_23_TreeView_ItemContainerStyle(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).ItemContainerStyle = (global::Microsoft.UI.Xaml.Style) Value;
        }

        private object  get_24_TreeView_ItemContainerStyleSelector(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).ItemContainerStyleSelector;
        }
        private void set_24_TreeView_ItemContainerStyleSelector(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).ItemContainerStyleSelector = (global::Microsoft.UI.Xaml.Controls.StyleSelector) Value;
        }

        private object  get_25_TreeView_ItemContainerTransitions(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).ItemContainerTransitions;
        }
        private void set_25_TreeView_ItemContainerTransitions(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).ItemContainerTransitions = (global::Microsoft.UI.Xaml.Media.Animation.TransitionCollection) Value;
        }

        private object  get_26_TreeView_ItemTemplateSelector(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).ItemTemplateSelector;
        }
        private void set_26_TreeView_ItemTemplateSelector(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).ItemTemplateSelector = (global::Microsoft.UI.Xaml.Controls.DataTemplateSelector) Value;
        }

        private object  get_27_TreeView_RootNodes(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).RootNodes;
        }

        private object  get_28_TreeViewNode_Children(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewNode) instance).Children;
        }

        private object  get_29_TreeViewNode_Content(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewNode) instance).Content;
        }
        private void set_29_TreeViewNode_Content(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TreeViewNode) instance).Content = (global::System.Object) Value;
        }

        private object  get_30_TreeViewNode_Depth(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewNode) instance).Depth;
        }

        private object  get_31_TreeViewNode_HasChildren(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewNode) instance).HasChildren;
        }

        private object  get_32_TreeViewNode_HasUnrealizedChildren(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewNode) instance).HasUnrealizedChildren;
        }
        private void set_32_TreeViewNode_HasUnrealizedChildren(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TreeViewNode) instance).HasUnrealizedChildren = (bool) Value;
        }

        private object  get_33_TreeViewNode_IsExpanded(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewNode) instance).IsExpanded;
        }
        private void set_33_TreeViewNode_IsExpanded(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TreeViewNode) instance).IsExpanded = (bool) Value;
        }

        private object  get_34_TreeViewNode_Parent(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewNode) instance).Parent;
        }

        private object  get_35_TreeView_SelectedItem(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).SelectedItem;
        }
        private void set_35_TreeView_SelectedItem(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).SelectedItem = (global::System.Object) Value;
        }

        private object  get_36_TreeView_SelectedItems(object instance)
        {
            return (global::System.Collections.Generic.IList<global::System.Object>)((global::Microsoft.UI.Xaml.Controls.TreeView) instance).SelectedItems;
        }

        private object  get_37_TreeView_SelectedNode(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).SelectedNode;
        }
        private void set_37_TreeView_SelectedNode(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).SelectedNode = (global::Microsoft.UI.Xaml.Controls.TreeViewNode) Value;
        }

        private object  get_38_TreeView_SelectedNodes(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).SelectedNodes;
        }

        private object  get_39_TreeView_SelectionMode(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).SelectionMode;
        }
        private void set_39_TreeView_SelectionMode(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).SelectionMode = (global::Microsoft.UI.Xaml.Controls.TreeViewSelectionMode) Value;
        }

        private object  get_40_TreeViewItem_ItemsSource(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).ItemsSource;
        }
        private void set_40_TreeViewItem_ItemsSource(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).ItemsSource = (global::System.Object) Value;
        }

        private object  get_41_TreeViewItem_IsExpanded(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).IsExpanded;
        }
        private void set_41_TreeViewItem_IsExpanded(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).IsExpanded = (bool) Value;
        }

        private object  get_42_TreeViewItem_CollapsedGlyph(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).CollapsedGlyph;
        }
        private void set_42_TreeViewItem_CollapsedGlyph(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).CollapsedGlyph = (global::System.String) Value;
        }

        private object  get_43_TreeViewItem_ExpandedGlyph(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).ExpandedGlyph;
        }
        private void set_43_TreeViewItem_ExpandedGlyph(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).ExpandedGlyph = (global::System.String) Value;
        }

        private object  get_44_TreeViewItem_GlyphBrush(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).GlyphBrush;
        }
        private void set_44_TreeViewItem_GlyphBrush(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).GlyphBrush = (global::Microsoft.UI.Xaml.Media.Brush) Value;
        }

        private object  get_45_TreeViewItem_GlyphOpacity(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).GlyphOpacity;
        }
        private void set_45_TreeViewItem_GlyphOpacity(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).GlyphOpacity = (double) Value;
        }

        private object  get_46_TreeViewItem_GlyphSize(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).GlyphSize;
        }
        private void set_46_TreeViewItem_GlyphSize(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).GlyphSize = (double) Value;
        }

        private object  get_47_TreeViewItem_HasUnrealizedChildren(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).HasUnrealizedChildren;
        }
        private void set_47_TreeViewItem_HasUnrealizedChildren(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).HasUnrealizedChildren = (bool) Value;
        }

        private object  get_48_TreeViewItem_TreeViewItemTemplateSettings(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).TreeViewItemTemplateSettings;
        }

        private object  get_49_MicaBackdrop_Kind(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Media.MicaBackdrop) instance).Kind;
        }
        private void set_49_MicaBackdrop_Kind(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Media.MicaBackdrop) instance).Kind = (global::Microsoft.UI.Composition.SystemBackdrops.MicaKind) Value;
        }

        private object  get_50_TitleBar_Content(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TitleBar) instance).Content;
        }
        private void set_50_TitleBar_Content(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TitleBar) instance).Content = (global::Microsoft.UI.Xaml.UIElement) Value;
        }

        private object  get_51_TitleBar_Title(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TitleBar) instance).Title;
        }
        private void set_51_TitleBar_Title(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TitleBar) instance).Title = (string) Value;
        }

        private object  get_52_TitleBar_Subtitle(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TitleBar) instance).Subtitle;
        }
        private void set_52_TitleBar_Subtitle(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TitleBar) instance).Subtitle = (string) Value;
        }

        private object  get_53_TitleBar_IconSource(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TitleBar) instance).IconSource;
        }
        private void set_53_TitleBar_IconSource(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TitleBar) instance).IconSource = (global::Microsoft.UI.Xaml.Controls.IconSource) Value;
        }

        private object  get_54_TitleBar_AutoRefreshDragRegions(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TitleBar) instance).AutoRefreshDragRegions;
        }
        private void set_54_TitleBar_AutoRefreshDragRegions(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TitleBar) instance).AutoRefreshDragRegions = (bool) Value;
        }

        private object  get_55_TitleBar_IsBackButtonEnabled(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TitleBar) instance).IsBackButtonEnabled;
        }
        private void set_55_TitleBar_IsBackButtonEnabled(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TitleBar) instance).IsBackButtonEnabled = (bool) Value;
        }

        private object  get_56_TitleBar_IsBackButtonVisible(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TitleBar) instance).IsBackButtonVisible;
        }
        private void set_56_TitleBar_IsBackButtonVisible(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TitleBar) instance).IsBackButtonVisible = (bool) Value;
        }

        private object  get_57_TitleBar_IsPaneToggleButtonVisible(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TitleBar) instance).IsPaneToggleButtonVisible;
        }
        private void set_57_TitleBar_IsPaneToggleButtonVisible(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TitleBar) instance).IsPaneToggleButtonVisible = (bool) Value;
        }

        private object  get_58_TitleBar_LeftHeader(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TitleBar) instance).LeftHeader;
        }
        private void set_58_TitleBar_LeftHeader(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TitleBar) instance).LeftHeader = (global::Microsoft.UI.Xaml.UIElement) Value;
        }

        private object  get_59_TitleBar_RightHeader(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TitleBar) instance).RightHeader;
        }
        private void set_59_TitleBar_RightHeader(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TitleBar) instance).RightHeader = (global::Microsoft.UI.Xaml.UIElement) Value;
        }

        private object  get_60_TitleBar_TemplateSettings(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TitleBar) instance).TemplateSettings;
        }

        private object  get_61_TitleBar_IsDragRegion(object instance)
        {
            return global::Microsoft.UI.Xaml.Controls.TitleBar.GetIsDragRegion((global::Microsoft.UI.Xaml.UIElement)instance);
        }
        private void set_61_TitleBar_IsDragRegion(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.TitleBar.SetIsDragRegion((global::Microsoft.UI.Xaml.UIElement)instance, (global::System.Nullable<global::System.Boolean>) Value);
        }

        private object  get_62_GridSplitter_ResizeDirection(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.GridSplitter) instance).ResizeDirection;
        }
        private void set_62_GridSplitter_ResizeDirection(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.GridSplitter) instance).ResizeDirection = (global::CommunityToolkit.WinUI.Controls.GridSplitter.GridResizeDirection) Value;
        }

        private object  get_63_GridSplitter_ResizeBehavior(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.GridSplitter) instance).ResizeBehavior;
        }
        private void set_63_GridSplitter_ResizeBehavior(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.GridSplitter) instance).ResizeBehavior = (global::CommunityToolkit.WinUI.Controls.GridSplitter.GridResizeBehavior) Value;
        }

        private object  get_64_GridSplitter_ParentLevel(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.GridSplitter) instance).ParentLevel;
        }
        private void set_64_GridSplitter_ParentLevel(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.GridSplitter) instance).ParentLevel = (int) Value;
        }

        private object  get_65_SizerBase_Cursor(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SizerBase) instance).Cursor;
        }
        private void set_65_SizerBase_Cursor(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SizerBase) instance).Cursor = (global::Microsoft.UI.Input.InputSystemCursorShape) Value;
        }

        private object  get_66_SizerBase_DragIncrement(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SizerBase) instance).DragIncrement;
        }
        private void set_66_SizerBase_DragIncrement(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SizerBase) instance).DragIncrement = (double) Value;
        }

        private object  get_67_SizerBase_KeyboardIncrement(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SizerBase) instance).KeyboardIncrement;
        }
        private void set_67_SizerBase_KeyboardIncrement(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SizerBase) instance).KeyboardIncrement = (double) Value;
        }

        private object  get_68_SizerBase_Orientation(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SizerBase) instance).Orientation;
        }
        private void set_68_SizerBase_Orientation(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SizerBase) instance).Orientation = (global::Microsoft.UI.Xaml.Controls.Orientation) Value;
        }

        private object  get_69_SizerBase_IsThumbVisible(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SizerBase) instance).IsThumbVisible;
        }
        private void set_69_SizerBase_IsThumbVisible(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SizerBase) instance).IsThumbVisible = (bool) Value;
        }

        private object  get_70_TableView_ItemsSource(object instance)
        {
            return ((global::WinUI.TableView.TableView) instance).ItemsSource;
        }
        private void set_70_TableView_ItemsSource(object instance, object Value)
        {
            ((global::WinUI.TableView.TableView) instance).ItemsSource = (global::System.Object) Value;
        }

        private object  get_71_TableView_RowHeight(object instance)
        {
            return ((global::WinUI.TableView.TableView) instance).RowHeight;
        }
        private void set_71_TableView_RowHeight(object instance, object Value)
        {
            ((global::WinUI.TableView.TableView) instance).RowHeight = (double) Value;
        }

        private object  get_72_TableView_AutoGenerateColumns(object instance)
        {
            return ((global::WinUI.TableView.TableView) instance).AutoGenerateColumns;
        }
        private void set_72_TableView_AutoGenerateColumns(object instance, object Value)
        {
            ((global::WinUI.TableView.TableView) instance).AutoGenerateColumns = (bool) Value;
        }

        private object  get_73_TableView_IsReadOnly(object instance)
        {
            return ((global::WinUI.TableView.TableView) instance).IsReadOnly;
        }
        private void set_73_TableView_IsReadOnly(object instance, object Value)
        {
            ((global::WinUI.TableView.TableView) instance).IsReadOnly = (bool) Value;
        }

        private object  get_74_TableView_SelectionMode(object instance)
        {
            return ((global::WinUI.TableView.TableView) instance).SelectionMode;
        }
        private void set_74_TableView_SelectionMode(object instance, object Value)
        {
            ((global::WinUI.TableView.TableView) instance).SelectionMode = (global::Microsoft.UI.Xaml.Controls.ListViewSelectionMode) Value;
        }

        private object  get_75_TableView_SelectionUnit(object instance)
        {
            return ((global::WinUI.TableView.TableView) instance).SelectionUnit;
        }
        private void set_75_TableView_SelectionUnit(object instance, object Value)
        {
            ((global::WinUI.TableView.TableView) instance).SelectionUnit = (global::WinUI.TableView.TableViewSelectionUnit) Value;
        }

        private object  get_76_TableView_GridLinesVisibility(object instance)
        {
            return ((global::WinUI.TableView.TableView) instance).GridLinesVisibility;
        }
        private void set_76_TableView_GridLinesVisibility(object instance, object Value)
        {
            ((global::WinUI.TableView.TableView) instance).GridLinesVisibility = (global::WinUI.TableView.TableViewGridLinesVisibility) Value;
        }

        private object  get_77_TableView_HeaderGridLinesVisibility(object instance)
        {
            return ((global::WinUI.TableView.TableView) instance).HeaderGridLinesVisibility;
        }
        private void set_77_TableView_HeaderGridLinesVisibility(object instance, object Value)
        {
            ((global::WinUI.TableView.TableView) instance).HeaderGridLinesVisibility = (global::WinUI.TableView.TableViewGridLinesVisibility) Value;
        }

        private object  get_78_TableView_Columns(object instance)
        {
            return ((global::WinUI.TableView.TableView) instance).Columns;
        }

        private object  get_79_TableViewColumn_Header(object instance)
        {
            return ((global::WinUI.TableView.TableViewColumn) instance).Header;
        }
        private void set_79_TableViewColumn_Header(object instance, object Value)
        {
            ((global::WinUI.TableView.TableViewColumn) instance).Header = (global::System.Object) Value;
        }

        private object  get_80_TableViewColumn_Width(object instance)
        {
            return ((global::WinUI.TableView.TableViewColumn) instance).Width;
        }
        private void set_80_TableViewColumn_Width(object instance, object Value)
        {
            ((global::WinUI.TableView.TableViewColumn) instance).Width = (global::Microsoft.UI.Xaml.GridLength) Value;
        }

        private object  get_81_TableViewColumn_MinWidth(object instance)
        {
            return ((global::WinUI.TableView.TableViewColumn) instance).MinWidth;
        }
        private void set_81_TableViewColumn_MinWidth(object instance, object Value)
        {
            ((global::WinUI.TableView.TableViewColumn) instance).MinWidth = (global::System.Nullable<global::System.Double>) Value;
        }

        private object  get_82_TableViewColumn_MaxWidth(object instance)
        {
            return ((global::WinUI.TableView.TableViewColumn) instance).MaxWidth;
        }
        private void set_82_TableViewColumn_MaxWidth(object instance, object Value)
        {
            ((global::WinUI.TableView.TableViewColumn) instance).MaxWidth = (global::System.Nullable<global::System.Double>) Value;
        }

        private object  get_83_TableViewColumn_ActualWidth(object instance)
        {
            return ((global::WinUI.TableView.TableViewColumn) instance).ActualWidth;
        }
        private void set_83_TableViewColumn_ActualWidth(object instance, object Value)
        {
            ((global::WinUI.TableView.TableViewColumn) instance).ActualWidth = (global::System.Double) Value;
        }
    }
}

#pragma warning restore 1591
