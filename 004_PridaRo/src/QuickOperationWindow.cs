using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Windowing;
using WinRT.Interop;
using PridaRo.Dialogs;
using PridaRo.Utils;
using Windows.Storage;
using Windows.Storage.Pickers;
using WinUIEx;

namespace PridaRo;

internal sealed class QuickOperationWindow : WindowEx
{
    /// <summary>
    /// Argument arrays that arrive while a command is running wait here, and the loop in Enqueue
    /// takes them in arrival order.
    /// </summary>
    private readonly Queue<string[]> pending = new();
    private readonly Grid root = new();
    /// <summary>
    /// True while the drain loop is active, so later Enqueue calls only add to the queue; it is
    /// never reset because the loop ends by exiting the application.
    /// </summary>
    private bool running;
    /// <summary>
    /// Read by the Closing handler; until the queue is finished every close request is cancelled.
    /// </summary>
    private bool allowClose;
    /// <summary>
    /// These three flags describe the command being run and are read by ShowErrorAsync to choose
    /// the error title.
    /// </summary>
    private bool extracting;
    private bool emailing;
    private bool obfuscating;
    /// <summary>
    /// Shared in-window dialog host; while it is null, ShowMessageAsync uses a plain ContentDialog
    /// instead.
    /// </summary>
    private QuickDialogChrome? dialogChrome;

    /// <summary>
    /// With extractionOnly the dialog chrome exists from the start instead of being created by the
    /// first extraction.
    /// </summary>
    internal QuickOperationWindow(bool extractionOnly = false)
    {
        Title = "ElmeNex X";
        Content = root;
        // The spinner stays as the grid's base content, and dialogs and banners are added on top
        // of it.
        root.Children.Add(new ProgressRing { IsActive = true, Width = 40, Height = 40, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center });
        Width = 740;
        Height = 540;
        AppWindow.SetIcon(Path.Combine(AppContext.BaseDirectory, "zgxlogo.ico"));
        if (AppWindow.Presenter is OverlappedPresenter presenter) { presenter.IsMaximizable = false; presenter.IsResizable = false; }
        // Setting Cancel from allowClose keeps the window open while commands are still queued.
        AppWindow.Closing += (_, args) => args.Cancel = !allowClose;
        if (extractionOnly)
            dialogChrome = new QuickDialogChrome(this, root);
    }

    /// <summary>
    /// Re-entrant: a call made while the loop awaits sees running set, enqueues and returns at
    /// once. For example, two quick calls give one loop that handles both arrays in turn.
    /// </summary>
    internal async void Enqueue(string[] arguments)
    {
        pending.Enqueue(arguments);
        if (running) return;
        running = true;
        try
        {
            while (pending.Count > 0)
            {
                try
                {
                    string[] next = pending.Dequeue();
                    extracting = ShellCommandRequest.IsQuickExtraction(next);
                    emailing = QuickOperationRequest.IsEmailCommand(next);
                    obfuscating = QuickOperationRequest.IsObfuscationCommand(next);
                    if (!obfuscating && dialogChrome is not null)
                        dialogChrome.ArchivePath = null;
                    if (obfuscating)
                    {
                        ReleaseChannel.RequireFinalFeature();
                        await ExecuteObfuscationAsync(ShellCommandRequest.Parse(next));
                        continue;
                    }
                    if (emailing)
                    {
                        // Single throws unless exactly one path was given; the catch below reports
                        // that like any other failure.
                        string target = ShellCommandRequest.Parse(next).Paths.Single();
                        // The extension check ignores case, so ".ZIP" passes whenever ".zip" is in
                        // the filter list.
                        if (!FileUtils.OpenFileFilters.Contains(Path.GetExtension(target), StringComparer.OrdinalIgnoreCase))
                            throw new InvalidDataException(StringUtils.GetResString("localizedMessageC0221EFF494B"));
                        // The window is hidden while the email composer runs.
                        AppWindow.Hide(); await ArchiveEmailService.ComposeAsync(target);
                        continue;
                    }
                    if (extracting)
                    {
                        dialogChrome ??= new QuickDialogChrome(this, root);
                        await ExecuteExtractionAsync(ShellCommandRequest.Parse(next));
                        continue;
                    }
                    // Adding to an archive starts without chrome, so any message here falls back
                    // to a ContentDialog.
                    dialogChrome?.Dispose();
                    dialogChrome = null;
                    var request = await QuickOperationRequest.ReadAsync(next);
                    await ExecuteAsync(request);
                }
                catch (OperationCanceledException) { }
                catch (Exception exception)
                {
                    // A failed command is logged and shown, then the loop goes on with the next
                    // queued command; cancellations are skipped silently.
                    ApplicationLog.Write("Quick operation failed", exception);
                    await ShowErrorAsync(exception);
                }
            }
        }
        finally
        {
            // allowClose must be set first, or the Closing handler would cancel this Close.
            allowClose = true;
            Close();
            Microsoft.UI.Xaml.Application.Current.Exit();
        }
    }

    /// <summary>
    /// Displays a zip-bomb warning banner inline in the shell-context window.
    /// </summary>
    internal void ShowZipBombWarning(string title, string message)
    {
        // Added as a bottom-aligned child of the root grid, so the banner overlays the spinner
        // instead of replacing it.
        root.Children.Add(new Microsoft.UI.Xaml.Controls.InfoBar
        {
            Title = title,
            Message = message,
            Severity = Microsoft.UI.Xaml.Controls.InfoBarSeverity.Warning,
            IsClosable = true,
            IsOpen = true,
            VerticalAlignment = VerticalAlignment.Bottom,
        });
    }

    /// <summary>
    /// Checks the target archive, then runs the compression dialog, optional extreme options and
    /// the progress dialog, inside a temporary session folder.
    /// </summary>
    private async Task ExecuteAsync(QuickOperationRequest request)
    {
        StorageFile archive = await StorageFile.GetFileFromPathAsync(request.ArchivePath);
        // Block an already-obfuscated archive so a quick add does not re-pack it
        // into a double-protected container.
        if (FileUtils.IsZipType(archive.Path) && FileUtils.IsZipObfuscated(archive.Path))
            throw new InvalidDataException(StringUtils.GetResString("cbAddBtnObfuscatedZipTipMessage"));
        // The bomb scan runs only for zip archives and only when the preference is on. The window
        // is shown first because the scan needs root.XamlRoot.
        if (FileUtils.IsZipType(archive.Path) && new PrefUtilsIni().SecurityEnableZipBombCheck)
        {
            await ShowHostAsync();
            dialogChrome ??= new QuickDialogChrome(this, root);
            try
            {
                // A false scan result ends the add quietly. The chrome is disposed either way, so
                // later messages use a ContentDialog.
                if (!await FileUtils.ScanForBomb(archive.Path, root.XamlRoot!, showSafeResult: false,
                    alert => dialogChrome.ShowSecurityAlertAsync(alert)))
                {
                    return;
                }
            }
            finally
            {
                dialogChrome.Dispose();
                dialogChrome = null;
            }
        }
        List<IStorageItem> items = [];
        foreach (string source in request.SourcePaths)
        {
            // A path that is not a directory is opened as a file; if it is neither, the failure
            // reaches the catch in Enqueue.
            if (Directory.Exists(source))
                items.Add(await StorageFolder.GetFolderFromPathAsync(source));
            else
                items.Add(await StorageFile.GetFileFromPathAsync(source));
        }
        // Dedicated per-operation session folder, removed once the add is done.
        string pageGuid = Guid.NewGuid().ToString("N");
        string session = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "ElmeNex X", "QuickOperations", pageGuid);
        // Each run gets a fresh folder named by a new GUID, so concurrent quick operations do not
        // share one.
        Directory.CreateDirectory(session);
        try
        {
            // The compression library path is set before the compression dialog is created.
            SevenZip.SevenZipBase.SetLibraryPath(FileUtils.GetSevenZipLibs("QuickOperation"));
            // The window stays hidden while the modal compression dialog is open and is shown
            // again only if the user continues.
            AppWindow.Hide();
            dlgCompression compression = new()
            {
                ArcFile = archive, StorageItems = items, Session = session,
                PageGuid = pageGuid, ArchiveTargetPath = string.Empty,
                UseDragDropPathPolicy = true, IsShownInSwitchers = true
            };
            await compression.ShowModalAsync();
            // Cancelling here still reaches the finally, which removes the session folder.
            if (!compression.DoContinue) return;
            await ShowHostAsync();
            var parcel = compression.compParcel;
            // Only the Brutal level asks for extra options, and cancelling that dialog aborts the
            // whole add.
            if (parcel.cZipCompressionLevel == ComprEnums.zipComprLevel.Brutal)
            {
                var extreme = new dlgUpxOptions { XamlRoot = root.XamlRoot };
                await extreme.ShowAsync();
                if (!extreme.DoContinue) return;
                parcel.cUpxOptions = extreme.Options;
            }
            dlgComprProgress progress = new()
            {
                XamlRoot = root.XamlRoot, cParcel = parcel,
                DoObfuscation = compression.DoObfuscation,
                DoStrictObfuscation = compression.DoStrictObfuscation
            };
            await progress.ShowAsync();
            // Only error-severity notifications from the progress dialog are repeated as a
            // message.
            if (progress.HasNotification &&
                progress.NotificationSeverity == InfoBarSeverity.Error)
            {
                await ShowMessageAsync(
                    progress.NotificationTitle,
                    progress.NotificationMessage);
            }
        }
        finally
        {
            // Deletion failures from IO or access errors are ignored so they cannot replace the
            // result of the add.
            try { Directory.Delete(session, true); }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { }
        }
    }

    /// <summary>
    /// Passes ShowHostAsync and ShowMessageAsync as callbacks so the extraction can show this
    /// window and its messages.
    /// </summary>
    private Task ExecuteExtractionAsync(ShellCommandRequest request) =>
        ShellExtractionOperation.ExecuteAsync(
            request, this, root, dialogChrome, ShowHostAsync, ShowMessageAsync);


    private async Task ShowHostAsync()
    {
        this.CenterOnScreen();
        AppWindow.Show();
        Activate();
        // Polls up to 300 times at 16 ms, about 4.8 seconds, because XamlRoot stays null until the
        // content is loaded.
        for (int attempt = 0; root.XamlRoot is null && attempt < 300; attempt++)
            await Task.Delay(16);
        if (root.XamlRoot is null)
            throw new InvalidOperationException(
                "The quick-operation window could not initialize its XAML root.");
    }
    
    internal Task ShowErrorAsync(Exception error) =>
        ShowMessageAsync(
            obfuscating ? StringUtils.GetResString("shellObfuscationErrorTitle")
            : emailing ? StringUtils.GetResString("shellEmailErrorTitle")
            : extracting ? StringUtils.GetResString("shellExtractionErrorTitle")
            : StringUtils.GetResString("dlgComprProgressErrorTitle"),
            error.Message);

    private async Task ShowMessageAsync(string title, string message)
    {
        await ShowHostAsync();
        // Use the dialog chrome when it is active; otherwise fall back to a
        // plain content dialog.
        if (dialogChrome is not null)
        {
            await dialogChrome.ShowMessageAsync(title, message);
        }
        else
        {
            // XamlRoot is not null here, because ShowHostAsync would have thrown otherwise.
            ContentDialog dialog = new() { XamlRoot = root.XamlRoot!, Title = title, Content = message, CloseButtonText = "OK" };
            await dialog.ShowAsync();
        }
    }

    /// <summary>
    /// Asks for the obfuscation options (strict names, exported names, archive
    /// password) and runs the obfuscation while the host window stays open.
    /// </summary>
    private async Task ExecuteObfuscationAsync(ShellCommandRequest request)
    {
        // Only the first path of the request is used.
        string path = request.Paths[0];
        dialogChrome ??= new QuickDialogChrome(this, root);
        dialogChrome.ArchivePath = path;
        if (request.CommandId == "remove-obfuscation")
        {
            await ExecuteRestorationAsync(path);
            return;
        }
        // The inspection runs off the UI thread; a true result means the archive password must be
        // entered before starting.
        bool encrypted = await Task.Run(() => ShellObfuscationService.Inspect(path, false));
        await ShowHostAsync();
        StackPanel content = new() { Spacing = 8 };
        content.Children.Add(new TextBlock { Text = StringUtils.GetResString("localizedMessageC4771F6425A5"), TextWrapping = TextWrapping.Wrap });
        CheckBox strict = new() { Content = StringUtils.GetResString("localizedMessage575E333A0092") };
        CheckBox export = new() { Content = StringUtils.GetResString("localizedMessage0B7BE3D5A1D0"), IsChecked = true };
        content.Children.Add(strict);
        content.Children.Add(export);
        content.Children.Add(new TextBlock { Text = StringUtils.GetResString("localizedMessage5EAE285ED6F7"), TextWrapping = TextWrapping.Wrap, FontSize = 12 });
        PasswordBox password = new() { Header = StringUtils.GetResString("localizedMessage50F43938E55A") };
        // The password box is added only for encrypted archives, so otherwise the password stays
        // empty.
        if (encrypted) content.Children.Add(password);
        Button start = new()
        {
            Content = StringUtils.GetResString("localizedMessage83282C1AACFB"),
            IsEnabled = !encrypted
        };
        // Each change re-enables Start only while the password is non-empty.
        password.PasswordChanged += (_, _) => start.IsEnabled = !string.IsNullOrEmpty(password.Password);
        // A false result means the user cancelled, and nothing is changed.
        if (!await dialogChrome.ShowOptionsAsync(StringUtils.GetResString("localizedMessageD657731A5304"), content, start,
            StringUtils.GetResString("commonCancel")))
            return;
        // The control values are read on the UI thread before the background task, which must not
        // touch the controls.
        bool strictNames = strict.IsChecked == true;
        bool exportNames = export.IsChecked == true;
        string archivePassword = password.Password;
        // A null result gives the plain completion message; otherwise the returned extraction
        // password is added on a new line.
        string? extractionPassword = await dialogChrome.RunBusyAsync(
            StringUtils.GetResString("localizedMessageE87EE6789C9B"),
            () => Task.Run(() => ShellObfuscationService.Execute(path, strictNames, exportNames, archivePassword)));
        await ShowMessageAsync(StringUtils.GetResString("localizedMessage39A08CCDF7AE"),
            extractionPassword is null
                ? StringUtils.GetResString("localizedMessageD87BDFD455CC")
                : StringUtils.GetResString("localizedMessage2C64D46BF90C") + Environment.NewLine + extractionPassword);
    }

    private async Task ExecuteRestorationAsync(string path)
    {
        bool encrypted = await Task.Run(() =>
        {
            return ShellObfuscationService.Inspect(path, true);
        });
        await ShowHostAsync();
        StackPanel content = new() { Spacing = 8 };
        content.Children.Add(new TextBlock { Text = StringUtils.GetResString("localizedMessage001DC856D989"), TextWrapping = TextWrapping.Wrap });
        TextBlock selected = new() { Text = StringUtils.GetResString("localizedMessage789E81011440"), TextWrapping = TextWrapping.Wrap, Height = 36 };
        Button pick = new() { Content = StringUtils.GetResString("localizedMessage66FDDA48BB9F") };
        PasswordBox password = new() { Header = StringUtils.GetResString("localizedMessage50F43938E55A") };
        Button start = new() { Content = StringUtils.GetResString("localizedMessage128C2B0649BD"), IsEnabled = false };
        string? recoveryPath = null;
        // The picker needs this window's handle in a desktop app and accepts only .deob files; a
        // picker error is shown in the label instead of being thrown.
        pick.Click += async (_, _) =>
        {
            try
            {
                FileOpenPicker picker = new();
                InitializeWithWindow.Initialize(picker, WindowNative.GetWindowHandle(this));
                picker.FileTypeFilter.Add(".deob");
                StorageFile? restore = await picker.PickSingleFileAsync();
                if (restore is not null)
                {
                    recoveryPath = restore.Path; selected.Text = restore.Name;
                    // Start needs a chosen recovery file and, for an encrypted archive, a
                    // non-empty password; the password handler below applies the same rule.
                    start.IsEnabled = !encrypted || !string.IsNullOrEmpty(password.Password);
                }
            }
            catch (Exception ex) { selected.Text = ex.Message; }
        };
        password.PasswordChanged += (_, _) => start.IsEnabled = recoveryPath is not null &&
            (!encrypted || !string.IsNullOrEmpty(password.Password));
        content.Children.Add(pick); content.Children.Add(selected);
        if (encrypted) content.Children.Add(password);
        if (!await dialogChrome!.ShowOptionsAsync(StringUtils.GetResString("localizedMessage38CC7FBDF128"), content, start,
            StringUtils.GetResString("commonCancel"))) return;
        // The password is read on the UI thread before the background restore starts.
        string archivePassword = password.Password;
        await dialogChrome.RunBusyAsync(StringUtils.GetResString("localizedMessageA798E480F5DF"),
            () => Task.Run(() =>
            {
                // recoveryPath is set here because Start can only be enabled after a file is
                // picked.
                ShellObfuscationService.Restore(path, recoveryPath!, archivePassword);
                return true;
            }));
        await ShowMessageAsync(StringUtils.GetResString("localizedMessage858065EDD0BA"),
            StringUtils.GetResString("localizedMessageD1856302E688"));
    }
}
