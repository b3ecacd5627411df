/*
 * Starts a single-instance extraction host. The constructor sets the working directory and UI
 * language and routes unhandled exceptions to the window. On launch, a second process forwards its
 * activation to the instance that owns the key and exits; the owner asks for consent and builds
 * the window. Argument sets from its own command line and from redirected activations all go
 * through Dispatch. Dispatch buffers them under a shared lock until the window exists, then posts
 * each one to the window's dispatcher queue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Windows.System.UserProfile;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Markup;
using Microsoft.Windows.AppLifecycle;
using Microsoft.Windows.ApplicationModel.WindowsAppRuntime.Common;
using Microsoft.Windows.Globalization;
using PridaRo.Utils;
using PridaRo.ElmeNex_Shell_XamlTypeInfo;

namespace PridaRo;

public partial class ShellApp : Application
{
    /// <summary>
    /// Guards window and earlyActivations together, because redirected activations can arrive on
    /// another thread while launch is still building the window.
    /// </summary>
    private readonly object activationGate = new();
    private readonly List<string[]> earlyActivations = new();
    private ShellExtractionWindow? window;
    private AppInstance? instance;

    public ShellApp()
    {
        // Makes relative paths resolve against the install folder rather than the caller's
        // directory.
        Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        string? shellLanguage = new PrefUtilsIni().ApplicationLanguage;
        // With no saved language, the first user preference starting with it or en decides. For
        // example, [de-DE, it-CH, en-US] gives it-IT, while no match or an en tag first gives
        // en-US.
        if (string.IsNullOrEmpty(shellLanguage))
            shellLanguage = GlobalizationPreferences.Languages.FirstOrDefault(tag =>
                tag.StartsWith("it", StringComparison.OrdinalIgnoreCase) ||
                tag.StartsWith("en", StringComparison.OrdinalIgnoreCase)) is { } preferred && preferred.StartsWith("it", StringComparison.OrdinalIgnoreCase)
                ? "it-IT" : "en-US";
        ApplicationLanguages.PrimaryLanguageOverride = shellLanguage;
        System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(shellLanguage);
        InitializeComponent();
        UnhandledException += (_, args) =>
        {
            ApplicationLog.Write("Unhandled Explorer host exception", args.Exception);
            // Cancellation is swallowed silently. Other exceptions are marked handled and shown
            // only once a window exists; before that they stay unhandled.
            if (args.Exception is OperationCanceledException)
            {
                args.Handled = true;
            }
            else if (window != null)
            {
                args.Handled = true;
                _ = window.ShowErrorAsync(args.Exception);
            }
        };
    }

    protected override void OnLaunched(LaunchActivatedEventArgs args)
    {
        ApplicationLog.Write("Explorer host launched: " + Environment.ProcessPath);
        instance = AppInstance.FindOrRegisterForKey("PridaRo.Shell.Extraction.Alpha");
        // Another process already owns the key, so this one forwards its activation there and
        // quits.
        if (!instance.IsCurrent)
        {
            instance.RedirectActivationToAsync(AppInstance.GetCurrent().GetActivatedEventArgs()).AsTask().GetAwaiter().GetResult();
            Exit();
            return;
        }
        // Registered before consent, so launches redirected during the prompt are buffered by
        // Dispatch instead of lost.
        instance.Activated += (_, activation) =>
        {
            if (activation.Data is Windows.ApplicationModel.Activation.ILaunchActivatedEventArgs launch)
            {
                string[] arguments = LaunchArguments.Parse(launch.Arguments);
                Dispatch(arguments);
            }
        };
        // Declining releases the key so that a later launch can become the primary instance.
        if (!AlphaPreviewConsent.Confirm())
        {
            instance.UnregisterKey();
            Exit();
            return;
        }
        ShellExtractionWindow shell = new();
        lock (activationGate)
            window = shell;
        shell.ClosingAfterDrain += () => instance.UnregisterKey();
        OperationEnvironment.Window = () => window;
        OperationEnvironment.SecurityWarning = window.ShowSecurityWarning;
        OperationEnvironment.SecurityAttention = _ => window.DispatcherQueue.TryEnqueue(window.Activate);
        window.Activate();
        // Skip drops the executable path and leaves only the arguments.
        string[] commandLine = Environment.GetCommandLineArgs().Skip(1).ToArray();
        Dispatch(commandLine);
        // Replays activations buffered before window was set, in arrival order. Holding the
        // reentrant lock keeps newer ones from interleaving with them.
        lock (activationGate)
        {
            foreach (string[] queued in earlyActivations)
                Dispatch(queued);
            earlyActivations.Clear();
        }
    }

    private void Dispatch(string[] arguments)
    {
        lock (activationGate)
        {
            if (window == null)
            {
                earlyActivations.Add(arguments);
                return;
            }
            // Enqueue changes window state without locking, so it is run on the window's UI
            // thread.
            _ = window.DispatcherQueue.TryEnqueue(() => window.Enqueue(arguments));
        }
    }
}
