using System.Net;
using System.Runtime.InteropServices;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using MimeKit;
using PridaRo.Utils;
using Windows.Storage.Pickers;
using WinUIEx;

namespace PridaRo;

/// <summary>
/// Shows an e-mail message (.eml): its headers, its body in a web view and its attachments. The same
/// window, left hidden, renders a message to save as PDF or to print.
/// </summary>
public sealed class EmailViewerWindow : WindowEx
{
    private readonly Window? owner;
    private readonly WebView2 body = new();
    private readonly TextBlock header = new() { TextWrapping = TextWrapping.Wrap, IsTextSelectionEnabled = true };
    private readonly StackPanel attachments = new() { Orientation = Orientation.Horizontal, Spacing = 8 };
    private string messageName = "message";
    private nint disabledOwner;

    public EmailViewerWindow() : this(null)
    {
    }

    public EmailViewerWindow(Window? owner)
    {
        this.owner = owner;
        Width = 1000;
        Height = 760;
        var root = new Grid { Padding = new Thickness(12), RowSpacing = 8 };
        root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
        root.Children.Add(header);
        var attachmentScroller = new ScrollViewer
        {
            Content = attachments,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            VerticalScrollBarVisibility = ScrollBarVisibility.Disabled
        };
        Grid.SetRow(attachmentScroller, 1);
        root.Children.Add(attachmentScroller);
        Grid.SetRow(body, 2);
        root.Children.Add(body);
        Content = root;
        Closed += (_, _) =>
        {
            if (disabledOwner != 0)
                EnableWindow(disabledOwner, true);
        };
    }

    /// <summary>
    /// Shows the window over its owner, which stays disabled until this window closes.
    /// </summary>
    public void ActivateModal()
    {
        nint ownerHandle = ModalWindowUtils.AttachToOwner(this, owner);
        if (ownerHandle != 0)
        {
            EnableWindow(ownerHandle, false);
            disabledOwner = ownerHandle;
        }
        this.CenterOnScreen(Width, Height);
        Activate();
    }

    /// <summary>
    /// Shows the message at <paramref name="emlPath"/>; <paramref name="attachmentsFolder"/>, when set, holds
    /// its attachments already taken out of the archive.
    /// </summary>
    public async Task LoadEmailAsync(string emlPath, string displayName, string? archivePath, string? attachmentsFolder)
    {
        var message = await MimeMessage.LoadAsync(emlPath);
        messageName = Path.GetFileNameWithoutExtension(displayName);
        Title = string.IsNullOrWhiteSpace(message.Subject) ? displayName : message.Subject;
        header.Text = string.Join(Environment.NewLine, new[]
        {
            $"From: {message.From}",
            $"To: {message.To}",
            $"Date: {message.Date.LocalDateTime:g}",
            $"Subject: {message.Subject}"
        });

        attachments.Children.Clear();
        if (!string.IsNullOrEmpty(attachmentsFolder) && Directory.Exists(attachmentsFolder))
        {
            foreach (string file in Directory.GetFiles(attachmentsFolder))
            {
                var button = new Button { Content = Path.GetFileName(file), Tag = file };
                button.Click += async (sender, _) =>
                    await Windows.System.Launcher.LaunchFileAsync(await Windows.Storage.StorageFile.GetFileFromPathAsync((string)((Button)sender).Tag));
                attachments.Children.Add(button);
            }
        }

        string html = message.HtmlBody
            ?? $"<pre style=\"white-space: pre-wrap; font-family: Consolas, monospace\">{WebUtility.HtmlEncode(message.TextBody ?? string.Empty)}</pre>";
        await body.EnsureCoreWebView2Async();
        var navigated = new TaskCompletionSource<bool>();
        body.CoreWebView2.NavigationCompleted += (_, args) => navigated.TrySetResult(args.IsSuccess);
        body.CoreWebView2.NavigateToString(html);
        await navigated.Task;
    }

    /// <summary>
    /// Saves the shown message as a PDF file the user picks.
    /// </summary>
    public async Task SaveAsPdfAsync()
    {
        var picker = new FileSavePicker { SuggestedFileName = messageName, DefaultFileExtension = ".pdf" };
        picker.FileTypeChoices.Add("PDF", new List<string> { ".pdf" });
        WinRT.Interop.InitializeWithWindow.Initialize(picker, WinRT.Interop.WindowNative.GetWindowHandle(owner ?? this));
        var file = await picker.PickSaveFileAsync();
        if (file == null)
            return;

        await body.EnsureCoreWebView2Async();
        await body.CoreWebView2.PrintToPdfAsync(file.Path, null);
    }

    /// <summary>
    /// Prints the shown message on the default printer, without a print dialog.
    /// </summary>
    public async Task PrintDirectAsync()
    {
        await body.EnsureCoreWebView2Async();
        await body.CoreWebView2.PrintAsync(null);
    }

    [DllImport("user32.dll")]
    private static extern bool EnableWindow(nint hWnd, bool bEnable);
}
