// Generated side of Dialogs/dlgImapBackup.xaml (what the XAML compiler would emit; see BUILD.md).
using Microsoft.UI.Xaml.Markup;
using WinRT;

namespace PridaRo.Dialogs
{
    partial class dlgImapBackup : IComponentConnector
    {
        private global::Microsoft.UI.Xaml.Controls.Button ContinueButton;
        private global::Microsoft.UI.Xaml.Controls.ComboBox MailboxTypeBox;
        private global::Microsoft.UI.Xaml.Controls.Grid ConnectionFieldsGrid;
        private global::Microsoft.UI.Xaml.Controls.TextBox UserNameBox;
        private global::Microsoft.UI.Xaml.Controls.TextBox HostBox;
        private global::Microsoft.UI.Xaml.Controls.NumberBox PortBox;
        private global::Microsoft.UI.Xaml.Controls.ComboBox EncryptionBox;
        private global::Microsoft.UI.Xaml.Controls.ComboBox AuthenticationBox;
        private global::Microsoft.UI.Xaml.Controls.PasswordBox PasswordBox;
        private global::Microsoft.UI.Xaml.Controls.StackPanel CustomOAuthPanel;
        private global::Microsoft.UI.Xaml.Controls.TextBox ClientIdBox;
        private global::Microsoft.UI.Xaml.Controls.TextBox AuthorizationEndpointBox;
        private global::Microsoft.UI.Xaml.Controls.TextBox TokenEndpointBox;
        private global::Microsoft.UI.Xaml.Controls.TextBox ScopesBox;
        private global::Microsoft.UI.Xaml.Controls.Button SignInButton;
        private global::Microsoft.UI.Xaml.Controls.InfoBar StatusBar;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            global::System.Uri resourceLocator = new global::System.Uri("ms-appx:///Dialogs/dlgImapBackup.xaml");
            global::Microsoft.UI.Xaml.Application.LoadComponent(this, resourceLocator, global::Microsoft.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
        }

        public void Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 2:
                    this.ContinueButton = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    this.ContinueButton.Click += ContinueButton_Click;
                    break;
                case 3:
                    target.As<global::Microsoft.UI.Xaml.Controls.Button>().Click += CancelButton_Click;
                    break;
                case 4:
                    this.MailboxTypeBox = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                    this.MailboxTypeBox.SelectionChanged += MailboxTypeBox_SelectionChanged;
                    break;
                case 5:
                    this.ConnectionFieldsGrid = target.As<global::Microsoft.UI.Xaml.Controls.Grid>();
                    break;
                case 6:
                    this.UserNameBox = target.As<global::Microsoft.UI.Xaml.Controls.TextBox>();
                    break;
                case 7:
                    this.HostBox = target.As<global::Microsoft.UI.Xaml.Controls.TextBox>();
                    break;
                case 8:
                    this.PortBox = target.As<global::Microsoft.UI.Xaml.Controls.NumberBox>();
                    break;
                case 9:
                    this.EncryptionBox = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                    break;
                case 10:
                    this.AuthenticationBox = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                    this.AuthenticationBox.SelectionChanged += AuthenticationBox_SelectionChanged;
                    break;
                case 11:
                    this.PasswordBox = target.As<global::Microsoft.UI.Xaml.Controls.PasswordBox>();
                    break;
                case 12:
                    this.CustomOAuthPanel = target.As<global::Microsoft.UI.Xaml.Controls.StackPanel>();
                    break;
                case 13:
                    this.ClientIdBox = target.As<global::Microsoft.UI.Xaml.Controls.TextBox>();
                    break;
                case 14:
                    this.AuthorizationEndpointBox = target.As<global::Microsoft.UI.Xaml.Controls.TextBox>();
                    break;
                case 15:
                    this.TokenEndpointBox = target.As<global::Microsoft.UI.Xaml.Controls.TextBox>();
                    break;
                case 16:
                    this.ScopesBox = target.As<global::Microsoft.UI.Xaml.Controls.TextBox>();
                    break;
                case 17:
                    this.SignInButton = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    this.SignInButton.Click += SignInButton_Click;
                    break;
                case 18:
                    this.StatusBar = target.As<global::Microsoft.UI.Xaml.Controls.InfoBar>();
                    break;
            }
            _contentLoaded = true;
        }

        public IComponentConnector GetBindingConnector(int connectionId, object target)
        {
            return null;
        }
    }
}
