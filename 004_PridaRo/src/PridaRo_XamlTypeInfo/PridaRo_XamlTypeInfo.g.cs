#pragma warning disable 1591

namespace PridaRo.PridaRo_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
        private global::Microsoft.UI.Xaml.Markup.IXamlType CreateXamlType(int typeIndex)
        {
            global::Microsoft.UI.Xaml.Markup.IXamlType xamlType = null;
            string typeName = _typeNameTable[typeIndex];
            global::System.Type userType = _typeTable[typeIndex];
            switch (typeIndex)
            {
            case 0:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.DataTemplateSelector"));
                    userTypeInfo.Activator = new Activator(Activate_0_lv1ItemTemplateSelector);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_0_lv1ItemTemplateSelector);
                    userTypeInfo.AddMemberName("FolderTemplate");
                    userTypeInfo.AddMemberName("FileTemplate");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 1:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 2:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 3:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                    userTypeInfo.Activator = new Activator(Activate_3_TreeView);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_3_TreeView);
                    userTypeInfo.AddMemberName("ItemContainerStyle");
                    userTypeInfo.AddMemberName("CanDragItems");
                    userTypeInfo.AddMemberName("CanReorderItems");
                    userTypeInfo.AddMemberName("ItemContainerTransitions");
                    userTypeInfo.AddMemberName("ItemContainerStyleSelector");
                    userTypeInfo.AddMemberName("ItemTemplate");
                    userTypeInfo.AddMemberName("ItemTemplateSelector");
                    userTypeInfo.AddMemberName("ItemsSource");
                    userTypeInfo.AddMemberName("RootNodes");
                    userTypeInfo.AddMemberName("SelectedItem");
                    userTypeInfo.AddMemberName("SelectedItems");
                    userTypeInfo.AddMemberName("SelectedNode");
                    userTypeInfo.AddMemberName("SelectedNodes");
                    userTypeInfo.AddMemberName("SelectionMode");
                    xamlType = userTypeInfo;
                }
                break;

            case 4:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 5:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 6:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 7:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 8:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 9:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 10:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, null);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_10_IList);
                    userTypeInfo.CollectionAdd = new AddToCollection(VectorAdd_10_IList);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 11:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userTypeInfo.Activator = new Activator(Activate_11_TreeViewNode);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_11_TreeViewNode);
                    userTypeInfo.AddMemberName("Children");
                    userTypeInfo.AddMemberName("Content");
                    userTypeInfo.AddMemberName("Depth");
                    userTypeInfo.AddMemberName("HasChildren");
                    userTypeInfo.AddMemberName("HasUnrealizedChildren");
                    userTypeInfo.AddMemberName("IsExpanded");
                    userTypeInfo.AddMemberName("Parent");
                    userTypeInfo.SetIsBindable();
                    xamlType = userTypeInfo;
                }
                break;

            case 12:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 13:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 14:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, null);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_14_IList);
                    userTypeInfo.CollectionAdd = new AddToCollection(VectorAdd_14_IList);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 15:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Enum"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_15_TreeViewSelectionMode);
                    userTypeInfo.AddEnumValue("None", Microsoft.UI.Xaml.Controls.TreeViewSelectionMode.None);
                    userTypeInfo.AddEnumValue("Single", Microsoft.UI.Xaml.Controls.TreeViewSelectionMode.Single);
                    userTypeInfo.AddEnumValue("Multiple", Microsoft.UI.Xaml.Controls.TreeViewSelectionMode.Multiple);
                    xamlType = userTypeInfo;
                }
                break;

            case 16:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.ValueType"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_16_Enum);
                    xamlType = userTypeInfo;
                }
                break;

            case 17:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_17_ValueType);
                    xamlType = userTypeInfo;
                }
                break;

            case 18:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ListViewItem"));
                    userTypeInfo.Activator = new Activator(Activate_18_TreeViewItem);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_18_TreeViewItem);
                    userTypeInfo.AddMemberName("CollapsedGlyph");
                    userTypeInfo.AddMemberName("ExpandedGlyph");
                    userTypeInfo.AddMemberName("GlyphBrush");
                    userTypeInfo.AddMemberName("GlyphOpacity");
                    userTypeInfo.AddMemberName("GlyphSize");
                    userTypeInfo.AddMemberName("HasUnrealizedChildren");
                    userTypeInfo.AddMemberName("IsExpanded");
                    userTypeInfo.AddMemberName("ItemsSource");
                    userTypeInfo.AddMemberName("TreeViewItemTemplateSettings");
                    xamlType = userTypeInfo;
                }
                break;

            case 19:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 20:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 21:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 22:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 23:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 24:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_24_TreeViewItemTemplateSettings);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 25:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("CommunityToolkit.WinUI.AttachedShadowBase"));
                    userTypeInfo.Activator = new Activator(Activate_25_AttachedCardShadow);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_25_AttachedCardShadow);
                    userTypeInfo.AddMemberName("CornerRadius");
                    userTypeInfo.AddMemberName("InnerContentClipMode");
                    xamlType = userTypeInfo;
                }
                break;

            case 26:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_26_AttachedShadowBase);
                    userTypeInfo.AddMemberName("Offset");
                    userTypeInfo.AddMemberName("Color");
                    userTypeInfo.AddMemberName("BlurRadius");
                    userTypeInfo.AddMemberName("Opacity");
                    xamlType = userTypeInfo;
                }
                break;

            case 27:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.ValueType"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_27_Color);
                    userTypeInfo.AddMemberName("A");
                    userTypeInfo.AddMemberName("R");
                    userTypeInfo.AddMemberName("G");
                    userTypeInfo.AddMemberName("B");
                    xamlType = userTypeInfo;
                }
                break;

            case 28:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Enum"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_28_InnerContentClipMode);
                    userTypeInfo.AddEnumValue("None", CommunityToolkit.WinUI.Media.InnerContentClipMode.None);
                    userTypeInfo.AddEnumValue("CompositionMaskBrush", CommunityToolkit.WinUI.Media.InnerContentClipMode.CompositionMaskBrush);
                    userTypeInfo.AddEnumValue("CompositionGeometricClip", CommunityToolkit.WinUI.Media.InnerContentClipMode.CompositionGeometricClip);
                    xamlType = userTypeInfo;
                }
                break;


            case 30:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ListView"));
                    userTypeInfo.Activator = new Activator(Activate_30_TreeViewList);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_30_TreeViewList);
                    xamlType = userTypeInfo;
                }
                break;

            case 31:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 32:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 33:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                    userTypeInfo.Activator = new Activator(Activate_33_InfoBar);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_33_InfoBar);
                    userTypeInfo.SetContentPropertyName("Microsoft.UI.Xaml.Controls.InfoBar.Content");
                    userTypeInfo.AddMemberName("Content");
                    userTypeInfo.AddMemberName("IsOpen");
                    userTypeInfo.AddMemberName("Severity");
                    userTypeInfo.AddMemberName("Title");
                    userTypeInfo.AddMemberName("Message");
                    userTypeInfo.AddMemberName("ActionButton");
                    userTypeInfo.AddMemberName("CloseButtonCommand");
                    userTypeInfo.AddMemberName("CloseButtonCommandParameter");
                    userTypeInfo.AddMemberName("CloseButtonStyle");
                    userTypeInfo.AddMemberName("ContentTemplate");
                    userTypeInfo.AddMemberName("IconSource");
                    userTypeInfo.AddMemberName("IsClosable");
                    userTypeInfo.AddMemberName("IsIconVisible");
                    userTypeInfo.AddMemberName("TemplateSettings");
                    xamlType = userTypeInfo;
                }
                break;

            case 34:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Enum"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_34_InfoBarSeverity);
                    userTypeInfo.AddEnumValue("Informational", Microsoft.UI.Xaml.Controls.InfoBarSeverity.Informational);
                    userTypeInfo.AddEnumValue("Success", Microsoft.UI.Xaml.Controls.InfoBarSeverity.Success);
                    userTypeInfo.AddEnumValue("Warning", Microsoft.UI.Xaml.Controls.InfoBarSeverity.Warning);
                    userTypeInfo.AddEnumValue("Error", Microsoft.UI.Xaml.Controls.InfoBarSeverity.Error);
                    xamlType = userTypeInfo;
                }
                break;

            case 35:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 36:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, null);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_36_ICommand);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 37:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 38:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_38_InfoBarTemplateSettings);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 39:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userTypeInfo.Activator = new Activator(Activate_39_AlphaFeatureBehavior);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_39_AlphaFeatureBehavior);
                    userTypeInfo.AddMemberName("Restricted");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 40:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentControl"));
                    userTypeInfo.Activator = new Activator(Activate_40_TeachingTip);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_40_TeachingTip);
                    userTypeInfo.AddMemberName("Title");
                    userTypeInfo.AddMemberName("Subtitle");
                    userTypeInfo.AddMemberName("Target");
                    userTypeInfo.AddMemberName("PreferredPlacement");
                    userTypeInfo.AddMemberName("TailVisibility");
                    userTypeInfo.AddMemberName("IsOpen");
                    userTypeInfo.AddMemberName("IsLightDismissEnabled");
                    userTypeInfo.AddMemberName("ActionButtonCommand");
                    userTypeInfo.AddMemberName("ActionButtonCommandParameter");
                    userTypeInfo.AddMemberName("ActionButtonContent");
                    userTypeInfo.AddMemberName("ActionButtonStyle");
                    userTypeInfo.AddMemberName("CloseButtonCommand");
                    userTypeInfo.AddMemberName("CloseButtonCommandParameter");
                    userTypeInfo.AddMemberName("CloseButtonContent");
                    userTypeInfo.AddMemberName("CloseButtonStyle");
                    userTypeInfo.AddMemberName("HeroContent");
                    userTypeInfo.AddMemberName("HeroContentPlacement");
                    userTypeInfo.AddMemberName("IconSource");
                    userTypeInfo.AddMemberName("PlacementMargin");
                    userTypeInfo.AddMemberName("ShouldConstrainToRootBounds");
                    userTypeInfo.AddMemberName("TemplateSettings");
                    xamlType = userTypeInfo;
                }
                break;

            case 41:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 42:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Enum"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_42_TeachingTipPlacementMode);
                    userTypeInfo.AddEnumValue("Auto", Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.Auto);
                    userTypeInfo.AddEnumValue("Top", Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.Top);
                    userTypeInfo.AddEnumValue("Bottom", Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.Bottom);
                    userTypeInfo.AddEnumValue("Left", Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.Left);
                    userTypeInfo.AddEnumValue("Right", Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.Right);
                    userTypeInfo.AddEnumValue("TopRight", Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.TopRight);
                    userTypeInfo.AddEnumValue("TopLeft", Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.TopLeft);
                    userTypeInfo.AddEnumValue("BottomRight", Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.BottomRight);
                    userTypeInfo.AddEnumValue("BottomLeft", Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.BottomLeft);
                    userTypeInfo.AddEnumValue("LeftTop", Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.LeftTop);
                    userTypeInfo.AddEnumValue("LeftBottom", Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.LeftBottom);
                    userTypeInfo.AddEnumValue("RightTop", Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.RightTop);
                    userTypeInfo.AddEnumValue("RightBottom", Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.RightBottom);
                    userTypeInfo.AddEnumValue("Center", Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.Center);
                    xamlType = userTypeInfo;
                }
                break;

            case 43:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Enum"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_43_TeachingTipTailVisibility);
                    userTypeInfo.AddEnumValue("Auto", Microsoft.UI.Xaml.Controls.TeachingTipTailVisibility.Auto);
                    userTypeInfo.AddEnumValue("Visible", Microsoft.UI.Xaml.Controls.TeachingTipTailVisibility.Visible);
                    userTypeInfo.AddEnumValue("Collapsed", Microsoft.UI.Xaml.Controls.TeachingTipTailVisibility.Collapsed);
                    xamlType = userTypeInfo;
                }
                break;

            case 44:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 45:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Enum"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_45_TeachingTipHeroContentPlacementMode);
                    userTypeInfo.AddEnumValue("Auto", Microsoft.UI.Xaml.Controls.TeachingTipHeroContentPlacementMode.Auto);
                    userTypeInfo.AddEnumValue("Top", Microsoft.UI.Xaml.Controls.TeachingTipHeroContentPlacementMode.Top);
                    userTypeInfo.AddEnumValue("Bottom", Microsoft.UI.Xaml.Controls.TeachingTipHeroContentPlacementMode.Bottom);
                    xamlType = userTypeInfo;
                }
                break;

            case 46:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.ValueType"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_46_Thickness);
                    userTypeInfo.AddMemberName("Left");
                    userTypeInfo.AddMemberName("Top");
                    userTypeInfo.AddMemberName("Right");
                    userTypeInfo.AddMemberName("Bottom");
                    xamlType = userTypeInfo;
                }
                break;

            case 47:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_47_TeachingTipTemplateSettings);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 48:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.MenuFlyoutItem"));
                    userTypeInfo.Activator = new Activator(Activate_48_RadioMenuFlyoutItem);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_48_RadioMenuFlyoutItem);
                    userTypeInfo.AddMemberName("GroupName");
                    userTypeInfo.AddMemberName("IsChecked");
                    userTypeInfo.AddMemberName("AreCheckStatesEnabled");
                    xamlType = userTypeInfo;
                }
                break;

            case 49:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 50:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 51:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("CommunityToolkit.WinUI.Controls.SizerBase"));
                    userTypeInfo.Activator = new Activator(Activate_51_GridSplitter);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_51_GridSplitter);
                    userTypeInfo.AddMemberName("ResizeDirection");
                    userTypeInfo.AddMemberName("ResizeBehavior");
                    userTypeInfo.AddMemberName("ParentLevel");
                    xamlType = userTypeInfo;
                }
                break;

            case 52:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_52_SizerBase);
                    userTypeInfo.AddMemberName("Cursor");
                    userTypeInfo.AddMemberName("DragIncrement");
                    userTypeInfo.AddMemberName("KeyboardIncrement");
                    userTypeInfo.AddMemberName("Orientation");
                    userTypeInfo.AddMemberName("IsThumbVisible");
                    xamlType = userTypeInfo;
                }
                break;

            case 53:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Enum"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_53_GridResizeDirection);
                    userTypeInfo.AddEnumValue("Auto", CommunityToolkit.WinUI.Controls.GridSplitter.GridResizeDirection.Auto);
                    userTypeInfo.AddEnumValue("Columns", CommunityToolkit.WinUI.Controls.GridSplitter.GridResizeDirection.Columns);
                    userTypeInfo.AddEnumValue("Rows", CommunityToolkit.WinUI.Controls.GridSplitter.GridResizeDirection.Rows);
                    xamlType = userTypeInfo;
                }
                break;

            case 54:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Enum"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_54_GridResizeBehavior);
                    userTypeInfo.AddEnumValue("BasedOnAlignment", CommunityToolkit.WinUI.Controls.GridSplitter.GridResizeBehavior.BasedOnAlignment);
                    userTypeInfo.AddEnumValue("CurrentAndNext", CommunityToolkit.WinUI.Controls.GridSplitter.GridResizeBehavior.CurrentAndNext);
                    userTypeInfo.AddEnumValue("PreviousAndCurrent", CommunityToolkit.WinUI.Controls.GridSplitter.GridResizeBehavior.PreviousAndCurrent);
                    userTypeInfo.AddEnumValue("PreviousAndNext", CommunityToolkit.WinUI.Controls.GridSplitter.GridResizeBehavior.PreviousAndNext);
                    xamlType = userTypeInfo;
                }
                break;

            case 55:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Enum"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_55_InputSystemCursorShape);
                    userTypeInfo.AddEnumValue("Arrow", Microsoft.UI.Input.InputSystemCursorShape.Arrow);
                    userTypeInfo.AddEnumValue("Cross", Microsoft.UI.Input.InputSystemCursorShape.Cross);
                    userTypeInfo.AddEnumValue("Hand", Microsoft.UI.Input.InputSystemCursorShape.Hand);
                    userTypeInfo.AddEnumValue("Help", Microsoft.UI.Input.InputSystemCursorShape.Help);
                    userTypeInfo.AddEnumValue("IBeam", Microsoft.UI.Input.InputSystemCursorShape.IBeam);
                    userTypeInfo.AddEnumValue("SizeAll", Microsoft.UI.Input.InputSystemCursorShape.SizeAll);
                    userTypeInfo.AddEnumValue("SizeNortheastSouthwest", Microsoft.UI.Input.InputSystemCursorShape.SizeNortheastSouthwest);
                    userTypeInfo.AddEnumValue("SizeNorthSouth", Microsoft.UI.Input.InputSystemCursorShape.SizeNorthSouth);
                    userTypeInfo.AddEnumValue("SizeNorthwestSoutheast", Microsoft.UI.Input.InputSystemCursorShape.SizeNorthwestSoutheast);
                    userTypeInfo.AddEnumValue("SizeWestEast", Microsoft.UI.Input.InputSystemCursorShape.SizeWestEast);
                    userTypeInfo.AddEnumValue("UniversalNo", Microsoft.UI.Input.InputSystemCursorShape.UniversalNo);
                    userTypeInfo.AddEnumValue("UpArrow", Microsoft.UI.Input.InputSystemCursorShape.UpArrow);
                    userTypeInfo.AddEnumValue("Wait", Microsoft.UI.Input.InputSystemCursorShape.Wait);
                    userTypeInfo.AddEnumValue("Pin", Microsoft.UI.Input.InputSystemCursorShape.Pin);
                    userTypeInfo.AddEnumValue("Person", Microsoft.UI.Input.InputSystemCursorShape.Person);
                    userTypeInfo.AddEnumValue("AppStarting", Microsoft.UI.Input.InputSystemCursorShape.AppStarting);
                    xamlType = userTypeInfo;
                }
                break;

            case 56:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 57:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                    userTypeInfo.Activator = new Activator(Activate_57_ProgressRing);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_57_ProgressRing);
                    userTypeInfo.AddMemberName("IsActive");
                    userTypeInfo.AddMemberName("IsIndeterminate");
                    userTypeInfo.AddMemberName("Maximum");
                    userTypeInfo.AddMemberName("Minimum");
                    userTypeInfo.AddMemberName("TemplateSettings");
                    userTypeInfo.AddMemberName("Value");
                    xamlType = userTypeInfo;
                }
                break;

            case 58:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_58_ProgressRingTemplateSettings);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 59:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                    userTypeInfo.Activator = new Activator(Activate_59_BetterBreadcrumbBar);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_59_BetterBreadcrumbBar);
                    userTypeInfo.AddMemberName("ShowLastSegmentChevron");
                    userTypeInfo.AddMemberName("ShowUpButton");
                    userTypeInfo.AddMemberName("ShowHomeButton");
                    userTypeInfo.AddMemberName("ShowBackButton");
                    userTypeInfo.AddMemberName("ShowRefreshButton");
                    userTypeInfo.AddMemberName("ShowSearchButton");
                    userTypeInfo.AddMemberName("PathProvider");
                    userTypeInfo.AddMemberName("LeadingIcon");
                    userTypeInfo.AddMemberName("BackButtonTooltip");
                    userTypeInfo.AddMemberName("UpButtonTooltip");
                    userTypeInfo.AddMemberName("HomeButtonTooltip");
                    userTypeInfo.AddMemberName("RefreshButtonTooltip");
                    userTypeInfo.AddMemberName("SearchButtonTooltip");
                    userTypeInfo.AddMemberName("CurrentPath");
                    userTypeInfo.AddMemberName("CanGoBack");
                    userTypeInfo.AddMemberName("CanGoUp");
                    userTypeInfo.AddMemberName("ContextMenuItems");
                    userTypeInfo.AddMemberName("CopyPathMenuText");
                    userTypeInfo.AddMemberName("PasteAndGoMenuText");
                    userTypeInfo.AddMemberName("FlowDirection");
                    xamlType = userTypeInfo;
                }
                break;

            case 60:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 61:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, null);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_61_IPathProvider);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 62:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 63:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Collections.ObjectModel.Collection`1<BetterBreadcrumbBar.Control.BreadcrumbContextMenuItem>"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_63_ObservableCollection);
                    userTypeInfo.CollectionAdd = new AddToCollection(VectorAdd_63_ObservableCollection);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 64:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.Activator = new Activator(Activate_64_Collection);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_64_Collection);
                    userTypeInfo.CollectionAdd = new AddToCollection(VectorAdd_64_Collection);
                    xamlType = userTypeInfo;
                }
                break;

            case 65:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.Activator = new Activator(Activate_65_BreadcrumbContextMenuItem);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_65_BreadcrumbContextMenuItem);
                    userTypeInfo.AddMemberName("Text");
                    userTypeInfo.AddMemberName("Tag");
                    userTypeInfo.AddMemberName("HasSeparatorBefore");
                    userTypeInfo.AddMemberName("IsEnabled");
                    xamlType = userTypeInfo;
                }
                break;

            case 66:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 67:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentControl"));
                    userTypeInfo.Activator = new Activator(Activate_67_Expander);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_67_Expander);
                    userTypeInfo.AddMemberName("Header");
                    userTypeInfo.AddMemberName("ExpandDirection");
                    userTypeInfo.AddMemberName("HeaderTemplate");
                    userTypeInfo.AddMemberName("HeaderTemplateSelector");
                    userTypeInfo.AddMemberName("IsExpanded");
                    userTypeInfo.AddMemberName("TemplateSettings");
                    xamlType = userTypeInfo;
                }
                break;

            case 68:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Enum"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_68_ExpandDirection);
                    userTypeInfo.AddEnumValue("Down", Microsoft.UI.Xaml.Controls.ExpandDirection.Down);
                    userTypeInfo.AddEnumValue("Up", Microsoft.UI.Xaml.Controls.ExpandDirection.Up);
                    xamlType = userTypeInfo;
                }
                break;

            case 69:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_69_ExpanderTemplateSettings);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 70:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userTypeInfo.Activator = new Activator(Activate_70_CorePage);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_70_CorePage);
                    userTypeInfo.AddMemberName("mWindow");
                    userTypeInfo.AddMemberName("myTabItem");
                    userTypeInfo.AddMemberName("NeedsArchiveReload");
                    userTypeInfo.AddMemberName("InitialArchiveLoad");
                    userTypeInfo.AddMemberName("HasMacOsMetadata");
                    userTypeInfo.AddMemberName("IgnoreMacOsMetadataOnExtract");
                    userTypeInfo.AddMemberName("PageGuid");
                    userTypeInfo.AddMemberName("CanAdd");
                    userTypeInfo.AddMemberName("CanExtract");
                    userTypeInfo.AddMemberName("IsExtractionBlockedByZipBomb");
                    userTypeInfo.AddMemberName("ForceReadOnlyArchive");
                    userTypeInfo.AddMemberName("IsMailboxBackupMode");
                    userTypeInfo.AddMemberName("MailboxAddress");
                    userTypeInfo.AddMemberName("NestedArchiveContext");
                    userTypeInfo.AddMemberName("ArcComment");
                    userTypeInfo.AddMemberName("PathFilter");
                    userTypeInfo.AddMemberName("CurrentSession");
                    userTypeInfo.AddMemberName("HasNestedArchives");
                    userTypeInfo.AddMemberName("RootTemplate");
                    userTypeInfo.AddMemberName("FolderTemplate");
                    userTypeInfo.AddMemberName("DiscTemplate");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 71:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 72:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("WinUIEx.WindowEx"));
                    userTypeInfo.Activator = new Activator(Activate_72_MainWindow);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_72_MainWindow);
                    userTypeInfo.SetContentPropertyName("WinUIEx.WindowEx.WindowContent");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 73:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Window"));
                    userTypeInfo.Activator = new Activator(Activate_73_WindowEx);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_73_WindowEx);
                    userTypeInfo.SetContentPropertyName("WinUIEx.WindowEx.WindowContent");
                    userTypeInfo.AddMemberName("WindowContent");
                    userTypeInfo.AddMemberName("Title");
                    userTypeInfo.AddMemberName("Width");
                    userTypeInfo.AddMemberName("Height");
                    userTypeInfo.AddMemberName("MinWidth");
                    userTypeInfo.AddMemberName("MinHeight");
                    userTypeInfo.AddMemberName("IsResizable");
                    userTypeInfo.AddMemberName("IsMaximizable");
                    userTypeInfo.AddMemberName("IsMinimizable");
                    userTypeInfo.AddMemberName("IsShownInSwitchers");
                    userTypeInfo.AddMemberName("AppWindow");
                    userTypeInfo.AddMemberName("TaskBarIcon");
                    userTypeInfo.AddMemberName("PersistenceId");
                    userTypeInfo.AddMemberName("IsTitleBarVisible");
                    userTypeInfo.AddMemberName("IsVisibleInTray");
                    userTypeInfo.AddMemberName("WindowState");
                    userTypeInfo.AddMemberName("IsAlwaysOnTop");
                    userTypeInfo.AddMemberName("Presenter");
                    userTypeInfo.AddMemberName("PresenterKind");
                    userTypeInfo.AddMemberName("MaxWidth");
                    userTypeInfo.AddMemberName("MaxHeight");
                    userTypeInfo.AddMemberName("Backdrop");
                    xamlType = userTypeInfo;
                }
                break;

            case 74:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 75:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ListViewItem"));
                    userTypeInfo.Activator = new Activator(Activate_75_TabViewItem);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_75_TabViewItem);
                    userTypeInfo.AddMemberName("Header");
                    userTypeInfo.AddMemberName("IsClosable");
                    userTypeInfo.AddMemberName("HeaderTemplate");
                    userTypeInfo.AddMemberName("IconSource");
                    userTypeInfo.AddMemberName("TabViewTemplateSettings");
                    xamlType = userTypeInfo;
                }
                break;

            case 76:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Threading.Tasks.Task"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_76_Task);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 77:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_77_Task);
                    xamlType = userTypeInfo;
                }
                break;

            case 78:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_78_NestedArchiveTabContext);
                    userTypeInfo.SetIsReturnTypeStub();
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 79:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                    userTypeInfo.Activator = new Activator(Activate_79_CustomModalDialog);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_79_CustomModalDialog);
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;


            case 81:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.ValueType"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_81_FontWeight);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 82:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 83:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userTypeInfo.Activator = new Activator(Activate_83_dlgAbout);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_83_dlgAbout);
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 84:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 85:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_85_AppWindow);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 86:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_86_Icon);
                    userTypeInfo.CreateFromStringMethod = WinUIEx.Icon.FromFile;
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 87:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Enum"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_87_WindowState);
                    userTypeInfo.AddEnumValue("Normal", WinUIEx.WindowState.Normal);
                    userTypeInfo.AddEnumValue("Minimized", WinUIEx.WindowState.Minimized);
                    userTypeInfo.AddEnumValue("Maximized", WinUIEx.WindowState.Maximized);
                    xamlType = userTypeInfo;
                }
                break;

            case 88:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_88_AppWindowPresenter);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 89:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Enum"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_89_AppWindowPresenterKind);
                    userTypeInfo.AddEnumValue("Default", Microsoft.UI.Windowing.AppWindowPresenterKind.Default);
                    userTypeInfo.AddEnumValue("CompactOverlay", Microsoft.UI.Windowing.AppWindowPresenterKind.CompactOverlay);
                    userTypeInfo.AddEnumValue("FullScreen", Microsoft.UI.Windowing.AppWindowPresenterKind.FullScreen);
                    userTypeInfo.AddEnumValue("Overlapped", Microsoft.UI.Windowing.AppWindowPresenterKind.Overlapped);
                    xamlType = userTypeInfo;
                }
                break;

            case 90:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_90_SystemBackdrop);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 91:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.Activator = new Activator(Activate_91_ComparisonColumnLayout);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_91_ComparisonColumnLayout);
                    userTypeInfo.AddMemberName("Columns");
                    userTypeInfo.AddMemberName("TotalWidth");
                    userTypeInfo.AddMemberName("ViewWidth");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 92:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                    GetXamlTypeByName("System.Array"));
                    userTypeInfo.SetIsReturnTypeStub();
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 93:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_93_Array);
                    xamlType = userTypeInfo;
                }
                break;

            case 94:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_94_ComparisonColumn);
                    userTypeInfo.AddMemberName("Width");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 95:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.ValueType"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_95_GridLength);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 96:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Primitives.RangeBase"));
                    userTypeInfo.Activator = new Activator(Activate_96_ProgressBar);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_96_ProgressBar);
                    userTypeInfo.AddMemberName("IsIndeterminate");
                    userTypeInfo.AddMemberName("ShowError");
                    userTypeInfo.AddMemberName("ShowPaused");
                    userTypeInfo.AddMemberName("TemplateSettings");
                    xamlType = userTypeInfo;
                }
                break;

            case 97:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 98:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_98_ProgressBarTemplateSettings);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 99:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Button"));
                    userTypeInfo.Activator = new Activator(Activate_99_DropDownButton);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_99_DropDownButton);
                    xamlType = userTypeInfo;
                }
                break;

            case 100:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 101:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("WinUIEx.WindowEx"));
                    userTypeInfo.Activator = new Activator(Activate_101_dlgArchiveComparison);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_101_dlgArchiveComparison);
                    userTypeInfo.SetContentPropertyName("WinUIEx.WindowEx.WindowContent");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 102:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                    userTypeInfo.Activator = new Activator(Activate_102_TabView);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_102_TabView);
                    userTypeInfo.SetContentPropertyName("Microsoft.UI.Xaml.Controls.TabView.TabItems");
                    userTypeInfo.AddMemberName("TabItems");
                    userTypeInfo.AddMemberName("SelectedIndex");
                    userTypeInfo.AddMemberName("CanReorderTabs");
                    userTypeInfo.AddMemberName("CanDragTabs");
                    userTypeInfo.AddMemberName("TabWidthMode");
                    userTypeInfo.AddMemberName("IsAddTabButtonVisible");
                    userTypeInfo.AddMemberName("AddTabButtonCommand");
                    userTypeInfo.AddMemberName("AddTabButtonCommandParameter");
                    userTypeInfo.AddMemberName("AllowDropTabs");
                    userTypeInfo.AddMemberName("CanTearOutTabs");
                    userTypeInfo.AddMemberName("CloseButtonOverlayMode");
                    userTypeInfo.AddMemberName("SelectedItem");
                    userTypeInfo.AddMemberName("TabItemTemplate");
                    userTypeInfo.AddMemberName("TabItemTemplateSelector");
                    userTypeInfo.AddMemberName("TabItemsSource");
                    userTypeInfo.AddMemberName("TabStripFooter");
                    userTypeInfo.AddMemberName("TabStripFooterTemplate");
                    userTypeInfo.AddMemberName("TabStripHeader");
                    userTypeInfo.AddMemberName("TabStripHeaderTemplate");
                    xamlType = userTypeInfo;
                }
                break;

            case 103:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Enum"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_103_TabViewWidthMode);
                    userTypeInfo.AddEnumValue("Equal", Microsoft.UI.Xaml.Controls.TabViewWidthMode.Equal);
                    userTypeInfo.AddEnumValue("SizeToContent", Microsoft.UI.Xaml.Controls.TabViewWidthMode.SizeToContent);
                    userTypeInfo.AddEnumValue("Compact", Microsoft.UI.Xaml.Controls.TabViewWidthMode.Compact);
                    xamlType = userTypeInfo;
                }
                break;

            case 104:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Enum"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_104_TabViewCloseButtonOverlayMode);
                    userTypeInfo.AddEnumValue("Auto", Microsoft.UI.Xaml.Controls.TabViewCloseButtonOverlayMode.Auto);
                    userTypeInfo.AddEnumValue("OnPointerOver", Microsoft.UI.Xaml.Controls.TabViewCloseButtonOverlayMode.OnPointerOver);
                    userTypeInfo.AddEnumValue("Always", Microsoft.UI.Xaml.Controls.TabViewCloseButtonOverlayMode.Always);
                    xamlType = userTypeInfo;
                }
                break;

            case 105:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_105_TabViewItemTemplateSettings);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 106:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentControl"));
                    userTypeInfo.Activator = new Activator(Activate_106_SplitButton);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_106_SplitButton);
                    userTypeInfo.AddMemberName("Flyout");
                    userTypeInfo.AddMemberName("Command");
                    userTypeInfo.AddMemberName("CommandParameter");
                    xamlType = userTypeInfo;
                }
                break;

            case 107:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 108:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.IconSource"));
                    userTypeInfo.Activator = new Activator(Activate_108_ImageIconSource);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_108_ImageIconSource);
                    userTypeInfo.AddMemberName("ImageSource");
                    xamlType = userTypeInfo;
                }
                break;

            case 109:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 110:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.FrameworkElement"));
                    userTypeInfo.Activator = new Activator(Activate_110_ItemsRepeater);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_110_ItemsRepeater);
                    userTypeInfo.SetContentPropertyName("Microsoft.UI.Xaml.Controls.ItemsRepeater.ItemTemplate");
                    userTypeInfo.AddMemberName("ItemTemplate");
                    userTypeInfo.AddMemberName("Layout");
                    userTypeInfo.AddMemberName("Background");
                    userTypeInfo.AddMemberName("HorizontalCacheLength");
                    userTypeInfo.AddMemberName("ItemTransitionProvider");
                    userTypeInfo.AddMemberName("ItemsSource");
                    userTypeInfo.AddMemberName("ItemsSourceView");
                    userTypeInfo.AddMemberName("VerticalCacheLength");
                    xamlType = userTypeInfo;
                }
                break;

            case 111:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_111_Layout);
                    userTypeInfo.AddMemberName("IndexBasedLayoutOrientation");
                    xamlType = userTypeInfo;
                }
                break;

            case 112:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_112_ItemCollectionTransitionProvider);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 113:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_113_ItemsSourceView);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 114:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.VirtualizingLayout"));
                    userTypeInfo.Activator = new Activator(Activate_114_StackLayout);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_114_StackLayout);
                    userTypeInfo.AddMemberName("Orientation");
                    userTypeInfo.AddMemberName("Spacing");
                    xamlType = userTypeInfo;
                }
                break;

            case 115:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Layout"));
                    userTypeInfo.Activator = new Activator(Activate_115_VirtualizingLayout);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_115_VirtualizingLayout);
                    xamlType = userTypeInfo;
                }
                break;

            case 116:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Enum"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_116_IndexBasedLayoutOrientation);
                    userTypeInfo.AddEnumValue("None", Microsoft.UI.Xaml.Controls.IndexBasedLayoutOrientation.None);
                    userTypeInfo.AddEnumValue("TopToBottom", Microsoft.UI.Xaml.Controls.IndexBasedLayoutOrientation.TopToBottom);
                    userTypeInfo.AddEnumValue("LeftToRight", Microsoft.UI.Xaml.Controls.IndexBasedLayoutOrientation.LeftToRight);
                    xamlType = userTypeInfo;
                }
                break;

            case 117:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userTypeInfo.Activator = new Activator(Activate_117_dlgArcProperties);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_117_dlgArcProperties);
                    userTypeInfo.AddMemberName("OwnerPage");
                    userTypeInfo.AddMemberName("dlgStartPage");
                    userTypeInfo.AddMemberName("ActiveFile");
                    userTypeInfo.AddMemberName("inArcStats");
                    userTypeInfo.AddMemberName("IsoDetails");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 118:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_118_StorageFile);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 119:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_119_ArcStats);
                    userTypeInfo.SetIsReturnTypeStub();
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 120:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Collections.ObjectModel.Collection`1<PridaRo.Dialogs.dlgArcProperties.IsoDetail>"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_120_ObservableCollection);
                    userTypeInfo.CollectionAdd = new AddToCollection(VectorAdd_120_ObservableCollection);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 121:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.Activator = new Activator(Activate_121_Collection);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_121_Collection);
                    userTypeInfo.CollectionAdd = new AddToCollection(VectorAdd_121_Collection);
                    xamlType = userTypeInfo;
                }
                break;

            case 122:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_122_IsoDetail);
                    userTypeInfo.AddMemberName("Key");
                    userTypeInfo.AddMemberName("Value");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 123:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userTypeInfo.Activator = new Activator(Activate_123_dlgAskDeobfuscation);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_123_dlgAskDeobfuscation);
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 124:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userTypeInfo.Activator = new Activator(Activate_124_dlgAskObfuscation);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_124_dlgAskObfuscation);
                    userTypeInfo.AddMemberName("DoStrictObfuscation");
                    userTypeInfo.AddMemberName("DoExportDeobFile");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 125:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                    userTypeInfo.Activator = new Activator(Activate_125_NumberBox);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_125_NumberBox);
                    userTypeInfo.AddMemberName("Header");
                    userTypeInfo.AddMemberName("Minimum");
                    userTypeInfo.AddMemberName("Maximum");
                    userTypeInfo.AddMemberName("Value");
                    userTypeInfo.AddMemberName("AcceptsExpression");
                    userTypeInfo.AddMemberName("Description");
                    userTypeInfo.AddMemberName("HeaderTemplate");
                    userTypeInfo.AddMemberName("IsWrapEnabled");
                    userTypeInfo.AddMemberName("LargeChange");
                    userTypeInfo.AddMemberName("NumberFormatter");
                    userTypeInfo.AddMemberName("PlaceholderText");
                    userTypeInfo.AddMemberName("PreventKeyboardDisplayOnProgrammaticFocus");
                    userTypeInfo.AddMemberName("SelectionFlyout");
                    userTypeInfo.AddMemberName("SelectionHighlightColor");
                    userTypeInfo.AddMemberName("SmallChange");
                    userTypeInfo.AddMemberName("SpinButtonPlacementMode");
                    userTypeInfo.AddMemberName("Text");
                    userTypeInfo.AddMemberName("TextReadingOrder");
                    userTypeInfo.AddMemberName("ValidationMode");
                    xamlType = userTypeInfo;
                }
                break;

            case 126:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, null);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_126_INumberFormatter2);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 127:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 128:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Enum"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_128_NumberBoxSpinButtonPlacementMode);
                    userTypeInfo.AddEnumValue("Hidden", Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode.Hidden);
                    userTypeInfo.AddEnumValue("Compact", Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode.Compact);
                    userTypeInfo.AddEnumValue("Inline", Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode.Inline);
                    xamlType = userTypeInfo;
                }
                break;

            case 129:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 130:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Enum"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_130_NumberBoxValidationMode);
                    userTypeInfo.AddEnumValue("InvalidInputOverwritten", Microsoft.UI.Xaml.Controls.NumberBoxValidationMode.InvalidInputOverwritten);
                    userTypeInfo.AddEnumValue("Disabled", Microsoft.UI.Xaml.Controls.NumberBoxValidationMode.Disabled);
                    xamlType = userTypeInfo;
                }
                break;

            case 131:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userTypeInfo.Activator = new Activator(Activate_131_dlgAskPassword);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_131_dlgAskPassword);
                    userTypeInfo.AddMemberName("FirstTry");
                    userTypeInfo.AddMemberName("dPassword");
                    userTypeInfo.AddMemberName("dApplyPswToAll");
                    userTypeInfo.AddMemberName("dSkip");
                    userTypeInfo.AddMemberName("dCancel");
                    userTypeInfo.AddMemberName("CanContinue");
                    userTypeInfo.AddMemberName("PasswordForSevenZipList");
                    userTypeInfo.AddMemberName("ConfirmPassword");
                    userTypeInfo.AddMemberName("PasswordForZipEntryEncryptionRemoval");
                    userTypeInfo.AddMemberName("PasswordForZipEntryExtraction");
                    userTypeInfo.AddMemberName("InitialApplyPasswordToAll");
                    userTypeInfo.AddMemberName("aFile");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 132:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userTypeInfo.Activator = new Activator(Activate_132_dlgAttributesEditor);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_132_dlgAttributesEditor);
                    userTypeInfo.AddMemberName("aFile");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 133:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.Activator = new Activator(Activate_133_PrefUtilsIni);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_133_PrefUtilsIni);
                    userTypeInfo.AddMemberName("ShowInstallerWarning");
                    userTypeInfo.AddMemberName("ApplicationLanguage");
                    userTypeInfo.AddMemberName("FileAssociationsDialogShown");
                    userTypeInfo.AddMemberName("IsFirstStartup");
                    userTypeInfo.AddMemberName("DeleteDbsOnStartup");
                    userTypeInfo.AddMemberName("DeleteHistoryOnStartup");
                    userTypeInfo.AddMemberName("DeleteMruExtrDbOnStartup");
                    userTypeInfo.AddMemberName("LastLogin");
                    userTypeInfo.AddMemberName("StartupMode");
                    userTypeInfo.AddMemberName("ShowHomeLastAchives");
                    userTypeInfo.AddMemberName("ShowHomeProfilePicture");
                    userTypeInfo.AddMemberName("ShowHomeUserName");
                    userTypeInfo.AddMemberName("ShowLastLogin");
                    userTypeInfo.AddMemberName("ShowQuickActions");
                    userTypeInfo.AddMemberName("ShowNeedHelp");
                    userTypeInfo.AddMemberName("NoDropFiles");
                    userTypeInfo.AddMemberName("HomeLogo");
                    userTypeInfo.AddMemberName("CustomLogoPath");
                    userTypeInfo.AddMemberName("ShowCustomMessage");
                    userTypeInfo.AddMemberName("CustomHomeMessageTitle");
                    userTypeInfo.AddMemberName("CustomHomeMessage");
                    userTypeInfo.AddMemberName("GetDateFromNtp");
                    userTypeInfo.AddMemberName("UserDisplayName");
                    userTypeInfo.AddMemberName("UserProfilePicture");
                    userTypeInfo.AddMemberName("UserProfileFirstName");
                    userTypeInfo.AddMemberName("UserProfileLastName");
                    userTypeInfo.AddMemberName("UserProfileCompany");
                    userTypeInfo.AddMemberName("UserProfileTitle");
                    userTypeInfo.AddMemberName("UserProfileEmail");
                    userTypeInfo.AddMemberName("UserProfileWeb");
                    userTypeInfo.AddMemberName("UserProfileMobilePhone");
                    userTypeInfo.AddMemberName("UserProfileTelePhone");
                    userTypeInfo.AddMemberName("UserProfileFacebook");
                    userTypeInfo.AddMemberName("UserProfileTwitter");
                    userTypeInfo.AddMemberName("UserProfileTelegram");
                    userTypeInfo.AddMemberName("UserProfileAddress");
                    userTypeInfo.AddMemberName("UserProfileCity");
                    userTypeInfo.AddMemberName("UserProfileZipCode");
                    userTypeInfo.AddMemberName("UserProfileState");
                    userTypeInfo.AddMemberName("UserProfileCountry");
                    userTypeInfo.AddMemberName("UserProfileFax");
                    userTypeInfo.AddMemberName("AppearanceWindowPattern");
                    userTypeInfo.AddMemberName("AppearanceWindowPatternPath");
                    userTypeInfo.AddMemberName("AppearanceWindowPatternOpacity");
                    userTypeInfo.AddMemberName("AppearanceWindowBackdrop");
                    userTypeInfo.AddMemberName("AppearanceFontSize");
                    userTypeInfo.AddMemberName("AppearanceFontSizeDetails");
                    userTypeInfo.AddMemberName("AppearanceCodeViewerFontSize");
                    userTypeInfo.AddMemberName("AppearanceCodeViewerShowMinimap");
                    userTypeInfo.AddMemberName("AppearanceCodeViewerWordWrap");
                    userTypeInfo.AddMemberName("AppearanceCodeViewerWindowX");
                    userTypeInfo.AddMemberName("AppearanceCodeViewerWindowY");
                    userTypeInfo.AddMemberName("AppearanceCodeViewerWindowWidth");
                    userTypeInfo.AddMemberName("AppearanceCodeViewerWindowHeight");
                    userTypeInfo.AddMemberName("OptionsWindowX");
                    userTypeInfo.AddMemberName("OptionsWindowY");
                    userTypeInfo.AddMemberName("AppearanceFontFileNameBold");
                    userTypeInfo.AddMemberName("AppearanceFontFileNameItalic");
                    userTypeInfo.AddMemberName("AppearanceFontFileNameUnderline");
                    userTypeInfo.AddMemberName("AppearanceFontDetailsHeaderBold");
                    userTypeInfo.AddMemberName("AppearanceFontDetailsValueBold");
                    userTypeInfo.AddMemberName("AppearanceFontDetailsHeaderItalic");
                    userTypeInfo.AddMemberName("AppearanceFontDetailsValueItalic");
                    userTypeInfo.AddMemberName("AppearanceFontDetailsHeaderUnderline");
                    userTypeInfo.AddMemberName("AppearanceFontName");
                    userTypeInfo.AddMemberName("AppearanceUseSmallTbIcons");
                    userTypeInfo.AddMemberName("AppearanceToolbarAcrylic");
                    userTypeInfo.AddMemberName("AppearanceShowToolbarCaptions");
                    userTypeInfo.AddMemberName("AppearanceToolbarNoOverflow");
                    userTypeInfo.AddMemberName("AppearanceShowFileItemHorizontalSeparator");
                    userTypeInfo.AddMemberName("AppearanceShowFileDetailsVerticalSeparator");
                    userTypeInfo.AddMemberName("AppearanceLvDetailsDate");
                    userTypeInfo.AddMemberName("AppearanceLvDetailsOrigSize");
                    userTypeInfo.AddMemberName("AppearanceLvDetailsPackSize");
                    userTypeInfo.AddMemberName("AppearanceLvDetailsRatio");
                    userTypeInfo.AddMemberName("AppearanceLvDetailsCrc32");
                    userTypeInfo.AddMemberName("AppearanceLvDetailsAttrib");
                    userTypeInfo.AddMemberName("AppearanceLvDetailsPath");
                    userTypeInfo.AddMemberName("AppearanceLvDetailsMethod");
                    userTypeInfo.AddMemberName("AppearanceLvDetailsHostOs");
                    userTypeInfo.AddMemberName("AppearanceLvDetailsFileType");
                    userTypeInfo.AddMemberName("AppearanceLvDetailsComment");
                    userTypeInfo.AddMemberName("SecurityEnableZipBombCheck");
                    userTypeInfo.AddMemberName("AppearanceLvDetailsColumnOrder");
                    userTypeInfo.AddMemberName("AppearanceUseClassicListView");
                    userTypeInfo.AddMemberName("AppearanceClassicCompactLayout");
                    userTypeInfo.AddMemberName("AppearanceClassicListFontStyle");
                    userTypeInfo.AddMemberName("AppearanceClassicListBold");
                    userTypeInfo.AddMemberName("AppearanceClassicListItalic");
                    userTypeInfo.AddMemberName("AppearanceClassicListUnderline");
                    userTypeInfo.AddMemberName("SecurityEnableHistoryEncryption");
                    userTypeInfo.AddMemberName("SecurityEnableAntivirusSupport");
                    userTypeInfo.AddMemberName("SecurityAntivirusExePath");
                    userTypeInfo.AddMemberName("SecurityAntivirusExeParams");
                    userTypeInfo.AddMemberName("SecurityObfuscateNames");
                    userTypeInfo.AddMemberName("SecurityStrictObfuscation");
                    userTypeInfo.AddMemberName("SecurityExportObfuscatedNamesList");
                    userTypeInfo.AddMemberName("SecurityAskForDeobfuscationFileAtReading");
                    userTypeInfo.AddMemberName("SecurityEnableSuspiciousFileMarker");
                    userTypeInfo.AddMemberName("SecuritySuspiciousFileMarkersJson");
                    userTypeInfo.AddMemberName("AdvancedShowEntriesProgress");
                    userTypeInfo.AddMemberName("AdvancedEnableLogging");
                    userTypeInfo.AddMemberName("AdvancedLogDateTimeSource");
                    userTypeInfo.AddMemberName("AdvancedAutosaveLogs");
                    userTypeInfo.AddMemberName("AdvancedSaveEncrypted");
                    userTypeInfo.AddMemberName("AdvancedDoNotLoadIcons");
                    userTypeInfo.AddMemberName("AdvancedHidePathColumn");
                    userTypeInfo.AddMemberName("AdvancedHideTypeColumn");
                    userTypeInfo.AddMemberName("AdvancedSingleTap");
                    userTypeInfo.AddMemberName("AdvancedHotTracking");
                    userTypeInfo.AddMemberName("AdvancedHideAttrColumn");
                    userTypeInfo.AddMemberName("AdvancedHideRatioColumn");
                    userTypeInfo.AddMemberName("AdvancedMruPathsLimit");
                    userTypeInfo.AddMemberName("AdvancedUpxExePath");
                    userTypeInfo.AddMemberName("AdvancedBufferSize");
                    userTypeInfo.AddMemberName("UiShouldInstallFontMessageShow");
                    userTypeInfo.AddMemberName("UiShouldShowZipObfuscationMessage");
                    userTypeInfo.AddMemberName("UiShouldShowNestedArchivesMessage");
                    userTypeInfo.AddMemberName("UiShouldShowWimToolsMessage");
                    userTypeInfo.AddMemberName("UiShowAddBtnTipForObfuscatedZip");
                    userTypeInfo.AddMemberName("ProxyEnabled");
                    userTypeInfo.AddMemberName("ProxyAddress");
                    userTypeInfo.AddMemberName("ProxyPort");
                    userTypeInfo.AddMemberName("ProxyUserName");
                    userTypeInfo.AddMemberName("ProxyPassword");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 134:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentControl"));
                    userTypeInfo.Activator = new Activator(Activate_134_HeaderedContentControl);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_134_HeaderedContentControl);
                    userTypeInfo.AddMemberName("Header");
                    userTypeInfo.AddMemberName("Orientation");
                    userTypeInfo.AddMemberName("HeaderTemplate");
                    xamlType = userTypeInfo;
                }
                break;

            case 135:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("WinUIEx.WindowEx"));
                    userTypeInfo.Activator = new Activator(Activate_135_dlgCompression);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_135_dlgCompression);
                    userTypeInfo.SetContentPropertyName("WinUIEx.WindowEx.WindowContent");
                    userTypeInfo.AddMemberName("StorageItems");
                    userTypeInfo.AddMemberName("DoContinue");
                    userTypeInfo.AddMemberName("ArcFile");
                    userTypeInfo.AddMemberName("Session");
                    userTypeInfo.AddMemberName("PageGuid");
                    userTypeInfo.AddMemberName("ArchiveTargetPath");
                    userTypeInfo.AddMemberName("DefaultZipPathStorage");
                    userTypeInfo.AddMemberName("UseDragDropPathPolicy");
                    userTypeInfo.AddMemberName("OptionsOnlyMode");
                    userTypeInfo.AddMemberName("FolderBackupMode");
                    userTypeInfo.AddMemberName("ForceRelativePathStorage");
                    userTypeInfo.AddMemberName("ForceZipArchiveAttributeReset");
                    userTypeInfo.AddMemberName("DoObfuscation");
                    userTypeInfo.AddMemberName("DoStrictObfuscation");
                    userTypeInfo.AddMemberName("DoExportObfuscatedFilesList");
                    userTypeInfo.AddMemberName("compParcel");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 136:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, null);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_136_IReadOnlyList);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 137:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Enum"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_137_zipPathStorage);
                    userTypeInfo.AddEnumValue("Relative", PridaRo.Utils.ComprEnums.zipPathStorage.Relative);
                    userTypeInfo.AddEnumValue("FullPath", PridaRo.Utils.ComprEnums.zipPathStorage.FullPath);
                    userTypeInfo.AddEnumValue("NoPath", PridaRo.Utils.ComprEnums.zipPathStorage.NoPath);
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 138:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_138_CompressionParcel);
                    userTypeInfo.SetIsReturnTypeStub();
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 139:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                    userTypeInfo.Activator = new Activator(Activate_139_BetterProgressBar);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_139_BetterProgressBar);
                    userTypeInfo.AddMemberName("Minimum");
                    userTypeInfo.AddMemberName("Maximum");
                    userTypeInfo.AddMemberName("Value");
                    userTypeInfo.AddMemberName("IsIndeterminate");
                    userTypeInfo.AddMemberName("Theme");
                    userTypeInfo.AddMemberName("SyncTaskbar");
                    userTypeInfo.AddMemberName("ProgressState");
                    userTypeInfo.AddMemberName("Ticks");
                    userTypeInfo.AddMemberName("TickFrequency");
                    userTypeInfo.AddMemberName("ShowPercentage");
                    userTypeInfo.AddMemberName("BarHeight");
                    userTypeInfo.AddMemberName("FillThickness");
                    userTypeInfo.AddMemberName("FillBrush");
                    userTypeInfo.AddMemberName("TrackBrush");
                    userTypeInfo.AddMemberName("WarningBrush");
                    userTypeInfo.AddMemberName("ErrorBrush");
                    userTypeInfo.AddMemberName("DisabledBrush");
                    userTypeInfo.AddMemberName("TickBrush");
                    xamlType = userTypeInfo;
                }
                break;

            case 140:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Enum"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_140_ProgressBarTheme);
                    userTypeInfo.AddEnumValue("None", ElmeNex.BetterProgressBar.ProgressBarTheme.None);
                    userTypeInfo.AddEnumValue("Windows11", ElmeNex.BetterProgressBar.ProgressBarTheme.Windows11);
                    userTypeInfo.AddEnumValue("Windows10", ElmeNex.BetterProgressBar.ProgressBarTheme.Windows10);
                    userTypeInfo.AddEnumValue("Windows7", ElmeNex.BetterProgressBar.ProgressBarTheme.Windows7);
                    xamlType = userTypeInfo;
                }
                break;

            case 141:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Enum"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_141_ProgressBarState);
                    userTypeInfo.AddEnumValue("Normal", ElmeNex.BetterProgressBar.ProgressBarState.Normal);
                    userTypeInfo.AddEnumValue("Warning", ElmeNex.BetterProgressBar.ProgressBarState.Warning);
                    userTypeInfo.AddEnumValue("Error", ElmeNex.BetterProgressBar.ProgressBarState.Error);
                    userTypeInfo.AddEnumValue("Disabled", ElmeNex.BetterProgressBar.ProgressBarState.Disabled);
                    userTypeInfo.AddEnumValue("Indeterminate", ElmeNex.BetterProgressBar.ProgressBarState.Indeterminate);
                    xamlType = userTypeInfo;
                }
                break;

            case 142:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Enum"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_142_TickPlacement);
                    userTypeInfo.AddEnumValue("None", ElmeNex.BetterProgressBar.TickPlacement.None);
                    userTypeInfo.AddEnumValue("Above", ElmeNex.BetterProgressBar.TickPlacement.Above);
                    userTypeInfo.AddEnumValue("Below", ElmeNex.BetterProgressBar.TickPlacement.Below);
                    userTypeInfo.AddEnumValue("Both", ElmeNex.BetterProgressBar.TickPlacement.Both);
                    xamlType = userTypeInfo;
                }
                break;

            case 143:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userTypeInfo.Activator = new Activator(Activate_143_dlgComprProgress);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_143_dlgComprProgress);
                    userTypeInfo.AddMemberName("CanContinue");
                    userTypeInfo.AddMemberName("HasCanceled");
                    userTypeInfo.AddMemberName("IsPaused");
                    userTypeInfo.AddMemberName("IsCompletedSuccessfully");
                    userTypeInfo.AddMemberName("HasNotification");
                    userTypeInfo.AddMemberName("NotificationTitle");
                    userTypeInfo.AddMemberName("NotificationMessage");
                    userTypeInfo.AddMemberName("NotificationSeverity");
                    userTypeInfo.AddMemberName("ArcName");
                    userTypeInfo.AddMemberName("ArcFile");
                    userTypeInfo.AddMemberName("cParcel");
                    userTypeInfo.AddMemberName("IsoParcel");
                    userTypeInfo.AddMemberName("DoObfuscation");
                    userTypeInfo.AddMemberName("DoStrictObfuscation");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 144:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_144_IsoCreationParcel);
                    userTypeInfo.SetIsReturnTypeStub();
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 145:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ListViewBase"));
                    userTypeInfo.Activator = new Activator(Activate_145_TokenizingTextBox);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_145_TokenizingTextBox);
                    userTypeInfo.AddMemberName("PlaceholderText");
                    userTypeInfo.AddMemberName("TextMemberPath");
                    userTypeInfo.AddMemberName("TokenDelimiter");
                    userTypeInfo.AddMemberName("AutoSuggestBoxStyle");
                    userTypeInfo.AddMemberName("AutoSuggestBoxTextBoxStyle");
                    userTypeInfo.AddMemberName("TokenItemTemplate");
                    userTypeInfo.AddMemberName("TokenItemTemplateSelector");
                    userTypeInfo.AddMemberName("TokenSpacing");
                    userTypeInfo.AddMemberName("QueryIcon");
                    userTypeInfo.AddMemberName("Text");
                    userTypeInfo.AddMemberName("SuggestedItemsSource");
                    userTypeInfo.AddMemberName("SuggestedItemTemplate");
                    userTypeInfo.AddMemberName("SuggestedItemTemplateSelector");
                    userTypeInfo.AddMemberName("SuggestedItemContainerStyle");
                    userTypeInfo.AddMemberName("TabNavigateBackOnArrow");
                    userTypeInfo.AddMemberName("SelectedTokenText");
                    userTypeInfo.AddMemberName("MaximumTokens");
                    xamlType = userTypeInfo;
                }
                break;

            case 146:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 147:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("WinUIEx.WindowEx"));
                    userTypeInfo.Activator = new Activator(Activate_147_dlgExtraction);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_147_dlgExtraction);
                    userTypeInfo.SetContentPropertyName("WinUIEx.WindowEx.WindowContent");
                    userTypeInfo.AddMemberName("mWindow");
                    userTypeInfo.AddMemberName("cFolders");
                    userTypeInfo.AddMemberName("cExt");
                    userTypeInfo.AddMemberName("DoEnableSelectedItemsOptions");
                    userTypeInfo.AddMemberName("aFile");
                    userTypeInfo.AddMemberName("dlgExtractFileTypes");
                    userTypeInfo.AddMemberName("IsObfuscationActive");
                    userTypeInfo.AddMemberName("IsDeobfuscationFileAvailable");
                    userTypeInfo.AddMemberName("HasMacOsMetadata");
                    userTypeInfo.AddMemberName("IgnoreMacOsMetadata");
                    userTypeInfo.AddMemberName("dlgDestFolder");
                    userTypeInfo.AddMemberName("dlgArcPath");
                    userTypeInfo.AddMemberName("dlgCreateNewSubFolder");
                    userTypeInfo.AddMemberName("dlgRecreateFolders");
                    userTypeInfo.AddMemberName("dlgExtractionMode");
                    userTypeInfo.AddMemberName("dlgPassword");
                    userTypeInfo.AddMemberName("dlgExtractFromFolderPath");
                    userTypeInfo.AddMemberName("dlgExtrOverWrite");
                    userTypeInfo.AddMemberName("dlgOpenDestinationFolder");
                    userTypeInfo.AddMemberName("dlgDoCrcCheck");
                    userTypeInfo.AddMemberName("dlgRunSetup");
                    userTypeInfo.AddMemberName("dlgVerifyFileIntegrity");
                    userTypeInfo.AddMemberName("dlgEnableLogging");
                    userTypeInfo.AddMemberName("dlgDateTimeSource");
                    userTypeInfo.AddMemberName("dlgDeleteArchive");
                    userTypeInfo.AddMemberName("dlgQuitElmeNex");
                    userTypeInfo.AddMemberName("IsCanceled");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 148:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_148_List);
                    userTypeInfo.CollectionAdd = new AddToCollection(VectorAdd_148_List);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 149:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userTypeInfo.Activator = new Activator(Activate_149_dlgExtrProgress);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_149_dlgExtrProgress);
                    userTypeInfo.AddMemberName("DlgMessage");
                    userTypeInfo.AddMemberName("ArcName");
                    userTypeInfo.AddMemberName("ArcSize");
                    userTypeInfo.AddMemberName("ArcEntries");
                    userTypeInfo.AddMemberName("ArcEntriesDone");
                    userTypeInfo.AddMemberName("DestFolder");
                    userTypeInfo.AddMemberName("CurrItem");
                    userTypeInfo.AddMemberName("PathFilter");
                    userTypeInfo.AddMemberName("SelectedEntries");
                    userTypeInfo.AddMemberName("IsIndeterminate");
                    userTypeInfo.AddMemberName("IsPaused");
                    userTypeInfo.AddMemberName("HasCanceled");
                    userTypeInfo.AddMemberName("TimerText");
                    userTypeInfo.AddMemberName("ProgrValue");
                    userTypeInfo.AddMemberName("ApplyOverwriteModeToAll");
                    userTypeInfo.AddMemberName("ovFilename");
                    userTypeInfo.AddMemberName("IsLogEnabled");
                    userTypeInfo.AddMemberName("DoExportLog");
                    userTypeInfo.AddMemberName("UseNtpDateTime");
                    userTypeInfo.AddMemberName("Crc32CheckRequested");
                    userTypeInfo.AddMemberName("ApplyToAll");
                    userTypeInfo.AddMemberName("OverWriteMode");
                    userTypeInfo.AddMemberName("FirstTry");
                    userTypeInfo.AddMemberName("dPassword");
                    userTypeInfo.AddMemberName("dApplyPswToAll");
                    userTypeInfo.AddMemberName("dSkip");
                    userTypeInfo.AddMemberName("dCancel");
                    userTypeInfo.AddMemberName("CanContinue");
                    userTypeInfo.AddMemberName("PasswordForSevenZipList");
                    userTypeInfo.AddMemberName("aFile");
                    userTypeInfo.AddMemberName("mWindow");
                    userTypeInfo.AddMemberName("rTotalEntries");
                    userTypeInfo.AddMemberName("rElapsedTime");
                    userTypeInfo.AddMemberName("rSkipped");
                    userTypeInfo.AddMemberName("rChecked");
                    userTypeInfo.AddMemberName("rDirs");
                    userTypeInfo.AddMemberName("rFiles");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 150:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 151:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_151_List);
                    userTypeInfo.CollectionAdd = new AddToCollection(VectorAdd_151_List);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 152:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_152_ArcEntry);
                    userTypeInfo.AddMemberName("Fileicon");
                    userTypeInfo.AddMemberName("Filename");
                    userTypeInfo.AddMemberName("Filepath");
                    userTypeInfo.AddMemberName("FilePackSize");
                    userTypeInfo.AddMemberName("FilePackSizeFmt");
                    userTypeInfo.AddMemberName("FileOrigSize");
                    userTypeInfo.AddMemberName("FileOrigSizeFmt");
                    userTypeInfo.AddMemberName("FileRatio");
                    userTypeInfo.AddMemberName("FileRatioFmt");
                    userTypeInfo.AddMemberName("FileDateTime");
                    userTypeInfo.AddMemberName("FileDateTimeFmt");
                    userTypeInfo.AddMemberName("FileExtAttributes");
                    userTypeInfo.AddMemberName("FileType");
                    userTypeInfo.AddMemberName("IsDirectory");
                    userTypeInfo.AddMemberName("HasPassword");
                    userTypeInfo.AddMemberName("HasComment");
                    userTypeInfo.AddMemberName("FileComprMethod");
                    userTypeInfo.AddMemberName("FileComment");
                    userTypeInfo.AddMemberName("FileCRC32");
                    userTypeInfo.AddMemberName("FileFullFileName");
                    userTypeInfo.AddMemberName("FileHostOs");
                    userTypeInfo.AddMemberName("IconOpacity");
                    userTypeInfo.AddMemberName("MarkerBackground");
                    userTypeInfo.AddMemberName("MarkerForeground");
                    userTypeInfo.AddMemberName("HasMarker");
                    userTypeInfo.AddMemberName("EmailSubject");
                    userTypeInfo.AddMemberName("EmailFrom");
                    userTypeInfo.AddMemberName("EmailFromDisplay");
                    userTypeInfo.AddMemberName("EmailTo");
                    userTypeInfo.AddMemberName("EmailMessageId");
                    userTypeInfo.AddMemberName("EmailInReplyTo");
                    userTypeInfo.AddMemberName("EmailReferences");
                    userTypeInfo.AddMemberName("EmailHasAttachments");
                    userTypeInfo.AddMemberName("EmailHasAttachmentsVisibility");
                    userTypeInfo.AddMemberName("EmailHasAttachmentsToolTip");
                    userTypeInfo.AddMemberName("EmailPriorityGlyph");
                    userTypeInfo.AddMemberName("EmailPriorityToolTip");
                    userTypeInfo.AddMemberName("EmailPriorityVisible");
                    userTypeInfo.AddMemberName("EmailPriorityVisibility");
                    userTypeInfo.AddMemberName("EmailRepliedToSender");
                    userTypeInfo.AddMemberName("EmailRepliedToSenderVisibility");
                    userTypeInfo.AddMemberName("EmailRepliedToSenderToolTip");
                    userTypeInfo.AddMemberName("EmailRepliedToAll");
                    userTypeInfo.AddMemberName("EmailRepliedToAllVisibility");
                    userTypeInfo.AddMemberName("EmailRepliedToAllToolTip");
                    userTypeInfo.AddMemberName("EmailForwarded");
                    userTypeInfo.AddMemberName("EmailForwardedVisibility");
                    userTypeInfo.AddMemberName("EmailForwardedToolTip");
                    userTypeInfo.AddMemberName("EmailSubjectColumnWidth");
                    userTypeInfo.AddMemberName("EmailDateColumnWidth");
                    userTypeInfo.AddMemberName("FileNtOwner");
                    userTypeInfo.AddMemberName("FileNtGroup");
                    userTypeInfo.AddMemberName("FileNtDiscretionaryAclCount");
                    userTypeInfo.AddMemberName("FileNtAlternateDataStream");
                    userTypeInfo.AddMemberName("FileNtBinaryLength");
                    userTypeInfo.AddMemberName("FileSha1");
                    userTypeInfo.AddMemberName("FileShortName");
                    userTypeInfo.AddMemberName("FileNtHardLinkCount");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 153:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 154:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.ValueType"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_154_DateTime);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 155:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 156:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userTypeInfo.Activator = new Activator(Activate_156_dlgFileAssociations);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_156_dlgFileAssociations);
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 157:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("WinUIEx.WindowEx"));
                    userTypeInfo.Activator = new Activator(Activate_157_dlgFindInArchive);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_157_dlgFindInArchive);
                    userTypeInfo.SetContentPropertyName("WinUIEx.WindowEx.WindowContent");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 158:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.DataTemplateSelector"));
                    userTypeInfo.Activator = new Activator(Activate_158_FileTemplateSelector);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_158_FileTemplateSelector);
                    userTypeInfo.AddMemberName("FileExistsTemplate");
                    userTypeInfo.AddMemberName("FileNotExistsTemplate");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 159:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userTypeInfo.Activator = new Activator(Activate_159_dlgHistory);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_159_dlgHistory);
                    userTypeInfo.AddMemberName("SelFile");
                    userTypeInfo.AddMemberName("highlightedDates");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 160:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_160_HashSet);
                    userTypeInfo.CollectionAdd = new AddToCollection(VectorAdd_160_HashSet);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 161:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.ValueType"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_161_DateTimeOffset);
                    userTypeInfo.AddMemberName("Date");
                    userTypeInfo.AddMemberName("DateTime");
                    userTypeInfo.AddMemberName("Day");
                    userTypeInfo.AddMemberName("DayOfWeek");
                    userTypeInfo.AddMemberName("DayOfYear");
                    userTypeInfo.AddMemberName("Hour");
                    userTypeInfo.AddMemberName("LocalDateTime");
                    userTypeInfo.AddMemberName("Microsecond");
                    userTypeInfo.AddMemberName("Millisecond");
                    userTypeInfo.AddMemberName("Minute");
                    userTypeInfo.AddMemberName("Month");
                    userTypeInfo.AddMemberName("Nanosecond");
                    userTypeInfo.AddMemberName("Offset");
                    userTypeInfo.AddMemberName("Second");
                    userTypeInfo.AddMemberName("Ticks");
                    userTypeInfo.AddMemberName("TimeOfDay");
                    userTypeInfo.AddMemberName("TotalOffsetMinutes");
                    userTypeInfo.AddMemberName("UtcDateTime");
                    userTypeInfo.AddMemberName("UtcTicks");
                    userTypeInfo.AddMemberName("Year");
                    xamlType = userTypeInfo;
                }
                break;

            case 162:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Enum"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_162_DayOfWeek);
                    userTypeInfo.AddEnumValue("Sunday", System.DayOfWeek.Sunday);
                    userTypeInfo.AddEnumValue("Monday", System.DayOfWeek.Monday);
                    userTypeInfo.AddEnumValue("Tuesday", System.DayOfWeek.Tuesday);
                    userTypeInfo.AddEnumValue("Wednesday", System.DayOfWeek.Wednesday);
                    userTypeInfo.AddEnumValue("Thursday", System.DayOfWeek.Thursday);
                    userTypeInfo.AddEnumValue("Friday", System.DayOfWeek.Friday);
                    userTypeInfo.AddEnumValue("Saturday", System.DayOfWeek.Saturday);
                    xamlType = userTypeInfo;
                }
                break;

            case 163:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.ValueType"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_163_TimeSpan);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 164:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userTypeInfo.Activator = new Activator(Activate_164_dlgHomeDrop);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_164_dlgHomeDrop);
                    userTypeInfo.AddMemberName("Response");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 165:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("WinUIEx.WindowEx"));
                    userTypeInfo.Activator = new Activator(Activate_165_dlgImapBackup);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_165_dlgImapBackup);
                    userTypeInfo.SetContentPropertyName("WinUIEx.WindowEx.WindowContent");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 166:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userTypeInfo.Activator = new Activator(Activate_166_dlgInstallFonts);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_166_dlgInstallFonts);
                    userTypeInfo.AddMemberName("FontEntries");
                    userTypeInfo.AddMemberName("ExtractFontAsync");
                    userTypeInfo.AddMemberName("PasswordRequired");
                    userTypeInfo.AddMemberName("ArchivePassword");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 167:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_167_List);
                    userTypeInfo.CollectionAdd = new AddToCollection(VectorAdd_167_List);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 168:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.Activator = new Activator(Activate_168_FontsEntry);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_168_FontsEntry);
                    userTypeInfo.AddMemberName("fFontName");
                    userTypeInfo.AddMemberName("fFontPath");
                    userTypeInfo.AddMemberName("SourceLabel");
                    userTypeInfo.AddMemberName("PreviewImage");
                    userTypeInfo.AddMemberName("PreviewVisibility");
                    userTypeInfo.AddMemberName("PreviewFallbackVisibility");
                    userTypeInfo.AddMemberName("fIcon");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 169:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 170:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 171:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.MulticastDelegate"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_171_Func);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 172:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Delegate"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_172_MulticastDelegate);
                    xamlType = userTypeInfo;
                }
                break;

            case 173:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_173_Delegate);
                    xamlType = userTypeInfo;
                }
                break;

            case 174:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("WinUIEx.WindowEx"));
                    userTypeInfo.Activator = new Activator(Activate_174_dlgIsoCreation);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_174_dlgIsoCreation);
                    userTypeInfo.SetContentPropertyName("WinUIEx.WindowEx.WindowContent");
                    userTypeInfo.AddMemberName("StorageItems");
                    userTypeInfo.AddMemberName("IsoFile");
                    userTypeInfo.AddMemberName("DoContinue");
                    userTypeInfo.AddMemberName("IsoParcel");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 175:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userTypeInfo.Activator = new Activator(Activate_175_dlgLoader);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_175_dlgLoader);
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 176:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userTypeInfo.Activator = new Activator(Activate_176_dlgMessage);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_176_dlgMessage);
                    userTypeInfo.AddMemberName("mTitle");
                    userTypeInfo.AddMemberName("mMessage");
                    userTypeInfo.AddMemberName("mSeverity");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 177:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userTypeInfo.Activator = new Activator(Activate_177_dlgMoCopyProgress);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_177_dlgMoCopyProgress);
                    userTypeInfo.AddMemberName("TaskbarOwnerWindow");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 178:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.ValueType"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_178_IntPtr);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 179:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userTypeInfo.Activator = new Activator(Activate_179_dlgMultiOpen);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_179_dlgMultiOpen);
                    userTypeInfo.AddMemberName("mArchive");
                    userTypeInfo.AddMemberName("mArchiveInput");
                    userTypeInfo.AddMemberName("moResult");
                    userTypeInfo.AddMemberName("moResults");
                    userTypeInfo.AddMemberName("moKeepPath");
                    userTypeInfo.AddMemberName("moDelOriginal");
                    userTypeInfo.AddMemberName("moSelectedCompressionLevel");
                    userTypeInfo.AddMemberName("moSelectedOverwriteMode");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 180:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Collections.ObjectModel.Collection`1<PridaRo.Dialogs.moArchiveEntry>"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_180_ObservableCollection);
                    userTypeInfo.CollectionAdd = new AddToCollection(VectorAdd_180_ObservableCollection);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 181:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.Activator = new Activator(Activate_181_Collection);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_181_Collection);
                    userTypeInfo.CollectionAdd = new AddToCollection(VectorAdd_181_Collection);
                    xamlType = userTypeInfo;
                }
                break;

            case 182:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.Activator = new Activator(Activate_182_moArchiveEntry);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_182_moArchiveEntry);
                    userTypeInfo.AddMemberName("moArchiveName");
                    userTypeInfo.AddMemberName("moArchivePath");
                    userTypeInfo.AddMemberName("moFullPath");
                    userTypeInfo.AddMemberName("moIsSelected");
                    userTypeInfo.AddMemberName("moArchiveIcon");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 183:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Enum"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_183_CompressionLevel);
                    userTypeInfo.AddEnumValue("None", SevenZip.CompressionLevel.None);
                    userTypeInfo.AddEnumValue("Fast", SevenZip.CompressionLevel.Fast);
                    userTypeInfo.AddEnumValue("Low", SevenZip.CompressionLevel.Low);
                    userTypeInfo.AddEnumValue("Normal", SevenZip.CompressionLevel.Normal);
                    userTypeInfo.AddEnumValue("High", SevenZip.CompressionLevel.High);
                    userTypeInfo.AddEnumValue("Ultra", SevenZip.CompressionLevel.Ultra);
                    xamlType = userTypeInfo;
                }
                break;

            case 184:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Enum"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_184_MultiOpenOverwriteMode);
                    userTypeInfo.AddEnumValue("OverwriteAlways", PridaRo.Dialogs.MultiOpenOverwriteMode.OverwriteAlways);
                    userTypeInfo.AddEnumValue("OverwriteIfNewer", PridaRo.Dialogs.MultiOpenOverwriteMode.OverwriteIfNewer);
                    userTypeInfo.AddEnumValue("KeepBoth", PridaRo.Dialogs.MultiOpenOverwriteMode.KeepBoth);
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 185:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_185_AdminPolicyBehavior);
                    userTypeInfo.AddMemberName("PreferenceKey");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 186:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                    userTypeInfo.Activator = new Activator(Activate_186_RadioButtons);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_186_RadioButtons);
                    userTypeInfo.SetContentPropertyName("Microsoft.UI.Xaml.Controls.RadioButtons.Items");
                    userTypeInfo.AddMemberName("Items");
                    userTypeInfo.AddMemberName("SelectedIndex");
                    userTypeInfo.AddMemberName("Header");
                    userTypeInfo.AddMemberName("MaxColumns");
                    userTypeInfo.AddMemberName("HeaderTemplate");
                    userTypeInfo.AddMemberName("ItemTemplate");
                    userTypeInfo.AddMemberName("ItemsSource");
                    userTypeInfo.AddMemberName("SelectedItem");
                    xamlType = userTypeInfo;
                }
                break;

            case 187:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                    userTypeInfo.Activator = new Activator(Activate_187_PersonPicture);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_187_PersonPicture);
                    userTypeInfo.AddMemberName("BadgeGlyph");
                    userTypeInfo.AddMemberName("BadgeImageSource");
                    userTypeInfo.AddMemberName("BadgeNumber");
                    userTypeInfo.AddMemberName("BadgeText");
                    userTypeInfo.AddMemberName("Contact");
                    userTypeInfo.AddMemberName("DisplayName");
                    userTypeInfo.AddMemberName("Initials");
                    userTypeInfo.AddMemberName("IsGroup");
                    userTypeInfo.AddMemberName("PreferSmallImage");
                    userTypeInfo.AddMemberName("ProfilePicture");
                    userTypeInfo.AddMemberName("TemplateSettings");
                    xamlType = userTypeInfo;
                }
                break;

            case 188:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_188_Contact);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 189:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_189_PersonPictureTemplateSettings);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 190:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("WinUIEx.WindowEx"));
                    userTypeInfo.Activator = new Activator(Activate_190_dlgOptions);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_190_dlgOptions);
                    userTypeInfo.SetContentPropertyName("WinUIEx.WindowEx.WindowContent");
                    userTypeInfo.AddMemberName("OpenToolbarSettings");
                    userTypeInfo.AddMemberName("IsDarkAccent");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 191:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userTypeInfo.Activator = new Activator(Activate_191_dlgOverWritePrompt);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_191_dlgOverWritePrompt);
                    userTypeInfo.AddMemberName("ChoiceMode");
                    userTypeInfo.AddMemberName("ApplyToAll");
                    userTypeInfo.AddMemberName("ovFilename");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 192:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userTypeInfo.Activator = new Activator(Activate_192_dlgPasteFiles);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_192_dlgPasteFiles);
                    userTypeInfo.AddMemberName("mPasteFilesList");
                    userTypeInfo.AddMemberName("PasteToEveryArchive");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 193:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_193_List);
                    userTypeInfo.CollectionAdd = new AddToCollection(VectorAdd_193_List);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 194:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, null);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_194_IStorageItem);
                    userTypeInfo.AddMemberName("Attributes");
                    userTypeInfo.AddMemberName("DateCreated");
                    userTypeInfo.AddMemberName("Name");
                    userTypeInfo.AddMemberName("Path");
                    xamlType = userTypeInfo;
                }
                break;

            case 195:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Enum"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_195_FileAttributes);
                    userTypeInfo.AddEnumValue("Normal", Windows.Storage.FileAttributes.Normal);
                    userTypeInfo.AddEnumValue("ReadOnly", Windows.Storage.FileAttributes.ReadOnly);
                    userTypeInfo.AddEnumValue("Directory", Windows.Storage.FileAttributes.Directory);
                    userTypeInfo.AddEnumValue("Archive", Windows.Storage.FileAttributes.Archive);
                    userTypeInfo.AddEnumValue("Temporary", Windows.Storage.FileAttributes.Temporary);
                    userTypeInfo.AddEnumValue("LocallyIncomplete", Windows.Storage.FileAttributes.LocallyIncomplete);
                    xamlType = userTypeInfo;
                }
                break;

            case 196:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userTypeInfo.Activator = new Activator(Activate_196_dlgProgressDialog);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_196_dlgProgressDialog);
                    userTypeInfo.AddMemberName("DlgMessage");
                    userTypeInfo.AddMemberName("ArcName");
                    userTypeInfo.AddMemberName("DestFolder");
                    userTypeInfo.AddMemberName("CurrItem");
                    userTypeInfo.AddMemberName("ElapsedTime");
                    userTypeInfo.AddMemberName("IsIndeterminate");
                    userTypeInfo.AddMemberName("IsPaused");
                    userTypeInfo.AddMemberName("HasCanceled");
                    userTypeInfo.AddMemberName("TimerText");
                    userTypeInfo.AddMemberName("ProgrMax");
                    userTypeInfo.AddMemberName("ProgrValue");
                    userTypeInfo.AddMemberName("ChoiceMode");
                    userTypeInfo.AddMemberName("ApplyOverwriteModeToAll");
                    userTypeInfo.AddMemberName("ovFilename");
                    userTypeInfo.AddMemberName("IsLogEnabled");
                    userTypeInfo.AddMemberName("DoExportLog");
                    userTypeInfo.AddMemberName("UseNtpDateTime");
                    userTypeInfo.AddMemberName("Crc32CheckRequested");
                    userTypeInfo.AddMemberName("mWindow");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 197:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userTypeInfo.Activator = new Activator(Activate_197_dlgRestoreDb);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_197_dlgRestoreDb);
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 198:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userTypeInfo.Activator = new Activator(Activate_198_dlgTestProgress);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_198_dlgTestProgress);
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 199:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userTypeInfo.Activator = new Activator(Activate_199_dlgUpxOptions);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_199_dlgUpxOptions);
                    userTypeInfo.AddMemberName("DoContinue");
                    userTypeInfo.AddMemberName("Options");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 200:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_200_UpxOptions);
                    userTypeInfo.SetIsReturnTypeStub();
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 201:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.FrameworkElement"));
                    userTypeInfo.Activator = new Activator(Activate_201_AnimatedVisualPlayer);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_201_AnimatedVisualPlayer);
                    userTypeInfo.SetContentPropertyName("Microsoft.UI.Xaml.Controls.AnimatedVisualPlayer.Source");
                    userTypeInfo.AddMemberName("Source");
                    userTypeInfo.AddMemberName("AutoPlay");
                    userTypeInfo.AddMemberName("AnimationOptimization");
                    userTypeInfo.AddMemberName("Diagnostics");
                    userTypeInfo.AddMemberName("Duration");
                    userTypeInfo.AddMemberName("FallbackContent");
                    userTypeInfo.AddMemberName("IsAnimatedVisualLoaded");
                    userTypeInfo.AddMemberName("IsPlaying");
                    userTypeInfo.AddMemberName("PlaybackRate");
                    userTypeInfo.AddMemberName("ProgressObject");
                    userTypeInfo.AddMemberName("Stretch");
                    xamlType = userTypeInfo;
                }
                break;

            case 202:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, null);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_202_IAnimatedVisualSource);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 203:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Enum"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_203_PlayerAnimationOptimization);
                    userTypeInfo.AddEnumValue("Latency", Microsoft.UI.Xaml.Controls.PlayerAnimationOptimization.Latency);
                    userTypeInfo.AddEnumValue("Resources", Microsoft.UI.Xaml.Controls.PlayerAnimationOptimization.Resources);
                    xamlType = userTypeInfo;
                }
                break;

            case 204:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_204_CompositionObject);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 205:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 206:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userTypeInfo.Activator = new Activator(Activate_206_dlgWait);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_206_dlgWait);
                    userTypeInfo.AddMemberName("IsIndeterminate");
                    userTypeInfo.AddMemberName("ProgressText");
                    userTypeInfo.AddMemberName("TitleText");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 207:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userTypeInfo.Activator = new Activator(Activate_207_dlgWimManifestView);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_207_dlgWimManifestView);
                    userTypeInfo.AddMemberName("mWindow");
                    userTypeInfo.AddMemberName("XmlString");
                    userTypeInfo.AddMemberName("mWimFile");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 208:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userTypeInfo.Activator = new Activator(Activate_208_dlgZipBombAlert);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_208_dlgZipBombAlert);
                    userTypeInfo.AddMemberName("score");
                    userTypeInfo.AddMemberName("msgReport");
                    userTypeInfo.AddMemberName("msgDecision");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 209:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("WinUIEx.WindowEx"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_209_EmailSourceWindow);
                    userTypeInfo.SetContentPropertyName("WinUIEx.WindowEx.WindowContent");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 210:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("WinUIEx.WindowEx"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_210_EmailThreadWindow);
                    userTypeInfo.SetContentPropertyName("WinUIEx.WindowEx.WindowContent");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 211:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.VirtualizingLayout"));
                    userTypeInfo.Activator = new Activator(Activate_211_UniformGridLayout);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_211_UniformGridLayout);
                    userTypeInfo.AddMemberName("MinItemWidth");
                    userTypeInfo.AddMemberName("MinColumnSpacing");
                    userTypeInfo.AddMemberName("MinRowSpacing");
                    userTypeInfo.AddMemberName("ItemsJustification");
                    userTypeInfo.AddMemberName("ItemsStretch");
                    userTypeInfo.AddMemberName("MaximumRowsOrColumns");
                    userTypeInfo.AddMemberName("MinItemHeight");
                    userTypeInfo.AddMemberName("Orientation");
                    xamlType = userTypeInfo;
                }
                break;

            case 212:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Enum"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_212_UniformGridLayoutItemsJustification);
                    userTypeInfo.AddEnumValue("Start", Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsJustification.Start);
                    userTypeInfo.AddEnumValue("Center", Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsJustification.Center);
                    userTypeInfo.AddEnumValue("End", Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsJustification.End);
                    userTypeInfo.AddEnumValue("SpaceAround", Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsJustification.SpaceAround);
                    userTypeInfo.AddEnumValue("SpaceBetween", Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsJustification.SpaceBetween);
                    userTypeInfo.AddEnumValue("SpaceEvenly", Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsJustification.SpaceEvenly);
                    xamlType = userTypeInfo;
                }
                break;

            case 213:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("System.Enum"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_213_UniformGridLayoutItemsStretch);
                    userTypeInfo.AddEnumValue("None", Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsStretch.None);
                    userTypeInfo.AddEnumValue("Fill", Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsStretch.Fill);
                    userTypeInfo.AddEnumValue("Uniform", Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsStretch.Uniform);
                    xamlType = userTypeInfo;
                }
                break;

            case 214:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("WinUIEx.WindowEx"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_214_EmailViewerWindow);
                    userTypeInfo.SetContentPropertyName("WinUIEx.WindowEx.WindowContent");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 215:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Grid"));
                    userTypeInfo.Activator = new Activator(Activate_215_BackgroundPatternPanel);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_215_BackgroundPatternPanel);
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;

            case 216:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 217:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 218:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                    userTypeInfo.Activator = new Activator(Activate_218_TitleBar);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_218_TitleBar);
                    userTypeInfo.SetContentPropertyName("Microsoft.UI.Xaml.Controls.TitleBar.Content");
                    userTypeInfo.AddMemberName("Content");
                    userTypeInfo.AddMemberName("LeftHeader");
                    userTypeInfo.AddMemberName("RightHeader");
                    userTypeInfo.AddMemberName("AutoRefreshDragRegions");
                    userTypeInfo.AddMemberName("IconSource");
                    userTypeInfo.AddMemberName("IsBackButtonEnabled");
                    userTypeInfo.AddMemberName("IsBackButtonVisible");
                    userTypeInfo.AddMemberName("IsPaneToggleButtonVisible");
                    userTypeInfo.AddMemberName("Subtitle");
                    userTypeInfo.AddMemberName("TemplateSettings");
                    userTypeInfo.AddMemberName("Title");
                    userTypeInfo.AddMemberName("IsDragRegion");
                    xamlType = userTypeInfo;
                }
                break;

            case 219:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_219_TitleBarTemplateSettings);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 220:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                        GetXamlTypeByName("System.ValueType"));
                    userTypeInfo.SetBoxedType(
                        GetXamlTypeByName("Boolean"));
                    userTypeInfo.BoxInstance = userTypeInfo.BoxType<bool>;
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_220_Nullable);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 221:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Media.XamlCompositionBrushBase"));
                    userTypeInfo.Activator = new Activator(Activate_221_AcrylicBrush);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_221_AcrylicBrush);
                    userTypeInfo.AddMemberName("TintColor");
                    userTypeInfo.AddMemberName("TintOpacity");
                    userTypeInfo.AddMemberName("TintLuminosityOpacity");
                    userTypeInfo.AddMemberName("AlwaysUseFallback");
                    userTypeInfo.AddMemberName("TintTransitionDuration");
                    xamlType = userTypeInfo;
                }
                break;

            case 222:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 223:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                        GetXamlTypeByName("System.ValueType"));
                    userTypeInfo.SetBoxedType(
                        GetXamlTypeByName("Double"));
                    userTypeInfo.BoxInstance = userTypeInfo.BoxType<double>;
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_223_Nullable);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 224:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.IconElement"));
                    userTypeInfo.Activator = new Activator(Activate_224_ImageIcon);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_224_ImageIcon);
                    userTypeInfo.AddMemberName("Source");
                    xamlType = userTypeInfo;
                }
                break;

            case 225:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                    userTypeInfo.Activator = new Activator(Activate_225_MenuBar);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_225_MenuBar);
                    userTypeInfo.SetContentPropertyName("Microsoft.UI.Xaml.Controls.MenuBar.Items");
                    userTypeInfo.AddMemberName("Items");
                    xamlType = userTypeInfo;
                }
                break;

            case 226:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, null);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_226_IList);
                    userTypeInfo.CollectionAdd = new AddToCollection(VectorAdd_226_IList);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 227:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                    userTypeInfo.Activator = new Activator(Activate_227_MenuBarItem);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_227_MenuBarItem);
                    userTypeInfo.SetContentPropertyName("Microsoft.UI.Xaml.Controls.MenuBarItem.Items");
                    userTypeInfo.AddMemberName("Items");
                    userTypeInfo.AddMemberName("Title");
                    xamlType = userTypeInfo;
                }
                break;

            case 228:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, null);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_228_IList);
                    userTypeInfo.CollectionAdd = new AddToCollection(VectorAdd_228_IList);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 229:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;


            case 231:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.ResourceDictionary"));
                    userTypeInfo.Activator = new Activator(Activate_231_XamlControlsResources);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_231_XamlControlsResources);
                    userTypeInfo.DictionaryAdd = new AddToDictionary(MapAdd_231_XamlControlsResources);
                    userTypeInfo.AddMemberName("UseCompactResources");
                    xamlType = userTypeInfo;
                }
                break;

            case 232:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 233:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                    GetXamlTypeByName("System.ValueType"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_233_Byte);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 234:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Microsoft.UI.Xaml.FrameworkElement"));
                    userTypeInfo.Activator = new Activator(Activate_234_WebView2);
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_234_WebView2);
                    userTypeInfo.AddMemberName("CanGoBack");
                    userTypeInfo.AddMemberName("CanGoForward");
                    userTypeInfo.AddMemberName("CoreWebView2");
                    userTypeInfo.AddMemberName("DefaultBackgroundColor");
                    userTypeInfo.AddMemberName("Source");
                    xamlType = userTypeInfo;
                }
                break;

            case 235:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_235_CoreWebView2);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 236:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("Object"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_236_Uri);
                    userTypeInfo.SetIsReturnTypeStub();
                    xamlType = userTypeInfo;
                }
                break;

            case 237:
                {
                    XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType,
                            GetXamlTypeByName("WinUIEx.WindowEx"));
                    userTypeInfo.StaticInitializer = new StaticInitializer(StaticInitializer_237_TextPreview);
                    userTypeInfo.SetContentPropertyName("WinUIEx.WindowEx.WindowContent");
                    userTypeInfo.SetIsLocalType();
                    xamlType = userTypeInfo;
                }
                break;
            }
            return xamlType;
        }
    }
}

#pragma warning restore 1591
