/*
 * Shows an email thread as a tree and opens the message the user double-taps. The constructor
 * stores two callbacks from the caller: one builds the tree nodes and the other opens an entry.
 * Loading starts at once and runs again from the rebuild button. ActivateOwned sets the Win32
 * owner window once, then activates the window and brings it to the foreground. EmailThreadNode is
 * the row content that the double-tap handler looks for in each node's Content, with fallback text
 * when fields are blank.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using PridaRo.Models;
using PridaRo.Utils;
using WinRT.Interop;

namespace PridaRo;

/// <summary>
/// Finestra che mostra il thread dei messaggi email e apre il messaggio scelto.
/// </summary>
public sealed partial class EmailThreadWindow : WinUIEx.WindowEx
{
    private readonly Microsoft.UI.Xaml.Window ownerWindow;
    private readonly Func<Task<List<TreeViewNode>>> rebuildThread;
    private readonly Func<ArcEntry, Task> openMessage;
    /// <summary>
    /// Set only after both window handles were non-zero and the owner was applied, so the owner is
    /// set at most once.
    /// </summary>
    private bool ownerConfigured;

    public EmailThreadWindow(
        Microsoft.UI.Xaml.Window owner,
        Func<Task<List<TreeViewNode>>> rebuildThread,
        Func<ArcEntry, Task> openMessage)
    {
        ownerWindow = owner;
        this.rebuildThread = rebuildThread;
        this.openMessage = openMessage;
        InitializeComponent();

        Title = StringUtils.GetResString("localizedMessage007E6B49F676");
        AppWindow.Title = StringUtils.GetResString("localizedMessage007E6B49F676");
        AppWindow.SetIcon(System.IO.Path.Combine(AppContext.BaseDirectory, "Assets", "zgxlogo.ico"));
        AppWindow.Resize(new Windows.Graphics.SizeInt32(860, 680));
        // A constructor cannot await, so the load runs in the background and the tree fills when
        // rebuildThread completes.
        _ = LoadThreadAsync();
    }

    /// <summary>Imposta la finestra proprietaria e porta questa finestra in primo piano.</summary>
public void ActivateOwned()
    {
        ConfigureOwner();
        Activate();
        var hwnd = WindowNative.GetWindowHandle(this);
        if (hwnd != IntPtr.Zero)
            SetForegroundWindow(hwnd);
    }

    private async Task LoadThreadAsync()
    {
        // Disabling the button stops a second rebuild from overlapping this one; the finally
        // re-enables it even if rebuildThread throws.
        btnRebuild.IsEnabled = false;
        try
        {
            var nodes = await rebuildThread();
            // Clearing after the await keeps the old tree visible until the new nodes are ready.
            ThreadTree.RootNodes.Clear();
            foreach (var n in nodes)
                ThreadTree.RootNodes.Add(n);
        }
        finally { btnRebuild.IsEnabled = true; }
    }

    private async void btnRebuild_Click(object sender, RoutedEventArgs e)
        => await LoadThreadAsync();

    private void btnClose_Click(object sender, RoutedEventArgs e)
        => Close();

    private async void ThreadTree_DoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
    {
        // The node under the pointer takes priority, and SelectedNode is the fallback when the
        // walk finds nothing. Rows whose content is not an EmailThreadNode with an Entry are
        // ignored and the event is left unhandled.
        if ((FindTreeViewNodeFromOriginalSource(e.OriginalSource as DependencyObject) ?? ThreadTree.SelectedNode)?.Content
                is EmailThreadNode node &&
            node.Entry != null)
        {
            e.Handled = true;
            await openMessage(node.Entry);
        }
    }

    private static TreeViewNode FindTreeViewNodeFromOriginalSource(DependencyObject source)
    {
        // Walks up the visual tree from the tapped element to the root, and the first match wins.
        for (var current = source; current != null; current = VisualTreeHelper.GetParent(current))
        {
            if (current is FrameworkElement element &&
                element.DataContext is TreeViewNode treeNode)
                return treeNode;

            // WinUI's TreeView separa il container dal DataContext della riga. Alcuni
            // eventi provengono da questi elementi e il DataContext può essere ancora vuoto.
            if (current is TreeViewItem item)
            {
                if (item.DataContext is TreeViewNode n1)
                    return n1;
                if (item.Content is TreeViewNode n2)
                    return n2;
            }
        }

        return null;
    }

    /// <summary>Imposta la finestra principale come proprietaria di questa finestra.</summary>
    private void ConfigureOwner()
    {
        // The early returns leave the flag false, so a later call tries again if a handle was
        // still zero.
        if (ownerWindow == null || ownerConfigured)
            return;

        var ownerHwnd = WindowNative.GetWindowHandle(ownerWindow);
        var ownedHwnd = WindowNative.GetWindowHandle(this);
        if (ownerHwnd == IntPtr.Zero || ownedHwnd == IntPtr.Zero)
            return;

        SetWindowOwner(ownedHwnd, ownerHwnd);
        ownerConfigured = true;
    }

    private static void SetWindowOwner(IntPtr windowHwnd, IntPtr ownerHwnd)
    {
        // For a top-level window, GWLP_HWNDPARENT sets the owner, not a child-parent relation.
        const int GWLP_HWNDPARENT = -8;
        // A pointer size of 8 means a 64-bit process, which calls SetWindowLongPtrW. A 32-bit
        // process uses SetWindowLongW with the handle truncated to int.
        if (IntPtr.Size == 8)
            SetWindowLongPtr64(windowHwnd, GWLP_HWNDPARENT, ownerHwnd);
        else
            SetWindowLong32(windowHwnd, GWLP_HWNDPARENT, ownerHwnd.ToInt32());
    }

    [DllImport("user32.dll", EntryPoint = "SetWindowLongPtrW", SetLastError = true)]
    private static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

    [DllImport("user32.dll", EntryPoint = "SetWindowLongW", SetLastError = true)]
    private static extern int SetWindowLong32(IntPtr hWnd, int nIndex, int dwNewLong);

    [DllImport("user32.dll")]
    private static extern bool SetForegroundWindow(IntPtr hWnd);
}

public sealed class EmailThreadNode
{
    public EmailThreadNode(ArcEntry entry)
    {
        Entry = entry;
        // A null entry gives the localized placeholder subject and empty From and Date, so the row
        // still renders.
        Subject = string.IsNullOrWhiteSpace(entry?.EmailSubject)
            ? StringUtils.GetResString("localizedMessage5B5E04A1374B")
            : entry.EmailSubject;
        From = string.IsNullOrWhiteSpace(entry?.EmailFrom) ? string.Empty : entry.EmailFrom;
        Date = entry == null ? string.Empty : entry.FileDateTimeFmt;
    }

    public ArcEntry Entry { get; }
    public string Subject { get; }
    public string From { get; }
    public string Date { get; }
}
