// Generated side of Dialogs/dlgInstallFonts.xaml (what the XAML compiler would emit; see BUILD.md).
using Microsoft.UI.Xaml.Markup;
using WinRT;

namespace PridaRo.Dialogs
{
    partial class dlgInstallFonts : IComponentConnector
    {
        private global::Microsoft.UI.Xaml.Controls.ListView lvFonts;
        private global::Microsoft.UI.Xaml.Controls.CheckBox cbRiskAck;
        private global::Microsoft.UI.Xaml.Controls.CheckBox cbRunAsAdmin;
        private global::Microsoft.UI.Xaml.Controls.ProgressBar ffProgress;
        private global::Microsoft.UI.Xaml.Controls.TextBlock ffStatus;
        private global::Microsoft.UI.Xaml.Controls.CheckBox dlgInstallFontsSelectAll;
        private global::Microsoft.UI.Xaml.Controls.StackPanel dlgInstallFontPswBox;
        private global::Microsoft.UI.Xaml.Controls.PasswordBox fontPassword;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            global::System.Uri resourceLocator = new global::System.Uri("ms-appx:///Dialogs/dlgInstallFonts.xaml");
            global::Microsoft.UI.Xaml.Application.LoadComponent(this, resourceLocator, global::Microsoft.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
        }

        public void Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 2:
                    this.PrimaryButtonClick += ContentDialog_PrimaryButtonClick;
                    this.Closing += ContentDialog_Closing;
                    break;
                case 3:
                    this.lvFonts = target.As<global::Microsoft.UI.Xaml.Controls.ListView>();
                    this.lvFonts.SelectionChanged += lvFonts_SelectionChanged;
                    this.lvFonts.ContainerContentChanging += lvFonts_ContainerContentChanging;
                    break;
                case 4:
                    this.cbRiskAck = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    this.cbRiskAck.Checked += RiskAckChanged;
                    this.cbRiskAck.Unchecked += RiskAckChanged;
                    break;
                case 5:
                    this.cbRunAsAdmin = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 6:
                    this.ffProgress = target.As<global::Microsoft.UI.Xaml.Controls.ProgressBar>();
                    break;
                case 7:
                    this.ffStatus = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 8:
                    this.dlgInstallFontsSelectAll = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    this.dlgInstallFontsSelectAll.Checked += dlgInstallFontsSelectAll_Checked;
                    this.dlgInstallFontsSelectAll.Unchecked += dlgInstallFontsSelectAll_Unchecked;
                    break;
                case 9:
                    this.dlgInstallFontPswBox = target.As<global::Microsoft.UI.Xaml.Controls.StackPanel>();
                    break;
                case 10:
                    this.fontPassword = target.As<global::Microsoft.UI.Xaml.Controls.PasswordBox>();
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
