using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;

namespace PridaRo
{
    public sealed partial class CorePage
    {
        // Status icons in the e-mail row template; they follow changes of the bound entry.
        private static void BindEmailReplyStatusIcons(FontIcon repliedToAllIcon, FontIcon forwardedIcon)
        {
            repliedToAllIcon.SetBinding(UIElement.VisibilityProperty, OneWayBinding(nameof(Models.ArcEntry.EmailRepliedToAllVisibility)));
            repliedToAllIcon.SetBinding(ToolTipService.ToolTipProperty, OneWayBinding(nameof(Models.ArcEntry.EmailRepliedToAllToolTip)));
            forwardedIcon.SetBinding(UIElement.VisibilityProperty, OneWayBinding(nameof(Models.ArcEntry.EmailForwardedVisibility)));
            forwardedIcon.SetBinding(ToolTipService.ToolTipProperty, OneWayBinding(nameof(Models.ArcEntry.EmailForwardedToolTip)));
        }

        private static Binding OneWayBinding(string path)
        {
            return new Binding { Path = new PropertyPath(path), Mode = BindingMode.OneWay };
        }

        // Teaching tips point at their toolbar buttons; the entry list shows the archive's entries.
        private void BindFeatureTipsAndEntries(TeachingTip zipObfuscatedTip, TeachingTip wimToolsTip, TeachingTip nestedArchivesTip, TeachingTip installFontsTip, ListView entriesList)
        {
            zipObfuscatedTip.Target = btnZipObfuscated;
            wimToolsTip.Target = btnWimTools;
            nestedArchivesTip.Target = btnShowNestedArchives;
            installFontsTip.Target = btnInstallFonts;
            entriesList.ItemsSource = ArcEntries;
        }
    }
}
