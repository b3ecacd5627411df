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
