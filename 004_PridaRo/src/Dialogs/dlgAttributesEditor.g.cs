// Generated side of Dialogs/dlgAttributesEditor.xaml (what the XAML compiler would emit; see BUILD.md).
using Microsoft.UI.Xaml.Markup;
using WinRT;

namespace PridaRo.Dialogs
{
    partial class dlgAttributesEditor : IComponentConnector
    {
        private global::Microsoft.UI.Xaml.Controls.CheckBox dlgAttribArchiveCb;
        private global::Microsoft.UI.Xaml.Controls.CheckBox dlgAttribCompressedCb;
        private global::Microsoft.UI.Xaml.Controls.CheckBox dlgAttribDirectoryCb;
        private global::Microsoft.UI.Xaml.Controls.CheckBox dlgAttribSystemCb;
        private global::Microsoft.UI.Xaml.Controls.CheckBox dlgAttribHiddenCb;
        private global::Microsoft.UI.Xaml.Controls.CheckBox dlgAttribReadOnlyCb;
        private global::Microsoft.UI.Xaml.Controls.Border dlgAttribWarning;
        private global::Microsoft.UI.Xaml.Controls.CheckBox dlgAttribEncryptedCb;
        private global::Microsoft.UI.Xaml.Controls.CheckBox dlgAttribIntegrityCb;
        private global::Microsoft.UI.Xaml.Controls.CheckBox dlgAttribNoScrubDataCb;
        private global::Microsoft.UI.Xaml.Controls.CheckBox dlgAttribNotIndexedCb;
        private global::Microsoft.UI.Xaml.Controls.CheckBox dlgAttribOfflineCb;
        private global::Microsoft.UI.Xaml.Controls.CheckBox dlgAttribTemporaryCb;
        private global::Microsoft.UI.Xaml.Controls.Button dlgAttribExpertHelpBtn;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            global::System.Uri resourceLocator = new global::System.Uri("ms-appx:///Dialogs/dlgAttributesEditor.xaml");
            global::Microsoft.UI.Xaml.Application.LoadComponent(this, resourceLocator, global::Microsoft.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
        }

        public void Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 2:
                    this.PrimaryButtonClick += ContentDialog_PrimaryButtonClick;
                    this.SecondaryButtonClick += ContentDialog_SecondaryButtonClick;
                    this.Opened += ContentDialog_Opened;
                    break;
                case 3:
                    this.dlgAttribArchiveCb = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 4:
                    this.dlgAttribCompressedCb = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 5:
                    this.dlgAttribDirectoryCb = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 6:
                    this.dlgAttribSystemCb = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 7:
                    this.dlgAttribHiddenCb = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 8:
                    this.dlgAttribReadOnlyCb = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 9:
                    this.dlgAttribWarning = target.As<global::Microsoft.UI.Xaml.Controls.Border>();
                    break;
                case 10:
                    this.dlgAttribEncryptedCb = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 11:
                    this.dlgAttribIntegrityCb = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 12:
                    this.dlgAttribNoScrubDataCb = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 13:
                    this.dlgAttribNotIndexedCb = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 14:
                    this.dlgAttribOfflineCb = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 15:
                    this.dlgAttribTemporaryCb = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 16:
                    this.dlgAttribExpertHelpBtn = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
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
