using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using PridaRo.Models;
using PridaRo.Utils;

namespace PridaRo;

// Members the page's pieces call and no piece declares, written from their callers.
public sealed partial class CorePage
{
    /// <summary>The password answered for ZIP entry encryption, reused for the next entries.</summary>
    private string _obfuscatePWD;

    private void SaveObfuscatePassword(string password) => _obfuscatePWD = password;

    /// <summary>
    /// ShowMessage by kind. A confirmation carries Yes (primary) and No buttons, so the caller
    /// reads Primary as yes.
    /// </summary>
    private async Task<ContentDialogResult> ShowMessage(string mTitle, string mMessage, UtilsCommon.MsgType mType)
    {
        if (mType != UtilsCommon.MsgType.confirm)
            return await ShowMessage(mTitle, mMessage, (int)mType);

        PridaRo.Dialogs.dlgMessage dialog = new()
        {
            XamlRoot = Content.XamlRoot,
            mTitle = mTitle,
            mMessage = mMessage,
            PrimaryButtonText = StringUtils.GetResString("commonYes"),
            CloseButtonText = StringUtils.GetResString("commonNo"),
            DefaultButton = ContentDialogButton.Primary
        };
        return await dialog.ShowAsync();
    }

    /// <summary>The status bar's text.</summary>
    private void UpdateStatusMessage(string message) => sbStatusText.Text = message;

    /// <summary>Text shown as written (the page keeps no translation table for it).</summary>
    private static string _(string text) => text;

    [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern int MessageBoxW(IntPtr hWnd, string text, string caption, uint type);

    /// <summary>
    /// A Win32 message box (type as MB_*), owned by the main window unless an owner window handle
    /// is given; returns the pressed button's ID (6 = Yes).
    /// </summary>
    private int MessageBox(IntPtr? owner, string text, uint type) =>
        MessageBoxW(owner ?? (mWindow is null ? IntPtr.Zero : WinRT.Interop.WindowNative.GetWindowHandle(mWindow)),
            text, StringUtils.GetResString("temporaryPreviewUpdateTitle"), type);
}
