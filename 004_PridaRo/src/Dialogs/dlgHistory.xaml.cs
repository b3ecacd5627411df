/*
 * Shows a calendar of the days that have history and lists the files recorded for a picked day,
 * with their click counts. The caller must fill highlightedDates before the calendar draws,
 * because the day-cell handler uses it to bold and enable only those days. A pick from the
 * calendar or the date picker becomes a yyyyMMdd key. That key fetches path-to-count pairs from
 * DbUtils, which rebuild mHistoryEntries. Clicking an existing file stores it in SelFile and hides
 * the dialog, so the caller reads SelFile after it closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using PridaRo.Utils;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation  ;
using Windows.Foundation;
using Windows.Foundation.Collections;

namespace PridaRo.Dialogs
{
    public sealed partial class dlgHistory : ContentDialog
    {
        public Windows.Storage.StorageFile SelFile { get; set; }
        /// <summary>
        /// Days that have history; both the calendar cell handler and the date picker look up a
        /// day's midnight here.
        /// </summary>
        public HashSet<DateTimeOffset> highlightedDates { get; set; }
        public ObservableCollection<mHistoryEntry> mHistoryEntries;

        public dlgHistory()
        {
            this.InitializeComponent();
            mHistoryEntries = new ObservableCollection<mHistoryEntry>();    

            cvHistory.CalendarViewDayItemChanging += CalendarView_CalendarViewDayItemChanging;
        }

        private void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
        }

        private void ContentDialog_SecondaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
        }

        private void ContentDialog_Opened(ContentDialog sender, ContentDialogOpenedEventArgs args)
        {

        }

        private void CalendarView_CalendarViewDayItemChanging(CalendarView sender,
                                                      CalendarViewDayItemChangingEventArgs args)
        {
            // With no history days every cell keeps its default look and stays enabled, but
            // highlightedDates must already be assigned.
            if (highlightedDates.Count == 0)
                return;

            DateTimeOffset dtHighl = args.Item.Date;

            // Date gives a DateTime that converts implicitly to a DateTimeOffset at the local
            // offset, so a stored day matches only if it is that same local-midnight instant. Days
            // without history are disabled so they cannot be picked.
            if (highlightedDates.Contains(dtHighl.Date))
            {

                var lblevent = FindFirstChildOfType<TextBlock>(args.Item);
                if (lblevent != null)
                {
                    lblevent.FontWeight = FontWeights.SemiBold;
                }
                args.Item.IsEnabled = true;
            }
            else
            {
                var lblevent = FindFirstChildOfType<TextBlock>(args.Item);
                if (lblevent != null)
                {
                    lblevent.FontWeight = FontWeights.Normal;
                }
                args.Item.IsEnabled = false;
            }
        }

        /// <summary>
        /// Looks only one level down the visual tree and returns the first match, or null if the
        /// control has no child of type T.
        /// </summary>
        private T FindFirstChildOfType<T>(DependencyObject control)
            where T : DependencyObject
        {
            int nChildCount = VisualTreeHelper.GetChildrenCount(control);

            for (int i = 0; i < nChildCount; i++)
            {
                if (VisualTreeHelper.GetChild(control, i) is T child)
                    return child;
            }
            return default(T);
        }

        private void cvHistory_SelectedDatesChanged(CalendarView sender,
                                                    CalendarViewSelectedDatesChangedEventArgs args)
        {
            if (args.AddedDates.Count > 0)
            {
                // Only the first added date is used. A change that only removes dates does
                // nothing. The date is round-tripped through ToString and TryParse with
                // AssumeLocal, then formatted as the eight-digit key GetEntriesForDay expects.
                string sDate = args.AddedDates.ToList()[0].ToString();
                DateTimeOffset dt;

                if (DateTimeOffset.TryParse(sDate, null, System.Globalization.DateTimeStyles.AssumeLocal, out dt))
                {
                    string outputCalendarDateString = dt.ToString("yyyyMMdd");
                    GetEntriesForDay(outputCalendarDateString);
                }
                else
                {
                    Console.WriteLine("Invalid date string format.");
                }
            }
        }

        /// <summary>
        /// Being async void, callers cannot await it. The list fills whenever the DbUtils query
        /// completes, and its exceptions are caught below.
        /// </summary>
        public async void GetEntriesForDay(string mDay)
        {
            //Load the Entries of a selected History Day

            dlgHistoryBlankEntry.Visibility = Visibility.Collapsed;
            dlgHistoryBlankDay.Visibility = Visibility.Collapsed;

            try
            {
                Dictionary<string, int> dictFiles = new Dictionary<string, int>();
                dictFiles = await DbUtils.GetHistoryEntries(mDay);

                mHistoryEntries.Clear();

                // A null result shows the blank-day notice. An empty dictionary instead gives an
                // empty list with no notice, and an exception empties the list without showing
                // either notice.
                if(dictFiles == null)
                {
                    lvHistory.ItemsSource = null;
                    dlgHistoryBlankDay.Visibility = Visibility.Visible;
                    return;
                }

                // Each key is a full path and each value its click count. The path is split into
                // name and folder for display, and kept whole for opening.
                foreach (var mEntry in dictFiles)
                {
                    mHistoryEntry mEnt = new mHistoryEntry();
                    mEnt.mIcon = FileUtils.GetFileIcon(mEntry.Key,FileUtils.mIconSize.mSmall);
                    mEnt.mFileName = Path.GetFileName(mEntry.Key);
                    mEnt.mFilePath = Path.GetDirectoryName(mEntry.Key);
                    mEnt.mFullPath = mEntry.Key;
                    mEnt.mClicks = mEntry.Value;
                    mHistoryEntries.Add(mEnt);
                }

                lvHistory.ItemsSource = mHistoryEntries;
            }
            catch
            {
                lvHistory.ItemsSource = null;
            }
        }

        private void btn_Test_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }

        private async void lvHistory_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Entries whose file no longer exists are ignored and the dialog stays open.
            if (e.ClickedItem is mHistoryEntry entry &&
                !string.IsNullOrWhiteSpace(entry.mFullPath) &&
                File.Exists(entry.mFullPath))
            {
                SelFile = await Windows.Storage.StorageFile.GetFileFromPathAsync(entry.mFullPath);
                this.Hide();
            }
        }

        private void DatePicker_DateChanged(object sender, DatePickerValueChangedEventArgs e)
        {
            // A day with history replaces the calendar selection, which raises
            // SelectedDatesChanged and loads that day. An event raised by the Clear carries no
            // added dates and is ignored. Other days open the ibNoDate info bar.
            if (highlightedDates.Contains(e.NewDate.Date))
            {
                cvHistory.SelectedDates.Clear();
                cvHistory.SelectedDates.Add(e.NewDate.Date);
                ibNoDate.IsOpen = false;
            }
            else
                ibNoDate.IsOpen = true ;
        }
    }
}
