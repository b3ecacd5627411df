/*
 * Sets up the application process: the constructor installs archive-operation callbacks, picks the
 * UI language and hooks exception logging, and OnLaunched chooses a window from the command line.
 * A "contents" shell command opens an archive-contents window directly; other launches register
 * under one of two instance keys, so a later launch hands its activation to the process already
 * holding that key and exits. Activations that arrive before m_window is assigned are queued under
 * activationGate and replayed once a window exists, so m_window, the queue and
 * MainInstance_Activated all rely on that one lock.
 */
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using System.Diagnostics;
using System;
using System.IO;
using System.Threading.Tasks;
using Windows.Graphics;
using Microsoft.Windows.AppLifecycle;
using WinUIEx;
using Windows.ApplicationModel.Activation;
using System.Linq;
using PridaRo.Utils;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Windows.Globalization;

// To learn more about WinUI 3, see https://docs.microsoft.com/windows/apps/winui/winui3/.
namespace PridaRo
{
    /// <summary>
    /// Provides application-specific behavior to supplement the default Application class.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Main launches and quick-operation launches use different keys, so a quick launch never
        /// redirects into a running main window, and the reverse.
        /// </summary>
        private const string InstanceKey = "PridaRo.MainInstance.Alpha";
        private const string QuickInstanceKey = "PridaRo.QuickOperations.Alpha";

        public WindowEx? m_window;

        /// <summary>
        /// Set only by ClearTempFolderOnStartupIfNeeded from what ClearZgCache returns; it stays 0
        /// for quick and contents launches because they return before the cleanup.
        /// </summary>
        public static long StartupCleanupBytes { get; private set; }

        /// <summary>
        /// Initializes the singleton application object. This is the first line of authored code
        /// executed, and as such is the logical equivalent of main() or WinMain().
        /// </summary>
        public App()
        {
            // Makes relative paths resolve against the executable folder, whatever folder the
            // shell started the process in.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            PridaRo.Utils.OperationEnvironment.SecurityWarning = ZipBombPresentation.ShowWarning;
            PridaRo.Utils.OperationEnvironment.SecurityAttention = ZipBombPresentation.NotifyIfBackground;
            PridaRo.Utils.OperationEnvironment.ArchiveIcon = path => FileUtils.GetFileIcon(
                path,
                FileUtils.mIconSize.mXLarge);
            // A lambda, so callers read m_window when they invoke it, after OnLaunched has
            // assigned it, rather than the null it holds during construction.
            PridaRo.Utils.OperationEnvironment.Window = () => m_window;
            PridaRo.Utils.OperationEnvironment.BeginOperation = PridaRo.MainWindow.BeginArchiveOperation;
            PridaRo.Utils.OperationEnvironment.EndOperation = PridaRo.MainWindow.EndArchiveOperation;
            string language = new PrefUtilsIni().ApplicationLanguage;
            if (string.IsNullOrEmpty(language))
            {
                string? preferred = Windows.System.UserProfile.GlobalizationPreferences.Languages
                    .FirstOrDefault(tag => tag.Equals("it", StringComparison.OrdinalIgnoreCase) || tag.StartsWith("it-", StringComparison.OrdinalIgnoreCase) || tag.Equals("en", StringComparison.OrdinalIgnoreCase) || tag.StartsWith("en-", StringComparison.OrdinalIgnoreCase));
                // A stored language wins; otherwise the first Italian or English entry in the
                // user's list decides. Example: ["de-DE", "it-CH"] gives "it-IT", and ["de-DE"]
                // alone gives null and so "en-US".
                language = preferred?.StartsWith("it", StringComparison.OrdinalIgnoreCase) == true ? "it-IT" : "en-US";
            }
            // Applies the choice to Windows resource lookup and to the .NET UI culture; the
            // default culture covers threads created later, CurrentUICulture the current thread.
            ApplicationLanguages.PrimaryLanguageOverride = language;
            CultureInfo culture = CultureInfo.GetCultureInfo(language);
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            CultureInfo.CurrentUICulture = culture;
            UnhandledException += App_UnhandledException;
            AppDomain.CurrentDomain.UnhandledException += (_, eventArgs) => ApplicationLog.Write("Unhandled process exception", eventArgs.ExceptionObject as Exception);
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            DesktopToastHelper.Initialize();
            this.InitializeComponent();
        }

        /// <summary>
        /// Every XAML exception is marked handled so the app keeps running; cancellations are
        /// dropped silently, and any other exception is logged and shown in whichever window type
        /// is current.
        /// </summary>
        private void App_UnhandledException(object sender, Microsoft.UI.Xaml.UnhandledExceptionEventArgs e)
        {
            if (e.Exception is OperationCanceledException)
            {
                e.Handled = true;
                return;
            }

            e.Handled = true;
            ApplicationLog.Write("Unhandled XAML exception", e.Exception);
            (m_window as MainWindow)?.ShowApplicationError(e.Exception);
            if (m_window is QuickOperationWindow quickWindow)
            {
                _ = quickWindow.ShowErrorAsync(e.Exception);
            }
        }

        /// <summary>
        /// All unobserved task exceptions are marked observed and logged, cancellations included,
        /// but only non-cancellation base exceptions reach the main window.
        /// </summary>
        private void TaskScheduler_UnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs e)
        {
            e.SetObserved();
            ApplicationLog.Write("Unobserved task exception", e.Exception);
            if (e.Exception.GetBaseException() is not OperationCanceledException)
            {
                (m_window as MainWindow)?.ShowApplicationError(e.Exception.GetBaseException());
            }
        }

        /// <summary>
        /// Invoked when the application is launched.
        /// </summary>
        /// <param name="args">Details about the launch request and process.</param>
        protected override void OnLaunched(Microsoft.UI.Xaml.LaunchActivatedEventArgs args)
        {
            AdminPolicyService.Refresh();
            // Skip(1) drops the program path, so index 0 is the first user argument.
            string[]? commandLine = Environment.GetCommandLineArgs().Skip(1).ToArray();
            // Only a second argument of exactly "contents" takes this branch, which registers no
            // instance key and uses no activation queue, so each such launch gets its own process
            // and window.
            if (ShellCommandRequest.IsShellCommand(commandLine) && commandLine.Length > 1 && commandLine[1] == "contents")
            {
                if (!AlphaPreviewConsent.Confirm()) { Exit(); return; }

                var contentsWindow = new ArchiveContentsWindow();
                m_window = contentsWindow;
                contentsWindow.Activate();
                _ = contentsWindow.DispatcherQueue.TryEnqueue(() => contentsWindow.OpenAsync(commandLine));
                return;
            }

            bool quickLaunch = PridaRo.Utils.QuickOperationRequest.IsQuickCommand(commandLine!);
            ApplicationLog.Write($"Launching version {typeof(App).Assembly.GetName().Version}; debugger={Debugger.IsAttached}; quick={quickLaunch}");

            var activationArgs =
                AppInstance.GetCurrent().GetActivatedEventArgs();
            // Whichever process registers a key first owns it; the result's IsCurrent tells
            // whether that is this process.
            var mainInstance = AppInstance.FindOrRegisterForKey(
                quickLaunch ? QuickInstanceKey : InstanceKey);
            if (!mainInstance.IsCurrent)
            {
                if (!quickLaunch)
                {
                    // Only non-quick launches send the restore signal, which the main instance
                    // receives through StartListening.
                    SingleInstanceRestoreSignal.Signal();
                }
                // Blocks until the redirection finishes, so the process cannot exit before the
                // running instance has received the arguments.
                mainInstance.RedirectActivationToAsync(activationArgs).AsTask().Wait();
                Exit();
                return;
            }

            // Attached before the consent prompt and window creation, so activations redirected
            // meanwhile land in earlyActivations instead of being lost.
            mainInstance.Activated += MainInstance_Activated;
            if (!AlphaPreviewConsent.Confirm())
            {
                // Releasing the key lets a later launch become the owning instance instead of
                // redirecting to this exiting process.
                mainInstance.UnregisterKey();
                Exit();
                return;
            }

            if (quickLaunch)
            {
                var quickWindow = new QuickOperationWindow(
                    ShellCommandRequest.IsQuickExtraction(commandLine) || PridaRo.Utils.QuickOperationRequest.IsObfuscationCommand(commandLine!));
                // Assigned under the lock so a concurrent activation sees either null and queues
                // itself, or the window.
                lock (activationGate) { m_window = quickWindow; }
                quickWindow.Activate();
                _ = quickWindow.DispatcherQueue.TryEnqueue(() => quickWindow.Enqueue(commandLine!));
                ReplayEarlyActivations();
                return;
            }

            // Runs only on a full main-window launch.
            ClearTempFolderOnStartupIfNeeded();

            var window = new MainWindow();
            lock (activationGate) { m_window = window; }
            SingleInstanceRestoreSignal.StartListening(() => window.DispatcherQueue.TryEnqueue(window.RestoreMainWindowToForeground));
            window.Activate();
            _ = window.DispatcherQueue.TryEnqueue(() => window.HandleArchiveLaunchArguments(commandLine!));
            ReplayEarlyActivations();
        }

        private static void ClearTempFolderOnStartupIfNeeded()
        {
            StartupCleanupBytes = FileUtils.ClearZgCache();
        }

        /// <summary>
        /// Guards m_window assignment and earlyActivations against activations that arrive on other
        /// threads.
        /// </summary>
        private readonly object activationGate = new();
        private readonly Queue<AppActivationArguments> earlyActivations = new();

        /// <summary>
        /// Holds the lock while calling the handler; Monitor locks are re-entrant, so the handler's
        /// own lock succeeds, and with m_window now set each queued entry is dispatched in arrival
        /// order rather than queued again.
        /// </summary>
        private void ReplayEarlyActivations()
        {
            lock (activationGate)
            {
                while (earlyActivations.Count > 0)
                MainInstance_Activated(this, earlyActivations.Dequeue());
            }
        }

        /// <summary>
        /// After the null check the lock is released and the window type decides routing: a quick
        /// window takes only launch activations, as parsed arguments; a main window is first
        /// brought to the foreground and then opens any launch arguments; a contents window ignores
        /// activations.
        /// </summary>
        private void MainInstance_Activated(
            object? sender,
            AppActivationArguments args)
        {
            lock (activationGate)
            {
                // Explorer may signal before the first window is assigned; never drop the request.
                if (m_window is null)
                {
                    earlyActivations.Enqueue(args);
                    return;
                }
            }
            if (m_window is QuickOperationWindow quickWindow &&
                args.Data is ILaunchActivatedEventArgs quickLaunch)
            {
                string[] arguments = LaunchArguments.Parse(quickLaunch.Arguments);
                _ = quickWindow.DispatcherQueue.TryEnqueue(() => quickWindow.Enqueue(arguments));
                return;
            }
            if (m_window is MainWindow mainWindow)
            {
                _ = mainWindow.DispatcherQueue.TryEnqueue(mainWindow.RestoreMainWindowToForeground);
                if (args.Data is ILaunchActivatedEventArgs launch)
                {
                    _ = mainWindow.DispatcherQueue.TryEnqueue(() => mainWindow.OpenAssociatedArchiveArguments(launch.Arguments));
                }
            }

        }
        /// <summary>
        /// Gets the window of the current application.
        /// </summary>
        public WindowEx MainWindow { get => m_window!; }

    }
}
