/*
 * ArcEntry is a bindable row model whose setters store a value and then raise PropertyChanged with
 * the property's name. Setters behind a computed property, such as EmailFrom or the email flag
 * booleans, also raise that dependent name, so bound UI refreshes both. Equality and hashing
 * depend only on the full file name. ExtractionDialogInteraction adapts a dlgExtrProgress dialog
 * to IExtractionInteraction. The extraction code calls CheckpointAsync to wait out pauses and stop
 * on cancel, gets passwords by marshaling a request onto the dialog's dispatcher queue and
 * awaiting the reply, and passes progress calls straight to the dialog.
 */
using System;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using PridaRo.Utils;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.Storage;

namespace PridaRo.Models
{
    /// <summary>
    /// Two entries with the same FileFullFileName are equal even when their sizes, dates or icons
    /// differ, so hash-based collections keep only one of them.
    /// </summary>
    public sealed class ArcEntry
        : IEquatable<ArcEntry>
    , System.ComponentModel.INotifyPropertyChanged
    {

        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so plain setters pass no argument
        /// and dependent properties are raised by passing nameof explicitly; with no subscribers
        /// the null-conditional call does nothing.
        /// </summary>
        void RaiseProperChanged([System.Runtime.CompilerServices.CallerMemberName] string caller = "") =>
           this.PropertyChanged?.Invoke(this,
                             new System.ComponentModel.PropertyChangedEventArgs(caller));

        private BitmapImage icon;
        /// <summary>
        /// Every assignment raises the event, even when the new value equals the old one.
        /// </summary>
        public BitmapImage Fileicon
        {
            get => icon; set
            {
                icon = value;
                RaiseProperChanged();
            }
        }
        
        private string name;
        public string Filename
        { get => name; set { name = value; RaiseProperChanged(); } }
        
        private string path;
        public string Filepath
        { get => path; set { path = value; RaiseProperChanged(); } }
        
        /// <summary>
        /// Each raw value and its formatted text are separate properties, and setting FilePackSize
        /// does not update FilePackSizeFmt, so callers must set both to keep them in step; the same
        /// holds for the original size, ratio and date pairs.
        /// </summary>
        private long packsize;
        public long FilePackSize
        { get => packsize; set { packsize = value; RaiseProperChanged(); } }
        
        private string packsizefmt;
        public string FilePackSizeFmt
        { get => packsizefmt; set { packsizefmt = value; RaiseProperChanged(); } }

        private long origsize;
        public long FileOrigSize
        { get => origsize; set { origsize = value; RaiseProperChanged(); } }

        private string origsizefmt;
        public string FileOrigSizeFmt
        { get => origsizefmt; set { origsizefmt = value; RaiseProperChanged(); } }

        private double ratio;
        public double FileRatio
        { get => ratio; set { ratio = value; RaiseProperChanged(); } }

        private string ratiofmt;
        public string FileRatioFmt
        { get => ratiofmt; set { ratiofmt = value; RaiseProperChanged(); } }

        private DateTime dtime;
        public DateTime FileDateTime
        { get => dtime; set { dtime = value; RaiseProperChanged(); } }

        private string dtimefmt;
        public string FileDateTimeFmt
        { get => dtimefmt; set { dtimefmt = value; RaiseProperChanged(); } }

        private string attributes;
        public string FileExtAttributes
        { get => attributes; set { attributes = value; RaiseProperChanged(); } }

        private string type;
        public string FileType
        { get => type; set { type = value; RaiseProperChanged(); } }

        private bool isdir;
        public bool IsDirectory
        { get => isdir; set { isdir = value; RaiseProperChanged(); } }

        private bool haspassword;
        public bool HasPassword
        { get => haspassword; set { haspassword = value; RaiseProperChanged(); } }
        
        private bool hascomment;
        public bool HasComment
        { get => hascomment; set { hascomment = value; RaiseProperChanged(); } }

        private string comprmethod;
        public string FileComprMethod
        { get => comprmethod; set { comprmethod = value; RaiseProperChanged(); } }

        private string comment;
        public string FileComment
        { get => comment; set { comment = value; RaiseProperChanged(); } }

        private string crc32;
        public string FileCRC32
        { get => crc32; set { crc32 = value; RaiseProperChanged(); } }

        private string fullpath;
        public string FileFullFileName
        { get => fullpath; set { fullpath = value; RaiseProperChanged(); } }

        private string hostos;
        public string FileHostOs
        { get => hostos; set { hostos = value; RaiseProperChanged(); } }

        /// <summary>
        /// The field starts at 0, but the constructor's default of 1 leaves icons fully opaque
        /// unless a caller passes a lower value.
        /// </summary>
        private float iopacity;
        public float IconOpacity
        { get => iopacity; set { iopacity = value; RaiseProperChanged(); } }

        private Microsoft.UI.Xaml.Media.Brush markerBackground;
        public Microsoft.UI.Xaml.Media.Brush MarkerBackground
        { get => markerBackground; set { markerBackground = value; RaiseProperChanged(); } }

        private Microsoft.UI.Xaml.Media.Brush markerForeground;
        public Microsoft.UI.Xaml.Media.Brush MarkerForeground
        { get => markerForeground; set { markerForeground = value; RaiseProperChanged(); } }

        private bool hasMarker;
        public bool HasMarker
        { get => hasMarker; set { hasMarker = value; RaiseProperChanged(); } }

        private string emailSubject;
        public string EmailSubject
        { get => emailSubject; set { emailSubject = value; RaiseProperChanged(); } }

        private string emailFrom;
        /// <summary>
        /// EmailFromDisplay has no backing field and is computed from emailFrom, so it is raised
        /// here too; otherwise bindings would keep showing the old sender.
        /// </summary>
        public string EmailFrom
        { get => emailFrom; set { emailFrom = value; RaiseProperChanged(); RaiseProperChanged(nameof(EmailFromDisplay)); } }

        /// <summary>
        /// Computed on each read by passing emailFrom as the argument to the localized format
        /// string; string.Format renders a null emailFrom as empty text.
        /// </summary>
        public string EmailFromDisplay => string.Format(StringUtils.GetResString("mailboxFromDisplayFormat"), this.emailFrom);

        private string emailTo;
        public string EmailTo
        { get => emailTo; set { emailTo = value; RaiseProperChanged(); } }

        private string emailMessageId;
        public string EmailMessageId
        { get => emailMessageId; set { emailMessageId = value; RaiseProperChanged(); } }

        private string emailInReplyTo;
        public string EmailInReplyTo
        { get => emailInReplyTo; set { emailInReplyTo = value; RaiseProperChanged(); } }

        private string emailReferences;
        public string EmailReferences
        { get => emailReferences; set { emailReferences = value; RaiseProperChanged(); } }

        private bool emailHasAttachments;
        /// <summary>
        /// Each email flag setter also raises its matching Visibility property, because that
        /// property is computed from the flag and has no notification of its own.
        /// </summary>
        public bool EmailHasAttachments
        { get => emailHasAttachments; set { emailHasAttachments = value; RaiseProperChanged(); RaiseProperChanged(nameof(EmailHasAttachmentsVisibility)); } }
        /// <summary>
        /// True maps to Visible and false to Collapsed, so a hidden marker takes no layout space
        /// instead of leaving a gap.
        /// </summary>
        public Visibility EmailHasAttachmentsVisibility
            => this.emailHasAttachments ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// The tooltip text is read from resources on every get and never raises a change.
        /// </summary>
        public string EmailHasAttachmentsToolTip => StringUtils.GetResString("mailboxHasAttachmentsToolTip");

        private string emailPriorityGlyph;
        public string EmailPriorityGlyph
        { get => emailPriorityGlyph; set { emailPriorityGlyph = value; RaiseProperChanged(); } }

        private string emailPriorityToolTip;
        public string EmailPriorityToolTip
        { get => emailPriorityToolTip; set { emailPriorityToolTip = value; RaiseProperChanged(); } }

        private bool emailPriorityVisible;
        /// <summary>
        /// Visibility of the priority marker is set separately from the glyph and tooltip, so
        /// assigning a glyph alone does not show it.
        /// </summary>
        public bool EmailPriorityVisible
        { get => emailPriorityVisible; set { emailPriorityVisible = value; RaiseProperChanged(); RaiseProperChanged(nameof(EmailPriorityVisibility)); } }
        public Visibility EmailPriorityVisibility
            => this.emailPriorityVisible ? Visibility.Visible : Visibility.Collapsed;

        private bool emailRepliedToSender;
        public bool EmailRepliedToSender
        { get => emailRepliedToSender; set { emailRepliedToSender = value; RaiseProperChanged(); RaiseProperChanged(nameof(EmailRepliedToSenderVisibility)); } }
        public Visibility EmailRepliedToSenderVisibility
            => this.emailRepliedToSender ? Visibility.Visible : Visibility.Collapsed;

        public string EmailRepliedToSenderToolTip => StringUtils.GetResString("mailboxRepliedToSenderToolTip");

        private bool emailRepliedToAll;
        public bool EmailRepliedToAll
        { get => emailRepliedToAll; set { emailRepliedToAll = value; RaiseProperChanged(); RaiseProperChanged(nameof(EmailRepliedToAllVisibility)); } }
        public Visibility EmailRepliedToAllVisibility
            => this.emailRepliedToAll ? Visibility.Visible : Visibility.Collapsed;

        public string EmailRepliedToAllToolTip => StringUtils.GetResString("mailboxRepliedToAllToolTip");

        private bool emailForwarded;
        public bool EmailForwarded
        { get => emailForwarded; set { emailForwarded = value; RaiseProperChanged(); RaiseProperChanged(nameof(EmailForwardedVisibility)); } }
        public Visibility EmailForwardedVisibility
            => this.emailForwarded ? Visibility.Visible : Visibility.Collapsed;

        public string EmailForwardedToolTip => StringUtils.GetResString("mailboxForwardedToolTip");

        /// <summary>
        /// The subject column takes the remaining width (1 star) and the date column is a fixed 180
        /// pixels; these initializers run before the constructor body, which leaves them unchanged.
        /// </summary>
        private Microsoft.UI.Xaml.GridLength emailSubjectColumnWidth = new(1, GridUnitType.Star);
        public Microsoft.UI.Xaml.GridLength EmailSubjectColumnWidth
        { get => emailSubjectColumnWidth; set { emailSubjectColumnWidth = value; RaiseProperChanged(); } }

        private Microsoft.UI.Xaml.GridLength emailDateColumnWidth = new(180, GridUnitType.Pixel);
        public Microsoft.UI.Xaml.GridLength EmailDateColumnWidth
        { get => emailDateColumnWidth; set { emailDateColumnWidth = value; RaiseProperChanged(); } }

        private string ntOwner;
        public string FileNtOwner
        { get => ntOwner; set { ntOwner = value; RaiseProperChanged(); } }

        private string ntGroup;
        public string FileNtGroup
        { get => ntGroup; set { ntGroup = value; RaiseProperChanged(); } }

        private int ntDiscretionaryAclCount;
        public int FileNtDiscretionaryAclCount
        { get => ntDiscretionaryAclCount; set { ntDiscretionaryAclCount = value; RaiseProperChanged(); } }

        private int ntAlternateDataStream;
        public int FileNtAlternateDataStream
        { get => ntAlternateDataStream; set { ntAlternateDataStream = value; RaiseProperChanged(); } }

        private int ntBinaryLength;
        public int FileNtBinaryLength
        { get => ntBinaryLength; set { ntBinaryLength = value; RaiseProperChanged(); } }

        private string sha1;
        public string FileSha1
        { get => sha1; set { sha1 = value; RaiseProperChanged(); } }

        private string shortName;
        public string FileShortName
        { get => shortName; set { shortName = value; RaiseProperChanged(); } }

        private int ntHardLinkCount;
        public int FileNtHardLinkCount
        { get => ntHardLinkCount; set { ntHardLinkCount = value; RaiseProperChanged(); } }

        /// <summary>
        /// Every parameter is optional; new DateTime() is DateTime.MinValue, and the brushes,
        /// marker flag and email fields are not covered here and stay at their defaults.
        /// </summary>
        public ArcEntry(BitmapImage fIcon = null, string fName = "", string fPath = "",
            long fPackSize = 0, string fPackSizeFmt = "",
            long fOrigSize = 0, string fOrigSizeFmt = "",
            double fRatio = 0, string fRatioFmt = "",
            DateTime fDateTime = new DateTime(), string fDateTimeFmt = "",
            string fExtAttributes = "",
            string fType = "", bool fIsDirectory = false, bool fHasPassword = false,
            string fComprMethod = "",bool fHasComment = false, string fComment = "",
            string fCRC32 = "", string fFullPath = "", string fHostOs = "",
            float fIconOpacity = 1, string fNtOwner = "", string fNtGroup = "",
            int fNtDiscretionaryAclCount = 0, int fNtAlternateDataStream = 0,
            int fNtBinaryLength = 0, string fSha1 = "", string fShortName = "",
            int fNtHardLinkCount = 0)
        { 
            // Backing fields are written directly, so no PropertyChanged fires during
            // construction, when nothing can be subscribed yet.
            icon = fIcon;
            name = fName;
            path = fPath;
            packsize = fPackSize;
            packsizefmt = fPackSizeFmt;
            origsize = fOrigSize;
            origsizefmt = fOrigSizeFmt;
            ratio = fRatio;
            ratiofmt= fRatioFmt;
            dtime = fDateTime;
            dtimefmt = fDateTimeFmt;
            attributes = fExtAttributes;
            type = fType;
            isdir = fIsDirectory;
            haspassword = fHasPassword;
            comprmethod = fComprMethod;
            hascomment = fHasComment;
            comment = fComment;
            crc32 = fCRC32;
            fullpath = fFullPath;
            hostos = fHostOs;
            iopacity = fIconOpacity;
            ntOwner = fNtOwner;
            ntGroup = fNtGroup;
            ntDiscretionaryAclCount = fNtDiscretionaryAclCount;
            ntAlternateDataStream = fNtAlternateDataStream;
            ntBinaryLength = fNtBinaryLength;
            sha1 = fSha1;
            shortName = fShortName;
            ntHardLinkCount = fNtHardLinkCount;
        }

        /// <summary>
        /// The 'as' cast yields null for any non-ArcEntry argument, which the typed overload
        /// reports as not equal.
        /// </summary>
        public override bool Equals(object other) => Equals(other as ArcEntry);

        public bool Equals(ArcEntry other)
        {
            if (other == null) return false;
            //Two arc entries are equal if their paths are equal
            return other.FileFullFileName == fullpath;
        }

        /// <summary>
        /// 19 * 31 is the constant 589, so an entry with a null path hashes to 589. Equal paths
        /// give equal hashes, which matches Equals. Changing FileFullFileName while the entry sits
        /// in a hash set or serves as a dictionary key leaves it in the wrong bucket.
        /// </summary>
        public override int GetHashCode() =>
            unchecked(19 * 31) + (fullpath == null ? 0 : fullpath.GetHashCode());

    } //class ArcEntry

} // namespace PridaRo.Models


namespace PridaRo.Dialogs
{
    /// <summary>
    /// Holds no state of its own; pause and cancel flags live on the wrapped dialog, which it must
    /// keep alive for as long as extraction runs.
    /// </summary>
    internal sealed class ExtractionDialogInteraction : IExtractionInteraction
    {
        private readonly dlgExtrProgress dialog;

        internal ExtractionDialogInteraction(dlgExtrProgress dialog)
        {
            this.dialog = dialog;
        }

        /// <summary>
        /// Passes straight through to the dialog, so a cancel set by the extraction code or by the
        /// dialog is seen by both.
        /// </summary>
        public bool HasCanceled
        {
            get => this.dialog.HasCanceled;
            set => this.dialog.HasCanceled = value;
        }

        /// <summary>
        /// Polls every 100 ms while the dialog is paused; for example, a 350 ms pause gives about
        /// four polls. Canceling during a pause ends the loop and then throws. When neither paused
        /// nor canceled, the method returns an already completed task without awaiting.
        /// </summary>
        public async Task CheckpointAsync()
        {
            while (this.dialog.IsPaused && !this.dialog.HasCanceled)
                await Task.Delay(100);
            if (this.dialog.HasCanceled)
                throw new OperationCanceledException();
        }

        /// <summary>
        /// The password prompt has to run on the dialog's UI thread, so the request is enqueued
        /// there and a TaskCompletionSource carries the answer back to the awaiting extraction
        /// code.
        /// </summary>
        public Task<ExtractionPasswordResult> RequestPasswordAsync(string entry, bool applyToAll, bool firstTry)
        {
            // RunContinuationsAsynchronously keeps the awaiting extraction code from running
            // inline on the UI thread when the result is set there.
            TaskCompletionSource<ExtractionPasswordResult> result =
                new TaskCompletionSource<ExtractionPasswordResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            bool queued = this.dialog.DispatcherQueue.TryEnqueue(async () =>
            {
                try
                {
                    (string password, bool skip, bool canceled, bool applyAll) =
                        await this.dialog.RequestExtractionPasswordAsync(entry, applyToAll, firstTry);
                    // The dialog returns (password, skip, canceled, applyAll), but the result
                    // constructor takes skip, canceled, password, applyAll, so keep this order
                    // when editing either side.
                    result.TrySetResult(new ExtractionPasswordResult(skip, canceled, password, applyAll));
                }
                catch (Exception ex)
                {
                    // The enqueued lambda is async void, so without this catch an exception would
                    // escape on the UI thread and the returned task would never complete.
                    result.TrySetException(ex);
                }
            });
            // TryEnqueue returns false when the dispatcher queue takes no more work; faulting the
            // task with the localized message keeps the caller from waiting forever.
            if (!queued)
                result.TrySetException(new InvalidOperationException(StringUtils.GetResString("shellExtractionClosing")));
            return result.Task;
        }

        /// <summary>
        /// These members call the dialog one-to-one with no marshaling, so any switch to the UI
        /// thread is left to the dialog's own methods.
        /// </summary>
        public void ReportStagePercent(int percent) => this.dialog.ReportShellStagePercent(percent);
        public void SetTotalEntries(long count) => this.dialog.SetTotalEntries(count);
        public void SetCurrentEntry(string name) => this.dialog.SetCurrentEntry(name);
        /// <summary>
        /// updateLog defaults to true and is passed through unchanged.
        /// </summary>
        public void UpdateProgress(long done, long total, bool updateLog = true) =>
            this.dialog.UpdateProgress(done, total, updateLog);
        public void UpdateFileProgress(long done, long total) => this.dialog.UpdateFileProgress(done, total);
        public void UpdateCrcCheckedCount(long count) => this.dialog.UpdateCrcCheckedCount(count);
        /// <summary>
        /// committed defaults to false; the dialog decides what an uncommitted record means.
        /// </summary>
        public void RecordExtractedEntry(string name, bool directory, bool committed = false) =>
            this.dialog.RecordExtractedEntry(name, directory, committed);
    } //class ExtractionDialogInteraction
    
}
