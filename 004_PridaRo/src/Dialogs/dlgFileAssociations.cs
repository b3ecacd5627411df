/*
 * Shows a content dialog with one checkbox per supported file extension, laid out three per row
 * and pre-checked from the service's initial selection, then applies the checked set through
 * FileAssociationService. ShowModalAsync attaches the dialog to the owner window's XamlRoot and
 * refits its size whenever that root changes, until ShowAsync returns. Four flags coordinate the
 * lifecycle: isApplying blocks closing and input while a selection is applied, and isClosing and
 * isClosed stop later clicks and keys once a close has been queued or has happened. On success a
 * low-priority Hide is queued; on failure the dialog stays open and shows the failure messages.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.System;
using PridaRo.Utils;

namespace PridaRo.Dialogs;

public class LogEntry
{
    public string mDescription { get; set; }
}

public sealed partial class dlgFileAssociations : ContentDialog
{
    /// <summary>
    /// Kept in SupportedExtensions order; each box's Content holds its extension string, which is
    /// read back by casting.
    /// </summary>
    private readonly List<CheckBox> extensionBoxes = new();
    private bool hasRaisedShown;
    private bool isApplying;
    private bool isClosing;
    private bool isClosed;

    public event EventHandler Shown;

    public dlgFileAssociations()
    {
        InitializeComponent();
        Microsoft.UI.Xaml.Automation.AutomationProperties.SetName(this, StringUtils.GetResString("fileAssocTitle"));
        // Cancelling here means no close path, including system ones, can dismiss the dialog
        // mid-apply.
        Closing += (_, args) => args.Cancel = isApplying;
        Closed += (_, _) =>
        {
            isClosed = true;
            ApplicationLog.Write("File associations content dialog closed");
        };

        var current = FileAssociationService.GetInitialSelection();
        var column = 0;
        foreach (var extension in FileAssociationService.SupportedExtensions)
        {
            // A running index places boxes row-major, adding a row every third box; with 7
            // extensions rows are added at 0, 3 and 6, and the seventh box lands at row 2, column
            // 0.
            if (column % 3 == 0)
                ExtensionGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var box = new CheckBox
            {
                Content = extension,
                IsChecked = current.Contains(extension)
            };
            Grid.SetRow(box, column / 3);
            Grid.SetColumn(box, column % 3);
            extensionBoxes.Add(box);
            ExtensionGrid.Children.Add(box);
            column++;
        }
    }

    public async Task ShowModalAsync(Window owner)
    {
        XamlRoot = owner?.Content?.XamlRoot ?? throw new InvalidOperationException("The file association dialog requires a loaded owner.");
        // The root is captured locally so the finally block unsubscribes from the same root it
        // subscribed to.
        var ownerRoot = XamlRoot;
        ownerRoot.Changed += OwnerRoot_Changed;
        FitToOwner(ownerRoot);
        ApplicationLog.Write("Opening file associations content dialog");
        try
        {
            await ShowAsync();
            ApplicationLog.Write("File associations content dialog completed");
        }
        finally
        {
            ownerRoot.Changed -= OwnerRoot_Changed;
        }
    }

    private void FitToOwner(XamlRoot ownerRoot)
    {
        // Caps at 760 by 620 with a 64 margin, floored at 0; an owner of 1000 by 500 gives 760 by
        // 436, so the layout gets 712 by 388.
        double maxWidth = Math.Min(760d, Math.Max(0d, ownerRoot.Size.Width - 64d));
        double maxHeight = Math.Min(620d, Math.Max(0d, ownerRoot.Size.Height - 64d));
        Resources["ContentDialogMaxWidth"] = maxWidth;
        DialogLayout.Width = Math.Max(0d, maxWidth - 48d);
        DialogLayout.Height = Math.Max(0d, maxHeight - 48d);
    }

    private void OwnerRoot_Changed(XamlRoot root, XamlRootChangedEventArgs args) =>
        FitToOwner(root);

    private void Dialog_Loaded(object sender, RoutedEventArgs e)
    {
        // Loaded may fire more than once, but Shown is raised only the first time.
        if (!hasRaisedShown)
        {
            hasRaisedShown = true;
            Shown?.Invoke(this, EventArgs.Empty);
        }
        AssociateButton.Focus(FocusState.Programmatic);
    }

    private void SelectAll_Click(object sender, RoutedEventArgs e) =>
        SelectExtensions(_ => true);

    private void Clear_Click(object sender, RoutedEventArgs e) =>
        SelectExtensions(_ => false);

    private void Suggested_Click(object sender, RoutedEventArgs e) =>
        SelectExtensions(extension => FileAssociationService.SuggestedExtensions.Contains(extension));

    private void SelectExtensions(Func<string, bool> select)
    {
        foreach (var box in extensionBoxes)
            box.IsChecked = select((string)box.Content);
    }

    private async void Associate_Click(object sender, RoutedEventArgs e)
    {
        if (isApplying || isClosing || isClosed)
            return;

        isApplying = true;
        SetApplyingState(true);
        try
        {
            var selected = extensionBoxes
                .Where(box => box.IsChecked == true)
                .Select(box => (string)box.Content)
                .ToArray();
            ApplicationLog.Write("Applying file associations: " + string.Join(", ", selected));
            // Yielding lets the disabled state render before ApplySelection runs synchronously on
            // this thread.
            await Task.Yield();
            var failures = FileAssociationService.ApplySelection(selected);
            ApplicationLog.Write($"File associations applied: {failures.Count} failures");
            if (failures.Count == 0)
                QueueClose();
            else
                ShowAssociationError(string.Join(Environment.NewLine, failures));
        }
        catch (Exception ex)
        {
            ApplicationLog.Write("File association operation failed", ex);
            ShowAssociationError(ex.Message);
        }
        finally
        {
            isApplying = false;
            // Once a close is queued or done, the controls stay disabled.
            if (!isClosing && !isClosed)
                SetApplyingState(false);
        }
    }

    private void SetApplyingState(bool applying)
    {
        AssociateButton.IsEnabled = !applying;
        // Turning off hit testing on the whole content blocks the checkboxes and other buttons,
        // not just the associate button.
        if (Content is FrameworkElement content)
            content.IsHitTestVisible = !applying;
    }

    private void ShowAssociationError(string message)
    {
        AssociationError.Title = StringUtils.GetResString("fileAssocErrorTitle");
        AssociationError.Message = message;
        AssociationError.IsOpen = true;
    }

    private void QueueClose()
    {
        if (isClosing || isClosed)
            return;
        isClosing = true;
        AssociateButton.IsEnabled = false;
        // Low priority runs the hide after the current handler unwinds; isClosed is rechecked
        // because the dialog may already be closed by then.
        DispatcherQueue.TryEnqueue(Microsoft.UI.Dispatching.DispatcherQueuePriority.Low, () =>
        {
            if (isClosed) return;
            Hide();
        });
    }

    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
        // Cancel is ignored while a selection is being applied.
        if (!isApplying)
            QueueClose();
    }

    private void Dialog_KeyDown(object sender, Microsoft.UI.Xaml.Input.KeyRoutedEventArgs e)
    {
        if (isApplying || isClosing || isClosed)
        {
            e.Handled = true;
            return;
        }

        // Enter on some other focused button is left unhandled so that button gets it.
        if (e.Key == VirtualKey.Enter &&
            Microsoft.UI.Xaml.Input.FocusManager.GetFocusedElement(XamlRoot) is Button focusedButton &&
            !ReferenceEquals(focusedButton, AssociateButton))
            return;

        if (e.Key == VirtualKey.Escape)
        {
            e.Handled = true;
            QueueClose();
            return;
        }
        if (e.Key == VirtualKey.Enter && AssociateButton.IsEnabled)
        {
            e.Handled = true;
            // Called directly; its own guard flags still apply, and it is not awaited.
            Associate_Click(sender, e);
        }
    }
}
