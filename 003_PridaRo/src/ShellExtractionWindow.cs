/*
 * Hosts shell extraction requests in a window that handles queued argument sets one at a time and
 * shuts the application down once the queue stays empty. Enqueue runs as a single drain loop
 * guarded by running, so later calls only add to pending. Each request is parsed, checked to be an
 * extraction command and passed to the extraction operation, together with callbacks that show the
 * window or a message. The window cancels user close requests until the drain ends.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using WinUIEx;
using PridaRo.Utils;

namespace PridaRo;

internal sealed class ShellExtractionWindow : WindowEx
{
    private readonly Grid root = new();
    private readonly System.Collections.Generic.Queue<string[]> pending = new();
    private readonly QuickDialogChrome chrome;
    private bool running;
    private bool allowClose;

    internal event Action? ClosingAfterDrain;

    internal ShellExtractionWindow()
    {
        Title = "ElmeNex X";
        Content = root;
        AppWindow.SetIcon(Path.Combine(AppContext.BaseDirectory, "zgxlogo.ico"));
        chrome = new QuickDialogChrome(this, root);
        // Close attempts are cancelled until the drain's teardown sets allowClose.
        AppWindow.Closing += (_, args) => args.Cancel = !allowClose;
    }

    internal async void Enqueue(string[] arguments)
    {
        pending.Enqueue(arguments);
        // A drain is already active and will pick up this entry.
        if (running)
            return;
        running = true;
        try
        {
            while (true)
            {
                // Waits 150 ms once for late arrivals before ending, so activations arriving close
                // together share one window.
                if (pending.Count == 0)
                {
                    await Task.Delay(150);
                    if (pending.Count == 0)
                        break;
                }
                try
                {
                    ShellCommandRequest request = ShellCommandRequest.Parse(pending.Dequeue());
                    if (!ShellCommandRequest.IsExtractionCommand(request.CommandId))
                        throw new NotSupportedException("This host accepts only extraction commands.");
                    ApplicationLog.Write("Explorer host processing " + request.CommandId);
                    await ShellExtractionOperation.ExecuteAsync(request, this, root, chrome, ShowHostAsync, ShowMessageAsync);
                }
                catch (OperationCanceledException)
                {
                    // A cancelled request is skipped without showing an error.
                    continue;
                }
                catch (Exception failure)
                {
                    ApplicationLog.Write("Explorer extraction failed", failure);
                    await ShowErrorAsync(failure);
                }
            }
        }
        finally
        {
            // Teardown runs even after failures: subscribers release the instance key, then the
            // chrome is disposed, closing is allowed, the window closes and the app exits.
            ClosingAfterDrain?.Invoke();
            chrome.Dispose();
            allowClose = true;
            Close();
            Application.Current.Exit();
        }
    }

    /// <summary>
    /// Adds a closable warning bar at the bottom, with the score as a percentage; a score of 85
    /// gives the title followed by (85%).
    /// </summary>
    internal void ShowSecurityWarning(int score, string decision, string report) =>
        root.Children.Add(new InfoBar
        {
            Title = $"{StringUtils.GetResString("zipBombWarningInfoTitle")} ({score}%)",
            Message = decision + Environment.NewLine + report.Trim(),
            Severity = InfoBarSeverity.Warning,
            IsOpen = true,
            IsClosable = true,
            VerticalAlignment = VerticalAlignment.Bottom
        });

    internal Task ShowErrorAsync(Exception exception) =>
        ShowMessageAsync(StringUtils.GetResString("shellExtractionErrorTitle"), exception.Message);

    private async Task ShowMessageAsync(string title, string message)
    {
        await ShowHostAsync();
        await chrome.ShowMessageAsync(title, message);
    }

    private async Task ShowHostAsync() {
        this.CenterOnScreen();
        AppWindow.Show();
        Activate();
        int attempt = 0;
        // Polls every 16 ms, up to 300 times (about 4.8 seconds), until the XAML root exists, then
        // throws if it never appears.
        while (root.XamlRoot == null) {
            if (attempt >= 300)
                throw new InvalidOperationException("The extraction window could not initialize its XAML root.");
            await Task.Delay(16);
            attempt++;
        }
    }
}
