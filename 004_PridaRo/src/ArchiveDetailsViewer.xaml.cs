/*
 * Styles and sizes the archive entry list in its classic details layout and its default layout,
 * and handles dragging header columns to resize or reorder them. Logical column numbers 1 to 12
 * map to physical grid columns through archiveDetailsColumnOrder, where the slot at physical index
 * minus one holds the logical column shown there. Resized widths are stored per logical column in
 * archiveDetailsColumnWidths, so a width moves with its column when columns are reordered. A
 * header press sets either archiveDetailsResizeColumn or archiveDetailsDragColumn, pointer moves
 * act on whichever is set, and release or capture loss puts both back to -1. Width and order
 * changes are written to the header grid and to the DetailsGrid of every realized ListViewItem.
 */
using CommunityToolkit.WinUI;      // FindDescendant
using Microsoft.UI.Content;        // ContentIsland
using Microsoft.UI.Input;   // InputSystemCursor, InputSystemCursorShape
using Microsoft.UI.Text;           // FontWeights
using Microsoft.UI.Xaml;    // RoutedEventArgs, Visibility
using Microsoft.UI.Xaml.Controls;  // ListViewItem, ScrollViewer, TextBlock
using Microsoft.UI.Xaml.Hosting;   // ElementCompositionPreview
using Microsoft.UI.Xaml.Input;     // PointerRoutedEventArgs, TappedRoutedEventArgs
using Microsoft.UI.Xaml.Media;     // VisualTreeHelper
using System;
using System.Collections.Generic;
using System.Linq;

namespace PridaRo;

// --- Archive details viewer + column resizing/reordering ---
public sealed partial class CorePage
{
    // -------------------------------------------------------------------------
    // Folder single-tap → navigate into sub-folder
    // -------------------------------------------------------------------------
    private void lvDetailsItem_Tapped(object sender, TappedRoutedEventArgs e)
    {
        // With the single-tap preference off, this handler does nothing at all.
        if (!prefs.AdvancedSingleTap) return;
        // Only directory entries navigate; file entries and elements without an ArcEntry
        // DataContext are ignored.
        if (sender is FrameworkElement fe && fe.DataContext is Models.ArcEntry entry && entry.IsDirectory)
        {
            // The entry name is joined onto the current PathFilter, so navigation goes one level
            // down from the folder being shown.
            var fullPath = CombineArchivePath(PathFilter, entry.Filename);
            NavigateToArchivePath(fullPath, pushHistory: true, force: true);
        }
    }

    /// <summary>
    /// Walks the whole visual subtree under parent recursively and restyles each TextBlock found
    /// with the classic list font preferences, using the size the caller passes.
    /// </summary>
    private void ApplyClassicListTextStyle(DependencyObject parent, int fontSize)
    {
        var childCount = VisualTreeHelper.GetChildrenCount(parent);
        // The || binds tighter than ?:, so either the bold flag or a FontStyle string of "Bold"
        // picks Bold. For example, flag false with style "Bold" still gives Bold. Despite its
        // name, isBold holds a FontWeight, not a bool.
        var isBold = prefs.AppearanceClassicListBold ||
                     prefs.AppearanceClassicListFontStyle == "Bold"
                     ? FontWeights.Bold : FontWeights.Normal;
        var isItalic = prefs.AppearanceClassicListItalic ||
                       prefs.AppearanceClassicListFontStyle == "Italic"
                       ? Windows.UI.Text.FontStyle.Italic : Windows.UI.Text.FontStyle.Normal;

        // Each call builds its own FontFamily, and that includes every recursive call.
        var ff = new FontFamily(prefs.AppearanceFontName);

        for (var i = 0; i < childCount; i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            if (child is TextBlock tb)
            {
                tb.FontFamily = ff;
                tb.FontSize = fontSize;
                tb.FontWeight = isBold;
                tb.FontStyle = isItalic;
                // With the preference off, decorations are set to None, so an underline left from
                // an earlier pass is removed.
                tb.TextDecorations = prefs.AppearanceClassicListUnderline
                    ? Windows.UI.Text.TextDecorations.Underline
                    : Windows.UI.Text.TextDecorations.None;
            }
            // The recursion runs for every child, TextBlocks included, so text nested at any depth
            // is reached.
            ApplyClassicListTextStyle(child, fontSize);
        }
    }

    /// <summary>
    /// In each StackPanel row, the first TextBlock is styled as the label with the header
    /// preferences and any later ones as values. A null grid is ignored.
    /// </summary>
    private void ApplyDefaultListDetailsTextStyle(Grid detailsGrid)
    {
        if (detailsGrid is null) return;

        var ff = new FontFamily(prefs.AppearanceFontName);
        foreach (var row in detailsGrid.Children.OfType<StackPanel>())
        {
            var items = row.Children.OfType<TextBlock>().ToList();
            // Rows with no TextBlocks are skipped, because items[0] would throw on them.
            if (items.Count is 0) continue;

            var header = items[0];
            header.FontFamily = ff;
            header.FontSize = prefs.AppearanceFontSizeDetails;
            header.FontWeight = prefs.AppearanceFontDetailsHeaderBold ? FontWeights.Bold : FontWeights.Normal;
            header.FontStyle = prefs.AppearanceFontDetailsHeaderItalic ? Windows.UI.Text.FontStyle.Italic : Windows.UI.Text.FontStyle.Normal;
            header.TextDecorations = prefs.AppearanceFontDetailsHeaderUnderline ? Windows.UI.Text.TextDecorations.Underline : Windows.UI.Text.TextDecorations.None;

            foreach (var value in items.Skip(1))
            {
                value.FontFamily = ff;
                value.FontSize = prefs.AppearanceFontSizeDetails;
                value.FontWeight = prefs.AppearanceFontDetailsValueBold ? FontWeights.Bold : FontWeights.Normal;
                value.FontStyle = prefs.AppearanceFontDetailsValueItalic ? Windows.UI.Text.FontStyle.Italic : Windows.UI.Text.FontStyle.Normal;
                // Values are never underlined; no preference controls this.
                value.TextDecorations = Windows.UI.Text.TextDecorations.None;
            }
        }
    }

    /// <summary>
    /// Shows or collapses each named panel by preference and sets its grid column to Auto when
    /// shown or 0 when hidden, so hidden columns take no space.
    /// </summary>
    private void UpdateDefaultListDetailsColumns(Grid detailsGrid)
    {
        var columns = new[]
        {
            ("pnlDateTime",    prefs.AppearanceLvDetailsDate),
            ("pnlOrigSize",    prefs.AppearanceLvDetailsOrigSize),
            ("pnlPackedSize",  prefs.AppearanceLvDetailsPackSize && !ShouldHideSevenZipSolidSizeColumns),
            ("pnlRatio",       prefs.AppearanceLvDetailsRatio && !ShouldHideSevenZipSolidSizeColumns),
            ("pnlCrc",         prefs.AppearanceLvDetailsCrc32 && !UsingIso),
            ("pnlAttributes",  prefs.AppearanceLvDetailsAttrib),
            ("pnlPath",        prefs.AppearanceLvDetailsPath),
            ("pnlMethod",      prefs.AppearanceLvDetailsMethod),
            ("pnlHostOs",      prefs.AppearanceLvDetailsHostOs),
            ("pnlFileType",    prefs.AppearanceLvDetailsFileType),
            ("pnlComment",     prefs.AppearanceLvDetailsComment),
        };

        foreach (var (name, visible) in columns)
        {
            // Panels this template lacks are skipped without error.
            if (detailsGrid.FindDescendant<FrameworkElement>(x => x.Name == name) is not FrameworkElement element) continue;

            element.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            var columnIndex = Grid.GetColumn(element);
            // A panel whose Grid.Column lies outside the defined columns keeps its visibility
            // change but gets no width change.
            if (columnIndex < 0 || columnIndex >= detailsGrid.ColumnDefinitions.Count) continue;

            detailsGrid.ColumnDefinitions[columnIndex].Width = visible ? GridLength.Auto : new GridLength(0);
        }
    }


    /// <summary>
    /// Serves both row and header grids. A null element skips the visibility step, and a null grid
    /// or out-of-range index skips the width step. A hidden column gets width 0 and a shown one
    /// gets GetDetailsColumnWidth for the index passed.
    /// </summary>
    private void SetDetailsColumnVisibility(Grid detailsGrid, FrameworkElement columnElement, int columnIndex, bool isVisible)
    {
        if (columnElement is not null)
            columnElement.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;

        if (detailsGrid is null || columnIndex < 0 || columnIndex >= detailsGrid.ColumnDefinitions.Count) return;
        detailsGrid.ColumnDefinitions[columnIndex].Width = isVisible ? GetDetailsColumnWidth(columnIndex) : new GridLength(0);
    }

    private void UpdateDetailsColumnVisibility(Grid rowGrid, string rowElementName, int columnIndex, bool isVisible, string headerElementName)
    {
        // columnIndex is the logical column; the physical slot comes from the current order.
        var physicalColumn = GetArchiveDetailsPhysicalColumn(columnIndex);
        var rowElement = rowGrid?.FindDescendant<FrameworkElement>(x => x.Name == rowElementName);
        SetDetailsColumnVisibility(rowGrid, rowElement, physicalColumn, isVisible);
        // Sets the width again using the logical index, because the helper looked the width up by
        // the physical index.
        if (isVisible && rowGrid is not null) rowGrid.ColumnDefinitions[physicalColumn].Width = GetDetailsColumnWidth(columnIndex);

        // The same update is applied to the header so header cells stay lined up with row cells.
        var headerElement = archiveDetailsHeaderGrid?.FindDescendant<FrameworkElement>(x => x.Name == headerElementName);
        SetDetailsColumnVisibility(archiveDetailsHeaderGrid, headerElement, physicalColumn, isVisible);
        if (isVisible && archiveDetailsHeaderGrid is not null) archiveDetailsHeaderGrid.ColumnDefinitions[physicalColumn].Width = GetDetailsColumnWidth(columnIndex);
    }

    /// <summary>
    /// A width the user stored for this logical column comes first; otherwise each column has a
    /// fixed default, column 12 takes the remaining space as Star, and any other index gets Auto.
    /// For example, column 3 gives 100 until it is resized to 140, then 140.
    /// </summary>
    private GridLength GetDetailsColumnWidth(int columnIndex)
        => archiveDetailsColumnWidths.TryGetValue(columnIndex, out var width)
            ? new GridLength(width)
            : columnIndex switch
            {
                1 => new GridLength(260),
                2 => new GridLength(150),
                3 => new GridLength(100),
                4 => new GridLength(110),
                5 => new GridLength(70),
                6 => new GridLength(90),
                7 => new GridLength(100),
                8 => new GridLength(160),
                9 => new GridLength(100),
                10 => new GridLength(90),
                11 => new GridLength(140),
                12 => new GridLength(1, GridUnitType.Star),
                _ => GridLength.Auto,
            };

    /// <summary>
    /// A header cell's Tag must parse as its logical column number, or the press is ignored. The
    /// rightmost 8 pixels of a cell act as the resize grip. For a 150-wide cell, a press at X=141
    /// is below 142 and starts a drag, while X=145 starts a resize.
    /// </summary>
    private void archiveDetailsHeaderCell_PointerPressed(object sender, PointerRoutedEventArgs e)
    {
        if (sender is not FrameworkElement header || !int.TryParse(header.Tag?.ToString(), out var columnIndex)) return;
        if (e.GetCurrentPoint(header).Position.X < header.ActualWidth - 8)
        {
            // Pressed on the header body: start a column drag.
            archiveDetailsDragColumn = columnIndex;
            // The start X is taken in header-grid coordinates, the same space PointerMoved
            // measures in.
            archiveDetailsDragStartX = e.GetCurrentPoint(archiveDetailsHeaderGrid).Position.X;
            // Capturing on the grid keeps move and release events arriving there after the pointer
            // leaves the cell.
            archiveDetailsHeaderGrid.CapturePointer(e.Pointer);
            // The dimmed opacity is undone in EndArchiveDetailsColumnResize.
            header.Opacity = 0.55;
            archiveDetailsColumnDropMarker.Visibility = Visibility.Visible;
            Grid.SetColumn(archiveDetailsColumnDropMarker, GetArchiveDetailsPhysicalColumn(columnIndex));
            return;
        }

        // Resize keeps the physical column because it indexes ColumnDefinitions directly. The
        // start width is read from ActualWidth, so Auto or Star columns start from their rendered
        // size.
        archiveDetailsResizeColumn = GetArchiveDetailsPhysicalColumn(columnIndex);
        archiveDetailsResizeStartX = e.GetCurrentPoint(archiveDetailsHeaderGrid).Position.X;
        archiveDetailsResizeStartWidth = archiveDetailsHeaderGrid.ColumnDefinitions[archiveDetailsResizeColumn].ActualWidth;
        archiveDetailsHeaderGrid.CapturePointer(e.Pointer);
        SetArchiveDetailsResizeCursor(InputSystemCursorShape.SizeWestEast);
        // Only the resize path marks the event handled; the drag path returns without doing so.
        e.Handled = true;
    }

    private void archiveDetailsResizeHandle_PointerEntered(object sender, PointerRoutedEventArgs e)
        => SetArchiveDetailsResizeCursor(InputSystemCursorShape.SizeWestEast);

    private void archiveDetailsResizeHandle_PointerMoved(object sender, PointerRoutedEventArgs e)
        => SetArchiveDetailsResizeCursor(InputSystemCursorShape.SizeWestEast);

    private void archiveDetailsResizeHandle_PointerExited(object sender, PointerRoutedEventArgs e)
        => SetArchiveDetailsResizeCursor(InputSystemCursorShape.Arrow);

    /// <summary>
    /// Looks up the InputPointerSource from the header grid's ContentIsland on first use and caches
    /// it. If the grid is not there yet, the cursor change is skipped and the lookup is tried again
    /// on the next call.
    /// </summary>
    private void SetArchiveDetailsResizeCursor(InputSystemCursorShape cursorShape)
    {
        if (archiveDetailsPointerSource is null && archiveDetailsHeaderGrid is not null)
        {
            var island = ContentIsland.GetByVisual(ElementCompositionPreview.GetElementVisual(archiveDetailsHeaderGrid));
            archiveDetailsPointerSource = InputPointerSource.GetForIsland(island);
        }
        if (archiveDetailsPointerSource is not null)
            archiveDetailsPointerSource.Cursor = InputSystemCursor.Create(cursorShape);
    }

    /// <summary>
    /// Resize comes first. The new width is the start width plus the horizontal delta: pressed at
    /// X=400 on a 100-wide column, pointer at 370 gives 100 - 30 = 70, which
    /// SetArchiveDetailsColumnWidth then clamps to its minimum.
    /// </summary>
    private void archiveDetailsHeaderGrid_PointerMoved(object sender, PointerRoutedEventArgs e)
    {
        if (archiveDetailsResizeColumn >= 0)
        {
            var delta = e.GetCurrentPoint(archiveDetailsHeaderGrid).Position.X - archiveDetailsResizeStartX;
            SetArchiveDetailsColumnWidth(archiveDetailsResizeColumn, archiveDetailsResizeStartWidth + delta);
            // The cursor is set again on every move, since a captured pointer can leave the grip
            // handle.
            SetArchiveDetailsResizeCursor(InputSystemCursorShape.SizeWestEast);
            e.Handled = true;
            return;
        }

        // Reordering only starts once the pointer is 12 pixels from the press point, so a press
        // with slight jitter does not move columns.
        if (archiveDetailsDragColumn < 0 ||
            Math.Abs(e.GetCurrentPoint(archiveDetailsHeaderGrid).Position.X - archiveDetailsDragStartX) < 12) return;

        var targetColumn = GetArchiveDetailsPhysicalColumnAt(e.GetCurrentPoint(archiveDetailsHeaderGrid).Position.X);
        // The slot at physical index minus one gives the logical column currently under the
        // pointer.
        var targetOriginalColumn = archiveDetailsColumnOrder[targetColumn - 1];
        Grid.SetColumn(archiveDetailsColumnDropMarker, targetColumn);
        // The drop marker follows the pointer even over the dragged column's own slot; nothing is
        // reordered there.
        if (targetOriginalColumn == archiveDetailsDragColumn) return;

        // Remove then Insert moves the dragged column into the target slot and shifts the rest.
        // Order [1,2,3,4] with 2 dragged over physical 4 becomes [1,3,4] and then [1,3,4,2]. After
        // the move the target slot holds the dragged column, so further moves over it stop at the
        // check above.
        archiveDetailsColumnOrder.Remove(archiveDetailsDragColumn);
        archiveDetailsColumnOrder.Insert(targetColumn - 1, archiveDetailsDragColumn);
        // The new order is saved as a comma-separated list of logical column numbers.
        prefs.AppearanceLvDetailsColumnOrder = string.Join(',', archiveDetailsColumnOrder);
        ApplyArchiveDetailsColumnOrder(archiveDetailsHeaderGrid);
        foreach (var item in lv1.ItemsPanelRoot?.Children.OfType<ListViewItem>() ?? Enumerable.Empty<ListViewItem>())
            ApplyArchiveDetailsColumnOrder(item.FindDescendant<Grid>(x => x.Name == "DetailsGrid"));
        UpdateArchiveDetailsSortGlyph();
    }

    private void archiveDetailsHeaderGrid_PointerReleased(object sender, PointerRoutedEventArgs e)
        => EndArchiveDetailsColumnResize(e);

    private void archiveDetailsHeaderGrid_PointerCaptureLost(object sender, PointerRoutedEventArgs e)
        => EndArchiveDetailsColumnResize(e);

    /// <summary>
    /// Shared by release and capture loss. When neither gesture is active it returns at once, so a
    /// second call after a reset does nothing.
    /// </summary>
    private void EndArchiveDetailsColumnResize(PointerRoutedEventArgs e)
    {
        if (archiveDetailsResizeColumn < 0 && archiveDetailsDragColumn < 0) return;

        archiveDetailsHeaderGrid.ReleasePointerCapture(e.Pointer);
        archiveDetailsResizeColumn = -1;
        // Opacity is restored only on a direct TextBlock child of the header grid whose Tag
        // matches the dragged logical column.
        if (archiveDetailsDragColumn > 0 &&
            archiveDetailsHeaderGrid.Children.OfType<TextBlock>().FirstOrDefault(
                element => element.Tag?.ToString() == archiveDetailsDragColumn.ToString()) is TextBlock dragged)
        {
            dragged.Opacity = 1;
        }
        archiveDetailsDragColumn = -1;
        // Both states are back at -1, the no-gesture value PointerMoved tests for.
        archiveDetailsColumnDropMarker.Visibility = Visibility.Collapsed;
        SetArchiveDetailsResizeCursor(InputSystemCursorShape.Arrow);
    }

    /// <summary>
    /// Starting from the left padding, adds each physical column's width plus spacing for columns 1
    /// to 12 and returns the first whose right edge is past x. Points beyond the last edge give 12.
    /// With no padding or spacing and widths 260 and 150, x=300 passes 260 and stops at 410, so it
    /// returns 2.
    /// </summary>
    private int GetArchiveDetailsPhysicalColumnAt(double x)
    {
        var left = archiveDetailsHeaderGrid.Padding.Left;
        for (var columnIndex = 1; columnIndex <= 12; columnIndex++)
        {
            left += archiveDetailsHeaderGrid.ColumnDefinitions[columnIndex].ActualWidth + archiveDetailsHeaderGrid.ColumnSpacing;
            if (x < left) return columnIndex;
        }

        return 12;
    }

    /// <summary>
    /// columnIndex is physical, but the width is stored under the logical column so it moves with
    /// reorders. If no order exists, physical equals logical. The minimum is 90 for logical column
    /// 1 and 60 for the rest, so a request of 70 on column 1 becomes 90.
    /// </summary>
    private void SetArchiveDetailsColumnWidth(int columnIndex, double width)
    {
        var originalColumn = archiveDetailsColumnOrder?[columnIndex - 1] ?? columnIndex;
        width = Math.Max(originalColumn == 1 ? 90 : 60, width);
        archiveDetailsColumnWidths[originalColumn] = width;
        archiveDetailsHeaderGrid.ColumnDefinitions[columnIndex].Width = new GridLength(width);
        foreach (var item in lv1.ItemsPanelRoot?.Children.OfType<ListViewItem>() ?? Enumerable.Empty<ListViewItem>())
        {
            // Rows whose DetailsGrid is missing or has too few columns are skipped.
            if (item.FindDescendant<Grid>(x => x.Name == "DetailsGrid") is Grid details && columnIndex < details.ColumnDefinitions.Count)
                details.ColumnDefinitions[columnIndex].Width = new GridLength(width);
        }
    }

    private void lv1_Loaded(object sender, RoutedEventArgs e)
    {
        // Apply classic style again whenever lv1 is (re-)loaded
        ApplyListViewMode(prefs.AppearanceUseClassicListView);
        // The order must exist before it is applied to the header and before the sort glyph is
        // refreshed.
        EnsureArchiveDetailsColumnOrder();
        ApplyArchiveDetailsColumnOrder(archiveDetailsHeaderGrid!);
        UpdateArchiveDetailsSortGlyph();

        if ((lv1?.FindDescendant<ScrollViewer>() is not { } scrollViewer) ||
            archiveListHeader is null) return;

        // Unsubscribing first keeps repeated Loaded events from attaching the handler more than
        // once.
        scrollViewer.ViewChanged -= Lv1ScrollViewer_ViewChanged;
        scrollViewer.ViewChanged += Lv1ScrollViewer_ViewChanged;
    }

    // =========================================================================
    // Classic list-view mode
    // =========================================================================
    public void ApplyListViewMode(bool classic)
    {
        // In mailbox backup mode, or with no list, the list is left untouched.
        if (IsMailboxBackupMode || lv1 is null) return;

        // A new container style is built on each call. Classic mode gets zero padding and a
        // minimum height of 28 when compact or 44 otherwise; default mode gets 12 pixels of left
        // padding and 44.
        lv1.ItemContainerStyle = new Microsoft.UI.Xaml.Style(typeof(ListViewItem)) { Setters =
        {
            new Setter(Control.HorizontalContentAlignmentProperty,
                       Microsoft.UI.Xaml.HorizontalAlignment.Stretch),
            new Setter(Control.PaddingProperty,
                       classic ? new Thickness(0) : new Thickness(12, 0, 0, 0)),
            new Setter(FrameworkElement.MinHeightProperty,
                       classic && prefs.AppearanceClassicCompactLayout ? 28d : 44d),
        }};

        // The sort section shows only in default mode; classic mode uses its column header.
        sbSortSection.Visibility = classic ? Visibility.Collapsed
                                           : Visibility.Visible;

        if (classic)
        {
            // Each mode leaves only one of ItemTemplate and ItemTemplateSelector set.
            lv1.ItemTemplateSelector = null;
            lv1.ItemTemplate = (DataTemplate)Resources["lvDetailsRowTemplate"];
            archiveListHeader.Visibility = Visibility.Visible;
            EnsureArchiveDetailsColumnOrder();
            ApplyArchiveDetailsColumnOrder(archiveDetailsHeaderGrid!);
            UpdateArchiveDetailsSortGlyph();
        }
        else
        {
            lv1.ItemTemplate = null;
            lv1.ItemTemplateSelector = (DataTemplateSelector)Resources["lv1ItemTemplateSelector"];
            archiveListHeader.Visibility = Visibility.Collapsed;
        }

        // A fresh list is assigned, so items are generated again with the template just chosen.
        lv1.ItemsSource   = GetCurrentListEntries().ToList();
    }

    private void lv1_ItemDoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
    {
        // Double taps already marked handled are ignored.
        if (e.Handled) return;

        if (GetLv1EntryFromDoubleTappedElement(sender, e) is not { } item) return;

        HandleLv1ItemDoubleTapped(item, e);
    }

    /// <summary>
    /// Checks the sender's Tag, then its DataContext. It then walks up from OriginalSource,
    /// checking Tag before DataContext at each FrameworkElement. It returns null if no ArcEntry is
    /// found.
    /// </summary>
    private Models.ArcEntry? GetLv1EntryFromDoubleTappedElement(object sender, DoubleTappedRoutedEventArgs e)
    {
        // In classic Details mode the selected row is the ListViewItem body.
        // DoubleTapped can be raised from the item (or one of its children)
        // before SelectedItem has been updated, so resolve the entry directly.
        if (sender is FrameworkElement fe)
        {
            if (fe.Tag is Models.ArcEntry entryFromTag) return entryFromTag;
            if (fe.DataContext is Models.ArcEntry entryFromContext) return entryFromContext;
        }

        for (var source = e?.OriginalSource as DependencyObject;
             source is not null;
             source = VisualTreeHelper.GetParent(source))
        {
            if (source is not FrameworkElement element) continue;
            if (element.Tag is Models.ArcEntry entryFromTag) return entryFromTag;
            if (element.DataContext is Models.ArcEntry entryFromContext) return entryFromContext;
        }

        return null;
    }

    /// <summary>
    /// Entries with a marker push MarkerForeground onto every descendant TextBlock; other entries
    /// pass null, which clears the local Foreground.
    /// </summary>
    private static void ApplySuspiciousMarkerForeground(DependencyObject root, Models.ArcEntry entry)
    {
        if (root is null || entry is null) return;
        Brush foreground = entry.HasMarker ? entry.MarkerForeground : null;
        ApplySuspiciousMarkerForegroundToChildren(root, foreground);
    }

    private static void ApplySuspiciousMarkerForegroundToChildren(DependencyObject parent, Brush foreground)
    {
        var childCount = VisualTreeHelper.GetChildrenCount(parent);
        for (var i = 0; i < childCount; i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            if (child is TextBlock textBlock)
            {
                // Clearing the value, not setting a brush, lets the TextBlock take its foreground
                // from style or inheritance again.
                if (foreground is not null)
                    textBlock.Foreground = foreground;
                else
                    textBlock.ClearValue(TextBlock.ForegroundProperty);
            }

            ApplySuspiciousMarkerForegroundToChildren(child, foreground);
        }
    }

}
