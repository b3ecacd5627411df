// Generated side of Dialogs/dlgHomeDrop.xaml (what the XAML compiler would emit; see BUILD.md).
using Microsoft.UI.Xaml.Markup;
using WinRT;

namespace PridaRo.Dialogs
{
    partial class dlgHomeDrop : IComponentConnector
    {
        private global::Microsoft.UI.Xaml.Controls.ComboBox cbHomeDropSelect;
        private global::Microsoft.UI.Xaml.Controls.ComboBoxItem cbHomeDrop2;
        private global::Microsoft.UI.Xaml.Controls.ComboBoxItem cbHomeDrop1;
        private global::Microsoft.UI.Xaml.Controls.ComboBoxItem cbHomeDrop5;
        private global::Microsoft.UI.Xaml.Controls.ComboBoxItem cbHomeDrop6;
        private global::Microsoft.UI.Xaml.Controls.ComboBoxItem cbHomeDrop3;
        private global::Microsoft.UI.Xaml.Controls.ComboBoxItem cbHomeDrop4;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            global::System.Uri resourceLocator = new global::System.Uri("ms-appx:///Dialogs/dlgHomeDrop.xaml");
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
                    this.cbHomeDropSelect = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                    this.cbHomeDropSelect.SelectionChanged += cbHomeDropSelect_SelectionChanged;
                    break;
                case 4:
                    this.cbHomeDrop2 = target.As<global::Microsoft.UI.Xaml.Controls.ComboBoxItem>();
                    break;
                case 5:
                    this.cbHomeDrop1 = target.As<global::Microsoft.UI.Xaml.Controls.ComboBoxItem>();
                    break;
                case 6:
                    this.cbHomeDrop5 = target.As<global::Microsoft.UI.Xaml.Controls.ComboBoxItem>();
                    break;
                case 7:
                    this.cbHomeDrop6 = target.As<global::Microsoft.UI.Xaml.Controls.ComboBoxItem>();
                    break;
                case 8:
                    this.cbHomeDrop3 = target.As<global::Microsoft.UI.Xaml.Controls.ComboBoxItem>();
                    break;
                case 9:
                    this.cbHomeDrop4 = target.As<global::Microsoft.UI.Xaml.Controls.ComboBoxItem>();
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
