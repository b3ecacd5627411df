using System.IO;
using System.Linq;
using System.Windows.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace TALMEVIO.UserControls
{
    /// <summary>
    /// One folder of the breadcrumb bar: its name navigates to it; the chevron after it lists its sub
    /// folders, and choosing one runs NavigateSubCommand with its path. The last segment has no chevron.
    /// </summary>
    public sealed partial class BreadcrumbSegment : UserControl
    {
        public BreadcrumbSegment()
        {
            InitializeComponent();
        }

        public string DisplayName
        {
            get => (string)GetValue(DisplayNameProperty);
            set => SetValue(DisplayNameProperty, value);
        }
        public static readonly DependencyProperty DisplayNameProperty =
            DependencyProperty.Register(nameof(DisplayName), typeof(string), typeof(BreadcrumbSegment), new PropertyMetadata(null));

        public string FullPath
        {
            get => (string)GetValue(FullPathProperty);
            set => SetValue(FullPathProperty, value);
        }
        public static readonly DependencyProperty FullPathProperty =
            DependencyProperty.Register(nameof(FullPath), typeof(string), typeof(BreadcrumbSegment), new PropertyMetadata(null));

        public bool IsLast
        {
            get => (bool)GetValue(IsLastProperty);
            set => SetValue(IsLastProperty, value);
        }
        public static readonly DependencyProperty IsLastProperty =
            DependencyProperty.Register(nameof(IsLast), typeof(bool), typeof(BreadcrumbSegment),
                new PropertyMetadata(false, (d, e) => ((BreadcrumbSegment)d).chevron.Visibility = (bool)e.NewValue ? Visibility.Collapsed : Visibility.Visible));

        public ICommand NavigateCommand
        {
            get => (ICommand)GetValue(NavigateCommandProperty);
            set => SetValue(NavigateCommandProperty, value);
        }
        public static readonly DependencyProperty NavigateCommandProperty =
            DependencyProperty.Register(nameof(NavigateCommand), typeof(ICommand), typeof(BreadcrumbSegment), new PropertyMetadata(null));

        public ICommand NavigateSubCommand
        {
            get => (ICommand)GetValue(NavigateSubCommandProperty);
            set => SetValue(NavigateSubCommandProperty, value);
        }
        public static readonly DependencyProperty NavigateSubCommandProperty =
            DependencyProperty.Register(nameof(NavigateSubCommand), typeof(ICommand), typeof(BreadcrumbSegment), new PropertyMetadata(null));

        // The chevron's menu is filled when it opens, with the sub folders as they are then.
        private void SubFolders_Opening(object sender, object e)
        {
            subFolders.Items.Clear();
            foreach (var folder in Directory.GetDirectories(FullPath).Order())
                subFolders.Items.Add(new MenuFlyoutItem { Text = Path.GetFileName(folder), Command = NavigateSubCommand, CommandParameter = folder });
        }
    }
}
