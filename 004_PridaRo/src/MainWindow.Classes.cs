using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;

namespace PridaRo
{

    /// <summary>
    /// Data shown for one home screen recent-file button: its icon, short name and full path.
    /// </summary>
    public class MruHomeItem
    {
        public BitmapImage mIcon { get; set; }
        public string mFileName { get; set; }
        public string mFullFileName { get; set; }
    }

    /// <summary>
    /// Data bound to one open tab, including its grouping state; the defaults describe a tab not in
    /// any group.
    /// </summary>
    public class TabEntry
    {
        public string? tabArcName { get; set; }
        public string? tabArcPath { get; set; }
        public string? tabArcHint { get; set; }
        public string? tabArcIconHint { get; set; }
        public string? tabHashCode { get; set; }
        public BitmapImage tabArcIcon { get; set; }
        /// <summary>
        /// The icon starts at half opacity.
        /// </summary>
        public float tabArcIconOpacity { get; set; } = 0.5f;
        public SolidColorBrush tabGroupBrush { get; set; } = new SolidColorBrush(Colors.Transparent);
        public Visibility tabGroupAccentVisibility { get; set; } = Visibility.Collapsed;
        public Visibility tabGroupTitleVisibility { get; set; }
        public Visibility tabGroupToggleVisibility { get; set; } = Visibility.Collapsed;
        /// <summary>
        /// Glyph shown on the group toggle; shown only when tabGroupToggleVisibility is set to
        /// visible.
        /// </summary>
        public string tabGroupToggleGlyph { get; set; } = "\uE76B";
        public string tabGroupToggleToolTip { get; set; }
        public string tabGroupKey { get; set; }
        public int tabGroupCount { get; set; }
        /// <summary>The page shown in the tab (set when the tab is created).</summary>
        public CorePage Page { get; set; }
    }

    /// <summary>
    /// What a tab opened from an entry inside another archive needs to know about its parent.
    /// </summary>
    public class NestedArchiveTabContext
    {
        public string ParentArchivePath { get; set; }
        public string EntryPath { get; set; }
        /// <summary>
        /// When set, the nested tab must not allow changes, whatever the parent allows.
        /// </summary>
        public bool ForceReadOnly { get; set; }
        public CorePage ParentPage { get; set; }
        public string GroupKey { get; set; }
    }

    public class MruEntry
    {
        public string mruName { get; set; }
        public BitmapImage? mruIcon { get; set; }
    }
}
namespace PridaRo
{
    /// <summary>
    /// What MainWindow's conversion asks of the compressor after a CAB build.
    /// </summary>
    internal static class CompressorHelper
    {
        /// <summary>
        /// CAB archives are packed in-process by the progress dialog (CabInfo), so the cabinet is
        /// already released when the dialog closes: there is no outside packer to wait for.
        /// </summary>
        public static void WaitForOutOfProcessCabReleaseGateCompletion(Microsoft.UI.Xaml.Window owner)
        {
        }
    }
}
namespace PridaRo
{
    /// <summary>
    /// Small confirmation dialogs MainWindow's backup jobs show: a title, a message or a control,
    /// an icon for the kind of job, Continue and Cancel.
    /// </summary>
    internal static class DialogUtils
    {
        public enum DialogImage
        {
            BackupService,
            Email
        }

        public static System.Threading.Tasks.Task<Microsoft.UI.Xaml.Controls.ContentDialogResult> SimpleConfirmMessage(Microsoft.UI.Xaml.XamlRoot xamlRoot, string title, string message, DialogImage image) =>
            SimpleConfirmMessageUC(xamlRoot, title, new Microsoft.UI.Xaml.Controls.TextBlock { Text = message, TextWrapping = TextWrapping.Wrap }, image);

        public static async System.Threading.Tasks.Task<Microsoft.UI.Xaml.Controls.ContentDialogResult> SimpleConfirmMessageUC(Microsoft.UI.Xaml.XamlRoot xamlRoot, string title, UIElement content, DialogImage image)
        {
            var panel = new Microsoft.UI.Xaml.Controls.StackPanel { Orientation = Microsoft.UI.Xaml.Controls.Orientation.Horizontal, Spacing = 12 };
            // Segoe Fluent glyphs: Save for a backup, Mail for a mailbox.
            panel.Children.Add(new Microsoft.UI.Xaml.Controls.FontIcon { Glyph = image == DialogImage.Email ? "\uE715" : "\uE74E", FontSize = 32, VerticalAlignment = VerticalAlignment.Top });
            panel.Children.Add(content);
            return await new Microsoft.UI.Xaml.Controls.ContentDialog
            {
                XamlRoot = xamlRoot,
                Title = title,
                Content = panel,
                PrimaryButtonText = Utils.StringUtils.GetResString("commonContinue"),
                CloseButtonText = Utils.StringUtils.GetResString("commonCancel"),
                DefaultButton = Microsoft.UI.Xaml.Controls.ContentDialogButton.Primary
            }.ShowAsync();
        }
    }
}
