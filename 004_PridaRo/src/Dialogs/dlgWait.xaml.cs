/*
 * Shows a wait dialog with a Lottie animation, a progress bar and a status line, and mirrors the
 * progress on the hosting window's taskbar button. Callers drive it through the public setters,
 * which queue their work on the dialog's DispatcherQueue, so they can be called from any thread.
 * Loaded starts the animation, and Unloaded stops it and clears the taskbar state. All taskbar
 * methods share the lazily created Taskbar object.
 */
using CommunityToolkit.WinUI.Lottie;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using PridaRo.Utils;
using System;
using System.IO;

namespace PridaRo.Dialogs;

public sealed partial class dlgWait : ContentDialog
{
    /// <summary>
    /// Set before loading starts so a later Loaded event, such as when the dialog is shown again,
    /// does not load the animation twice; it is reset on failure so the next Loaded tries again.
    /// </summary>
    private bool animationLoaded = false;
    public bool IsIndeterminate { get; set; }
    public string ProgressText { get; set; }
    public string TitleText { get; set; }

    private async void ContentDialog_Loaded(object sender, RoutedEventArgs e)
    {
        if (animationLoaded) return;
        animationLoaded = true;

        try
        {
            var src = new LottieVisualSource();
            src.Options = LottieVisualOptions.Optimize | LottieVisualOptions.IncludeDiagnostics;
            waitAnimation.Source = src;

            var f = await Windows.Storage.StorageFile.GetFileFromPathAsync(
                Path.Combine(AppContext.BaseDirectory, "Assets", "json", "zgpulse.json"));

            await src.SetSourceAsync(f);
        }
        catch (Exception ex)
        {
            animationLoaded = false;
        }
    }

    public dlgWait()
    {
        this.InitializeComponent();
        ShowIndeterminateProgressInTaskbar();
    }

    public void SetTitleMsg(string msg)
    {
        this.DispatcherQueue.TryEnqueue(() =>
        {
            dlgWaitMessage.Text = msg;
        });
    }

    /// <summary>
    /// The argument decides the mode, not the IsIndeterminate property, and the change reaches the
    /// controls only once the queued action runs.
    /// </summary>
    public void SetProgress(double pMax, bool IsIndeterminate = false)
    {
        this.DispatcherQueue.TryEnqueue(() =>
        {
            dlgProgress1.Maximum = pMax;
            dlgProgress1.IsIndeterminate = IsIndeterminate;
            if (IsIndeterminate) ShowIndeterminateProgressInTaskbar();
            else ShowProgressInTaskbar(pMax);
        });
    }

    public void SetMessage(string msgText)
    {
        this.DispatcherQueue.TryEnqueue(() =>
        {
            dlgWaitProgressText.Text = msgText;
        });
    }

    public void UpdateValue(double pValue)
    {
        this.DispatcherQueue.TryEnqueue(() =>
        {
            dlgProgress1.Value = pValue;
            ShowProgressInTaskbar(pValue);

            // Without a ProgressText, or with one that lacks {0}, the text is the bare value, so
            // 40 gives "40%"; with "{0} of {1}", a value of 40 and a Maximum of 100 give "40 of
            // 100".
            string txt = $"{pValue}%";
            if (ProgressText != null)
            {
                if (ProgressText.Contains("{0}") && !ProgressText.Contains("{1}"))
                {
                    // 🔹 Solo percentuale
                    txt = string.Format(ProgressText, pValue);
                }
                else if (ProgressText.Contains("{0}") && ProgressText.Contains("{1}"))
                {
                    // 🔹 Percentuale + valore corrente + massimo
                    txt = string.Format(ProgressText, pValue, dlgProgress1.Maximum);
                }
            }

            dlgWaitProgressText.Text = txt;
        });
    }

    public void ShowProgressInTaskbar(double progressValue)
    {
        // Convert.ToInt32 rounds halves to even, so 42.5 becomes 42 and 43.5 becomes 44.
        Taskbar?.SetValue(Convert.ToInt32(progressValue));
    }

    public void ShowIndeterminateProgressInTaskbar()
    {
        Taskbar?.SetState(TaskbarIndeterminate);
    }

    public void ShowStopProgressInTaskbar()
    {
        Taskbar?.SetState(TaskbarNoProgress);
    }

    // ITaskbarList3 TBPF_NOPROGRESS and TBPF_INDETERMINATE.
    private const uint TaskbarNoProgress = 0, TaskbarIndeterminate = 1;
    /// <summary>
    /// Holds the Taskbar result. It stays null, and is looked up again on each access, until a
    /// window handle can be found.
    /// </summary>
    private WindowTaskbarProgress? taskbar;

    /// <summary>
    /// The taskbar button of the window the dialog is shown in; null until the dialog has a
    /// XamlRoot, so calls made before that change nothing.
    /// </summary>
    private WindowTaskbarProgress? Taskbar =>
        taskbar ??= XamlRoot?.ContentIslandEnvironment is { } island
            ? new WindowTaskbarProgress(Microsoft.UI.Win32Interop.GetWindowFromWindowId(island.AppWindowId))
            : null;

    private void ContentDialog_Unloaded(object sender, RoutedEventArgs e)
    {
        // Stop or release your animation
        waitAnimation.Stop(); // if you want to stop playback
        // Clears the taskbar indicator so the button stops showing progress once the dialog is
        // gone.
        ShowStopProgressInTaskbar();
    }
}
