/*
 * Shows loading progress in a content dialog: UpdateProgress queues its changes onto the dialog's
 * UI thread so background work can report progress, then updates the bar, a rounded percentage
 * label and a caller-supplied text line.
 */
using System;
using Microsoft.UI.Xaml.Controls;

namespace PridaRo.Dialogs
{
    public sealed partial class dlgLoader : ContentDialog
    {
        public dlgLoader()
        {
            InitializeComponent();
        }

        public void UpdateProgress(int progress, string pText, int max = 100)
        {

            // Update progress on GUI thread
            this.DispatcherQueue.TryEnqueue(() => {
                // Update the progress bar
                dlgLoadingProgressBar.Maximum = max;
                dlgLoadingProgressBar.Value = progress;

                // Calculate and display the percentage
                double percentage = (double)progress / max * 100;
                // Example: progress 37 with max 120 gives 30.83, shown as "31%"; Math.Round rounds
                // midpoints to even by default, so 12.5 shows as "12%".
                var mRounded = Math.Round(percentage);
                string roundedPercentage = mRounded.ToString();
                dlgPercentage.Text = roundedPercentage + "%";
                dlgFileCounter.Text = pText;
            });

        }

        private void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {

        }

        private void ContentDialog_SecondaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {

        }
    }

}
