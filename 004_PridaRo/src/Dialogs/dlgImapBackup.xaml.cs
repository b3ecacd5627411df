/*
 * Shows a modal window that gathers IMAP connection details and a credential for a mailbox backup,
 * and exposes them as Options once the user accepts. Picking a mailbox kind (Gmail, Outlook or
 * custom IMAP) fills in host and port and switches which fields are visible. The credential is
 * either a typed password or an OAuth access token from ImapOAuthService, cached in accessToken
 * until the mailbox or authentication choice changes. ShowModalAsync disables the owner and awaits
 * a TaskCompletionSource that the Closed handler completes with the accepted flag. Both action
 * buttons run through RunActionAsync, which blocks re-entry and turns exceptions into status
 * messages.
 */
using System;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using WinUIEx;
using PridaRo.Utils;

namespace PridaRo.Dialogs
{
    public sealed partial class dlgImapBackup : WindowEx
    {
        private const string OutlookOAuthClientId = "YOUR_OUTLOOK_CLIENT_ID";
        private const string GmailOAuthClientId = "YOUR_GMAIL_CLIENT_ID";
        private const string GmailOAuthClientSecret = "YOUR_GMAIL_CLIENT_SECRET";

        /// <summary>
        /// Created anew by each ShowModalAsync call and null before it, so closing a window that
        /// was never shown modally completes nothing.
        /// </summary>
        private TaskCompletionSource<bool> completionSource;
        /// <summary>
        /// Cached token reused by EnsureAccessTokenAsync; it is cleared on any mailbox or
        /// authentication change and by the sign-in button, which forces a fresh sign-in.
        /// </summary>
        private string accessToken;
        /// <summary>
        /// Set to true only just before Close on a successful path, so closing through the window
        /// frame yields false as the modal result.
        /// </summary>
        private bool accepted;

        /// <summary>
        /// Can be non-null even when the dialog returns false, for example when the connection test
        /// throws after the options were built, so callers must check the result first.
        /// </summary>
        internal ImapBackupOptions Options { get; private set; }

        public dlgImapBackup()
        {
            InitializeComponent();
            AppWindow.SetIcon(System.IO.Path.Combine(AppContext.BaseDirectory, "Assets", "zgxlogo.ico"));
            // Completes the modal task on every close, whichever way it happened; TrySetResult
            // ignores a second completion.
            Closed += (_, _) => completionSource?.TrySetResult(accepted);
            ApplyMailboxType();
        }

        public async Task<bool> ShowModalAsync(Window owner)
        {
            completionSource = new TaskCompletionSource<bool>();
            IntPtr ownerHandle = ModalWindowUtils.AttachToOwner(this, owner);
            if (ownerHandle != IntPtr.Zero)
            {
                // Makes the owner ignore input while this window is open; skipped when no owner
                // handle could be attached.
                EnableWindow(ownerHandle, false);
            }

            this.CenterOnScreen(Width, Height);
            Activate();

            try
            {
                return await completionSource.Task;
            }
            finally
            {
                // Runs even if the await throws, so the owner is never left disabled, and then
                // focus is handed back to it.
                if (ownerHandle != IntPtr.Zero)
                {
                    EnableWindow(ownerHandle, true);
                    owner.SetForegroundWindow();
                }
            }
        }

        /// <summary>
        /// Falls back to "Gmail" when nothing is selected or the selected item has no Tag.
        /// </summary>
        private string MailboxType =>
            (MailboxTypeBox.SelectedItem as ComboBoxItem)?.Tag?.ToString() ?? "Gmail";

        /// <summary>
        /// Gmail and Outlook always use OAuth; custom IMAP uses it only when the second
        /// authentication entry (index 1) is chosen.
        /// </summary>
        private bool UsesOAuth => MailboxType != "Imap" || AuthenticationBox.SelectedIndex == 1;

        private void MailboxTypeBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            accessToken = null;
            ApplyMailboxType();
        }

        private void AuthenticationBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            accessToken = null;
            ApplyAuthenticationType();
        }

        private void ApplyMailboxType()
        {
            // Returns early while ConnectionFieldsGrid is still null, which covers a
            // SelectionChanged raised before InitializeComponent has assigned the named controls.
            if (ConnectionFieldsGrid == null)
            {
                return;
            }

            bool customImap = MailboxType == "Imap";
            HostBox.Visibility = PortBox.Visibility =
                EncryptionBox.Visibility = AuthenticationBox.Visibility = customImap ? Visibility.Visible : Visibility.Collapsed;
            // With host, port, encryption and authentication hidden, the user name takes both
            // columns.
            Grid.SetColumnSpan(UserNameBox, customImap ? 1 : 2);

            if (MailboxType == "Gmail")
            {
                HostBox.Text = "imap.gmail.com";
                PortBox.Value = 993;
            }
            else if (MailboxType == "Outlook")
            {
                HostBox.Text = "outlook.office365.com";
                PortBox.Value = 993;
            }
            else
            {
                // Custom IMAP starts with a blank host, which BuildOptionsAsync rejects until the
                // user types one; the port defaults to 993 in every case.
                HostBox.Text = string.Empty;
                PortBox.Value = 993;
            }

            ApplyAuthenticationType();
        }

        private void ApplyAuthenticationType()
        {
            if (PasswordBox == null)
            {
                return;
            }

            PasswordBox.Visibility = UsesOAuth ? Visibility.Collapsed : Visibility.Visible;
            SignInButton.Visibility = UsesOAuth ? Visibility.Visible : Visibility.Collapsed;
            // The custom endpoint fields are needed only for custom IMAP with OAuth, because Gmail
            // and Outlook use the fixed settings in GetOAuthSettings.
            CustomOAuthPanel.Visibility = MailboxType == "Imap" && UsesOAuth ? Visibility.Visible : Visibility.Collapsed;
        }

        private ImapEncryptionType GetEncryption()
        {
            // Index 0 and any other value, including -1 when nothing is selected, map to
            // Automatic.
            return EncryptionBox.SelectedIndex switch
            {
                1 => ImapEncryptionType.SslTls,
                2 => ImapEncryptionType.StartTls,
                3 => ImapEncryptionType.StartTlsWhenAvailable,
                4 => ImapEncryptionType.None,
                _ => ImapEncryptionType.Automatic
            };
        }

        private ImapOAuthSettings GetOAuthSettings()
        {
            // Outlook sets no client secret or loopback host; custom IMAP takes every value from
            // the trimmed text boxes, and blank ones are passed on unchecked.
            return MailboxType switch
            {
                "Gmail" => new ImapOAuthSettings
                {
                    ClientId = GmailOAuthClientId,
                    ClientSecret = GmailOAuthClientSecret,
                    AuthorizationEndpoint = "https://accounts.google.com/o/oauth2/v2/auth",
                    TokenEndpoint = "https://oauth2.googleapis.com/token",
                    Scopes = "https://mail.google.com/",
                    ExtraAuthorizationParameters = "access_type=offline&prompt=consent",
                    LoopbackHost = "127.0.0.1"
                },
                "Outlook" => new ImapOAuthSettings
                {
                    ClientId = OutlookOAuthClientId,
                    AuthorizationEndpoint = "https://login.microsoftonline.com/consumers/oauth2/v2.0/authorize",
                    TokenEndpoint = "https://login.microsoftonline.com/consumers/oauth2/v2.0/token",
                    Scopes = "offline_access https://outlook.office.com/IMAP.AccessAsUser.All",
                    ExtraAuthorizationParameters = "prompt=select_account"
                },
                _ => new ImapOAuthSettings
                {
                    ClientId = ClientIdBox.Text.Trim(),
                    AuthorizationEndpoint = AuthorizationEndpointBox.Text.Trim(),
                    TokenEndpoint = TokenEndpointBox.Text.Trim(),
                    Scopes = ScopesBox.Text.Trim()
                }
            };
        }

        /// <summary>
        /// Returns the password for password authentication, otherwise the cached or newly acquired
        /// token; it returns null after showing an error only when a built-in provider has a blank
        /// client id.
        /// </summary>
        private async Task<string> EnsureAccessTokenAsync()
        {
            if (!UsesOAuth)
            {
                return PasswordBox.Password;
            }
            if (!string.IsNullOrWhiteSpace(accessToken))
            {
                return accessToken;
            }

            var settings = GetOAuthSettings();
            if (string.IsNullOrWhiteSpace(settings.ClientId) && MailboxType != "Imap")
            {
                ShowStatus(MailboxType == "Gmail" ? StringUtils.GetResString("imapBackupMissingGmailClientId")
                    : StringUtils.GetResString("imapBackupMissingOutlookClientId"), InfoBarSeverity.Error);
                return null;
            }

            accessToken = await ImapOAuthService.AcquireAccessTokenAsync(settings);
            return accessToken;
        }

        /// <summary>
        /// Checks run in order: user name, then host and port, then the secret, so an OAuth sign-in
        /// starts only after the earlier fields pass; the first failure shows a status and returns
        /// null.
        /// </summary>
        private async Task<ImapBackupOptions> BuildOptionsAsync()
        {
            if (string.IsNullOrWhiteSpace(UserNameBox.Text))
            {
                ShowStatus(StringUtils.GetResString("imapBackupEnterUserName"), InfoBarSeverity.Error);
                return null;
            }
            // PortBox.Value is NaN when no number is entered; a fractional value such as 993.7 is
            // later truncated to 993 by the int cast.
            if (string.IsNullOrWhiteSpace(HostBox.Text) || double.IsNaN(PortBox.Value))
            {
                ShowStatus(StringUtils.GetResString("imapBackupEnterServerAndPort"), InfoBarSeverity.Error);
                return null;
            }

            string secret = await EnsureAccessTokenAsync();
            if (string.IsNullOrWhiteSpace(secret))
            {
                ShowStatus(UsesOAuth ? StringUtils.GetResString("imapBackupCompleteOAuthSignIn")
                    : StringUtils.GetResString("imapBackupEnterPassword"), InfoBarSeverity.Error);
                return null;
            }

            return new ImapBackupOptions
            {
                Host = HostBox.Text.Trim(),
                Port = (int)PortBox.Value,
                UserName = UserNameBox.Text.Trim(),
                Secret = secret,
                Authentication = UsesOAuth ? ImapAuthenticationType.OAuth2 : ImapAuthenticationType.Password,
                Encryption = MailboxType == "Imap" ? GetEncryption() : ImapEncryptionType.SslTls
            };
        }

        /// <summary>
        /// After a successful sign-in, Gmail and Outlook close right away, since BuildOptionsAsync
        /// reuses the cached token; for custom IMAP only success is reported, and the user must
        /// still press Continue.
        /// </summary>
        private async void SignInButton_Click(object sender, RoutedEventArgs e)
        {
            await RunActionAsync(async () =>
            {
                accessToken = null;
                await EnsureAccessTokenAsync();
                if (MailboxType is "Gmail" or "Outlook")
                {
                    Options = await BuildOptionsAsync();
                    if (Options == null)
                    {
                        return;
                    }
                    // Empties the password field before closing; whatever secret was used stays in
                    // Options.
                    PasswordBox.Password = string.Empty;
                    accepted = true;
                    Close();
                    return;
                }
                ShowStatus(StringUtils.GetResString("imapBackupOAuthCompleted"), InfoBarSeverity.Success);
            });
        }

        private async void ContinueButton_Click(object sender, RoutedEventArgs e)
        {
            await RunActionAsync(async () =>
            {
                Options = await BuildOptionsAsync();
                if (Options == null)
                {
                    return;
                }
                // Only custom IMAP is tested before accepting; if the test throws, RunActionAsync
                // shows the message and the dialog stays open with accepted still false.
                if (MailboxType == "Imap")
                {
                    ShowStatus(StringUtils.GetResString("imapBackupTestingConnection"), InfoBarSeverity.Informational);
                    await ImapBackupService.TestConnectionAsync(Options);
                }
                PasswordBox.Password = string.Empty;
                accepted = true;
                Close();
            });
        }

        /// <summary>
        /// Disables both action buttons so a second click cannot start another run while one is
        /// awaited; the finally block re-enables them whether the action returned or threw.
        /// </summary>
        private async Task RunActionAsync(Func<Task> action)
        {
            SignInButton.IsEnabled = ContinueButton.IsEnabled = false;
            try
            {
                await action();
            }
            catch (Exception ex)
            {
                ShowStatus(ex.Message, InfoBarSeverity.Error);
            }
            finally
            {
                SignInButton.IsEnabled = ContinueButton.IsEnabled = true;
            }
        }

        private void ShowStatus(string message, InfoBarSeverity severity)
        {
            StatusBar.Message = message;
            StatusBar.Severity = severity;
            StatusBar.IsOpen = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Sets the result to false even after an earlier attempt that failed.
            accepted = false;
            Close();
        }

        /// <summary>
        /// Win32 call that ShowModalAsync uses to block and unblock input to the owner window.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool EnableWindow(IntPtr hWnd, bool enable);
    }
}
