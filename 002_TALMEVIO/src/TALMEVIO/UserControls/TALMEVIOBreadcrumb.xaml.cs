using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Windows.System;

namespace TALMEVIO.UserControls
{
    /// <summary>
    /// The breadcrumb bar above the file list: back, forward and up buttons, one segment per folder of
    /// <see cref="CurrentPath"/>, an edit box for a typed path (<see cref="IsEditing"/>), and copy-path.
    /// The commands come from the view that hosts it.
    /// </summary>
    public sealed partial class TALMEVIOBreadcrumb : UserControl
    {
        public TALMEVIOBreadcrumb()
        {
            CopyPathCommand = new RelayCommand(() => Services.Utils.CopyToClipboard(CurrentPath ?? string.Empty));
            InitializeComponent();
        }

        /// <summary>The segments of <see cref="CurrentPath"/>, from the root to the folder itself.</summary>
        public ObservableCollection<BreadcrumbSegment> Segments { get; } = [];

        /// <summary>Puts <see cref="CurrentPath"/> on the clipboard.</summary>
        public ICommand CopyPathCommand { get; }

        public string CurrentPath
        {
            get => (string)GetValue(CurrentPathProperty);
            set => SetValue(CurrentPathProperty, value);
        }
        public static readonly DependencyProperty CurrentPathProperty =
            DependencyProperty.Register(nameof(CurrentPath), typeof(string), typeof(TALMEVIOBreadcrumb), new PropertyMetadata(null, OnSegmentsChanged));

        public ICommand NavigateCommand
        {
            get => (ICommand)GetValue(NavigateCommandProperty);
            set => SetValue(NavigateCommandProperty, value);
        }
        public static readonly DependencyProperty NavigateCommandProperty =
            DependencyProperty.Register(nameof(NavigateCommand), typeof(ICommand), typeof(TALMEVIOBreadcrumb), new PropertyMetadata(null, OnSegmentsChanged));

        public ICommand NavigateSubCommand
        {
            get => (ICommand)GetValue(NavigateSubCommandProperty);
            set => SetValue(NavigateSubCommandProperty, value);
        }
        public static readonly DependencyProperty NavigateSubCommandProperty =
            DependencyProperty.Register(nameof(NavigateSubCommand), typeof(ICommand), typeof(TALMEVIOBreadcrumb), new PropertyMetadata(null, OnSegmentsChanged));

        public ICommand GoBackCommand
        {
            get => (ICommand)GetValue(GoBackCommandProperty);
            set => SetValue(GoBackCommandProperty, value);
        }
        public static readonly DependencyProperty GoBackCommandProperty =
            DependencyProperty.Register(nameof(GoBackCommand), typeof(ICommand), typeof(TALMEVIOBreadcrumb), new PropertyMetadata(null));

        public ICommand GoForwardCommand
        {
            get => (ICommand)GetValue(GoForwardCommandProperty);
            set => SetValue(GoForwardCommandProperty, value);
        }
        public static readonly DependencyProperty GoForwardCommandProperty =
            DependencyProperty.Register(nameof(GoForwardCommand), typeof(ICommand), typeof(TALMEVIOBreadcrumb), new PropertyMetadata(null));

        public ICommand GoUpCommand
        {
            get => (ICommand)GetValue(GoUpCommandProperty);
            set => SetValue(GoUpCommandProperty, value);
        }
        public static readonly DependencyProperty GoUpCommandProperty =
            DependencyProperty.Register(nameof(GoUpCommand), typeof(ICommand), typeof(TALMEVIOBreadcrumb), new PropertyMetadata(null));

        public bool CanGoBack
        {
            get => (bool)GetValue(CanGoBackProperty);
            set => SetValue(CanGoBackProperty, value);
        }
        public static readonly DependencyProperty CanGoBackProperty =
            DependencyProperty.Register(nameof(CanGoBack), typeof(bool), typeof(TALMEVIOBreadcrumb), new PropertyMetadata(false));

        public bool CanGoForward
        {
            get => (bool)GetValue(CanGoForwardProperty);
            set => SetValue(CanGoForwardProperty, value);
        }
        public static readonly DependencyProperty CanGoForwardProperty =
            DependencyProperty.Register(nameof(CanGoForward), typeof(bool), typeof(TALMEVIOBreadcrumb), new PropertyMetadata(false));

        /// <summary>True while the path is typed in the edit box instead of shown as segments.</summary>
        public bool IsEditing
        {
            get => (bool)GetValue(IsEditingProperty);
            set => SetValue(IsEditingProperty, value);
        }
        public static readonly DependencyProperty IsEditingProperty =
            DependencyProperty.Register(nameof(IsEditing), typeof(bool), typeof(TALMEVIOBreadcrumb), new PropertyMetadata(false, OnIsEditingChanged));

        private static void OnSegmentsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var bar = (TALMEVIOBreadcrumb)d;
            bar.Segments.Clear();
            if (string.IsNullOrEmpty(bar.CurrentPath))
                return;
            for (var folder = new DirectoryInfo(bar.CurrentPath); folder != null; folder = folder.Parent)
                bar.Segments.Insert(0, new BreadcrumbSegment
                {
                    DisplayName = folder.Name,
                    FullPath = folder.FullName,
                    NavigateCommand = bar.NavigateCommand,
                    NavigateSubCommand = bar.NavigateSubCommand,
                });
            bar.Segments[^1].IsLast = true;
        }

        private static void OnIsEditingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var bar = (TALMEVIOBreadcrumb)d;
            var editing = (bool)e.NewValue;
            bar.segmentList.Visibility = editing ? Visibility.Collapsed : Visibility.Visible;
            bar.pathBox.Visibility = editing ? Visibility.Visible : Visibility.Collapsed;
            if (editing)
            {
                bar.pathBox.Text = bar.CurrentPath ?? string.Empty;
                bar.pathBox.SelectAll();
                bar.pathBox.Focus(FocusState.Programmatic);
            }
        }

        private void EditButton_Click(object sender, RoutedEventArgs e) => IsEditing = true;

        // Enter goes to the typed path, Escape leaves it; leaving the box ends the editing too.
        private void PathBox_KeyDown(object sender, KeyRoutedEventArgs e)
        {
            if (e.Key == VirtualKey.Enter)
            {
                NavigateCommand?.Execute(pathBox.Text);
                IsEditing = false;
            }
            else if (e.Key == VirtualKey.Escape)
            {
                IsEditing = false;
            }
        }

        private void PathBox_LostFocus(object sender, RoutedEventArgs e) => IsEditing = false;
    }
}
