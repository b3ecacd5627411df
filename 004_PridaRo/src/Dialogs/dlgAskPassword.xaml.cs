using System.CodeDom.Compiler;
using System.Diagnostics;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Markup;
using WinRT;

namespace PridaRo.Dialogs
{
    /// <summary>
    /// Asks for the password of an archive or of one entry. OK leaves the password in dPassword,
    /// Skip (entry extraction only) sets dSkip, Cancel or Escape sets dCancel.
    /// </summary>
    public sealed partial class dlgAskPassword : ContentDialog, IComponentConnector
    {
        /// <summary>False when an earlier password was rejected; the dialog then says so.</summary>
        public bool FirstTry { get; set; } = true;
        public string dPassword { get; set; } = string.Empty;
        public bool dApplyPswToAll { get; set; }
        public bool dSkip { get; set; }
        public bool dCancel { get; set; }
        /// <summary>The password opens a 7-Zip archive for listing.</summary>
        public bool PasswordForSevenZipList { get; set; }
        /// <summary>The password is for one entry of an extraction: Skip and "apply to all" are offered.</summary>
        public bool PasswordForZipEntryExtraction { get; set; }
        public bool InitialApplyPasswordToAll { get; set; }
        public string aFile { get; set; }

        public dlgAskPassword()
        {
            InitializeComponent();
        }

        /// <summary>Sets the texts and options from the properties; runs again on every opening.</summary>
        public void PrepareDialog()
        {
            dlgAskPswFile.Text = aFile ?? string.Empty;
            dlgAskPswWrong.Visibility = FirstTry ? Visibility.Collapsed : Visibility.Visible;
            SecondaryButtonText = PasswordForZipEntryExtraction ? "Skip" : string.Empty;
            cbApplyPswToAll.Visibility = PasswordForZipEntryExtraction ? Visibility.Visible : Visibility.Collapsed;
            cbApplyPswToAll.IsChecked = InitialApplyPasswordToAll;
        }

        private void ContentDialog_Opened(ContentDialog sender, ContentDialogOpenedEventArgs args)
        {
            PrepareDialog();
            // Until a button says otherwise, closing the dialog (Escape included) is a cancel.
            dCancel = true;
            dSkip = false;
            dPassword = string.Empty;
            pwd.Focus(FocusState.Programmatic);
        }

        private void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
            dCancel = false;
            dPassword = pwd.Password;
            dApplyPswToAll = cbApplyPswToAll.IsChecked == true;
        }

        private void ContentDialog_SecondaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
            dCancel = false;
            dSkip = true;
            dApplyPswToAll = cbApplyPswToAll.IsChecked == true;
        }

        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private TextBlock dlgAskPswFile;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private TextBlock dlgAskPswWrong;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        internal PasswordBox pwd;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private CheckBox cbApplyPswToAll;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private bool _contentLoaded;

        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            global::System.Uri resourceLocator = new global::System.Uri("ms-appx:///Dialogs/dlgAskPassword.xaml");
            global::Microsoft.UI.Xaml.Application.LoadComponent(this, resourceLocator, global::Microsoft.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
        }

        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        [DebuggerNonUserCode]
        public void Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    {
                        var dialog = target.As<ContentDialog>();
                        dialog.Opened += ContentDialog_Opened;
                        dialog.PrimaryButtonClick += ContentDialog_PrimaryButtonClick;
                        dialog.SecondaryButtonClick += ContentDialog_SecondaryButtonClick;
                    }
                    break;
                case 2: dlgAskPswFile = target.As<TextBlock>(); break;
                case 3: dlgAskPswWrong = target.As<TextBlock>(); break;
                case 4: pwd = target.As<PasswordBox>(); break;
                case 5: cbApplyPswToAll = target.As<CheckBox>(); break;
            }
            _contentLoaded = true;
        }

        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        [DebuggerNonUserCode]
        public IComponentConnector GetBindingConnector(int connectionId, object target) => null;
    }
}
