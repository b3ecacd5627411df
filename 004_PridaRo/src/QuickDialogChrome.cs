using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using PridaRo.Dialogs;
using PridaRo.Utils;

namespace PridaRo;

/// <summary>
/// The dialogs of a quick operation (Explorer verbs, quick add, obfuscation) shown over the root grid
/// of their host window. Built by both programs (the main program and the Explorer host).
/// Only one dialog is open at a time: a request made while another is open waits for it to close.
/// </summary>
internal sealed class QuickDialogChrome : IDisposable
{
    private readonly Window owner;
    private readonly Grid root;
    private readonly SemaphoreSlim gate = new(1, 1);
    private ContentDialog? open;

    internal QuickDialogChrome(Window owner, Grid root)
    {
        this.owner = owner;
        this.root = root;
    }

    /// <summary>
    /// The archive the current request works on; while set, its file name follows each dialog title.
    /// </summary>
    internal string? ArchivePath { get; set; }

    /// <summary>
    /// Shows a zip-bomb alert's content in a dialog of its own, closed by the user.
    /// </summary>
    internal Task ShowSecurityAlertAsync(dlgZipBombAlert alert) =>
        ShowAsync(new ContentDialog
        {
            Title = Caption(StringUtils.GetResString("zipBombWarningInfoTitle")),
            Content = alert.TakeStandaloneContent(),
            CloseButtonText = StringUtils.GetResString("commonClose")
        });

    internal Task ShowMessageAsync(string title, string message) =>
        ShowAsync(new ContentDialog
        {
            Title = Caption(title),
            Content = new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap },
            CloseButtonText = StringUtils.GetResString("commonOkButton")
        });

    /// <summary>
    /// Shows the caller's option controls with its start button under them; true when the user
    /// pressed start, false when the dialog was cancelled.
    /// </summary>
    internal async Task<bool> ShowOptionsAsync(string title, UIElement content, Button start, string cancelText)
    {
        StackPanel layout = new() { Spacing = 12 };
        layout.Children.Add(content);
        start.HorizontalAlignment = HorizontalAlignment.Right;
        layout.Children.Add(start);
        ContentDialog dialog = new() { Title = Caption(title), Content = layout, CloseButtonText = cancelText };
        bool started = false;
        RoutedEventHandler onStart = (_, _) =>
        {
            started = true;
            dialog.Hide();
        };
        start.Click += onStart;
        try
        {
            await ShowAsync(dialog);
        }
        finally
        {
            start.Click -= onStart;
        }
        return started;
    }

    /// <summary>
    /// Runs the work behind a busy dialog the user cannot dismiss, and returns its result; the dialog
    /// closes when the work ends, also when it fails.
    /// </summary>
    internal async Task<T> RunBusyAsync<T>(string message, Func<Task<T>> work)
    {
        StackPanel layout = new() { Orientation = Orientation.Horizontal, Spacing = 12 };
        layout.Children.Add(new ProgressRing { IsActive = true, Width = 32, Height = 32 });
        layout.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, VerticalAlignment = VerticalAlignment.Center });
        ContentDialog dialog = new() { Title = ArchivePath is null ? null : Path.GetFileName(ArchivePath), Content = layout };
        bool done = false;
        dialog.Closing += (_, args) => args.Cancel = !done;
        Task shown = ShowAsync(dialog);
        try
        {
            return await work();
        }
        finally
        {
            done = true;
            dialog.Hide();
            await shown;
        }
    }

    /// <summary>
    /// Runs a step that opens a window of the system's own (a folder picker owned by the host) with
    /// the host window hidden, and shows the host again afterwards.
    /// </summary>
    internal async Task<T> RunWithInvisibleOwnerAsync<T>(Func<Task<T>> action)
    {
        bool visible = owner.AppWindow.IsVisible;
        if (visible)
            owner.AppWindow.Hide();
        try
        {
            return await action();
        }
        finally
        {
            if (visible)
            {
                owner.AppWindow.Show();
                owner.Activate();
            }
        }
    }

    /// <summary>
    /// Shows the extraction progress dialog; the task ends when CloseProgress closes it.
    /// </summary>
    internal Task ShowProgressAsync(dlgExtrProgress progress) => ShowAsync(progress);

    internal void CloseProgress(dlgExtrProgress progress) => progress.Hide();

    /// <summary>
    /// Closes the dialog the chrome still has open, if any.
    /// </summary>
    public void Dispose() => open?.Hide();

    private string Caption(string title) =>
        ArchivePath is null ? title : title + " - " + Path.GetFileName(ArchivePath);

    private async Task ShowAsync(ContentDialog dialog)
    {
        await gate.WaitAsync();
        try
        {
            dialog.XamlRoot ??= root.XamlRoot;
            open = dialog;
            await dialog.ShowAsync();
        }
        finally
        {
            open = null;
            gate.Release();
        }
    }
}
