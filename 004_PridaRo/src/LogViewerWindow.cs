/*
 * Shows a chosen .zglog file as read-only text in a window. The constructor builds a four-row
 * grid: a toolbar with the open button and progress ring, the file path, an error bar, and the
 * text box. It wires the button to a file picker that passes the chosen path to OpenAsync, which
 * callers may also invoke directly. OpenAsync blocks reopening while a read is in flight and
 * reports any failure through the error bar.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using System;
using System.Threading.Tasks;
using WinUIEx;
using PridaRo.Utils;

namespace PridaRo
{
    internal sealed class LogViewerWindow : WindowEx
    {
        /// <summary>
        /// NoWrap with a monospace font keeps log columns aligned, so long lines scroll
        /// horizontally instead of wrapping.
        /// </summary>
        private readonly TextBox text = new()
        {
            IsReadOnly = true,
            AcceptsReturn = true,
            TextWrapping = TextWrapping.NoWrap,
            FontFamily = new FontFamily("Consolas"),
            FontSize = 13
        };

        private readonly TextBlock fileName = new() { TextWrapping = TextWrapping.Wrap };
        private readonly InfoBar error = new() { Severity = InfoBarSeverity.Error, IsClosable = true };
        private readonly ProgressRing loading = new() { Width = 24, Height = 24, IsActive = false };
        private readonly Button open = new() { Content = StringUtils.GetResString("LogViewerOpen") };

        internal LogViewerWindow()
        {
            Title = StringUtils.GetResString("LogViewerTitle");
            Width = 1000;
            Height = 720;
            this.SetIcon(System.IO.Path.Combine(AppContext.BaseDirectory, "zgxlogo.ico"));

            var root = new Grid { Padding = new Thickness(20), RowSpacing = 12 };
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Only the last row is star-sized, so the log text takes whatever height the three
            // auto rows leave.
            root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            var toolbar = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 12 };
            toolbar.Children.Add(open);
            toolbar.Children.Add(loading);
            root.Children.Add(toolbar);
            Grid.SetRow(fileName, 1);
            root.Children.Add(fileName);
            Grid.SetRow(error, 2);
            root.Children.Add(error);
            ScrollViewer.SetHorizontalScrollBarVisibility(text, ScrollBarVisibility.Auto);
            ScrollViewer.SetVerticalScrollBarVisibility(text, ScrollBarVisibility.Auto);
            Grid.SetRow(text, 3);
            root.Children.Add(text);
            Content = root;

            open.Click += async (_, _) =>
            {
                var picker = new Windows.Storage.Pickers.FileOpenPicker();
                // A desktop WinUI picker must be tied to the window handle before it is shown.
                WinRT.Interop.InitializeWithWindow.Initialize(picker, WinRT.Interop.WindowNative.GetWindowHandle(this));
                picker.FileTypeFilter.Add(".zglog");
                var file = await picker.PickSingleFileAsync();
                // Cancelling the picker returns null, which leaves the current contents untouched.
                if (file != null)
                    await OpenAsync(file.Path);
            };
        }

        internal async Task OpenAsync(string path)
        {
            open.IsEnabled = false;
            loading.IsActive = true;
            error.IsOpen = false;
            // Clearing first means a failed read never leaves the previous file's text beside the
            // new path.
            text.Text = "";
            fileName.Text = path;

            try
            {
                text.Text = await ExtractionLogStore.ReadEncryptedAsync(path);
                // The title changes only after a successful read, so a failure keeps the earlier
                // title.
                Title = System.IO.Path.GetFileName(path) + " — " + StringUtils.GetResString("LogViewerTitle");
            }
            catch (Exception)
            {
                error.Title = StringUtils.GetResString("LogViewerError");
                error.Message = StringUtils.GetResString("LogViewerErrorDetails");
                error.IsOpen = true;
            }
            finally
            {
                // This runs on both success and failure, so the button and ring can never stay
                // stuck in the loading state.
                open.IsEnabled = true;
                loading.IsActive = false;
            }
        }
    }
}
