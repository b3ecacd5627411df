/*
 * Models one row of an archive listing as a WinUI binding source: each stored value has a private
 * field and a public property whose setter saves the value and raises PropertyChanged under the
 * property's own name. Setters whose value feeds a computed property, such as the email flags and
 * sender, raise a second notification for that computed name so bound Visibility and display text
 * refresh as well. The constructor fills the file, icon and NTFS fields directly, while the email,
 * marker and column width fields keep their defaults until set. Equality and hashing look only at
 * the full file name.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using PridaRo.Utils;

#nullable disable

namespace PridaRo.Models
{

    public sealed class ArcEntry : IEquatable<ArcEntry>, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised only by property setters; the constructor writes fields directly, so building an
        /// entry notifies nobody.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name when no argument is passed, so
        /// inside the Filename setter the event carries "Filename"; passing an explicit nameof
        /// notifies a computed property instead.
        /// </summary>
        private void RaiseProperChanged([CallerMemberName] string caller = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(caller));

        private BitmapImage icon;
        /// <summary>
        /// The constructor leaves this null unless fIcon is given.
        /// </summary>
        public BitmapImage Fileicon
        {
            get { return icon; }
            set { this.icon = value; RaiseProperChanged(); }
        }

        private string name;
        public string Filename
        {
            get { return name; }
            set { this.name = value; RaiseProperChanged(); }
        }

        private string path;
        public string Filepath
        {
            get { return path; }
            set { this.path = value; RaiseProperChanged(); }
        }

        private long packsize;
        /// <summary>
        /// Packed size as a number; FilePackSizeFmt is a separate string that is never derived from
        /// it, so code that changes one must also set the other.
        /// </summary>
        public long FilePackSize
        {
            get { return packsize; }
            set { this.packsize = value; RaiseProperChanged(); }
        }

        private string packsizefmt;
        public string FilePackSizeFmt
        {
            get { return packsizefmt; }
            set { this.packsizefmt = value; RaiseProperChanged(); }
        }

        private long origsize;
        /// <summary>
        /// Like the packed size, the original size and FileOrigSizeFmt are independent values set
        /// side by side.
        /// </summary>
        public long FileOrigSize
        {
            get { return origsize; }
            set { this.origsize = value; RaiseProperChanged(); }
        }

        private string origsizefmt;
        public string FileOrigSizeFmt
        {
            get { return origsizefmt; }
            set { this.origsizefmt = value; RaiseProperChanged(); }
        }

        private double ratio;
        /// <summary>
        /// Stored as given; nothing here computes it from the two sizes, and FileRatioFmt is set
        /// separately.
        /// </summary>
        public double FileRatio
        {
            get { return ratio; }
            set { this.ratio = value; RaiseProperChanged(); }
        }

        private string ratiofmt;
        public string FileRatioFmt
        {
            get { return ratiofmt; }
            set { this.ratiofmt = value; RaiseProperChanged(); }
        }

        private DateTime dtime;
        /// <summary>
        /// Defaults to DateTime.MinValue when the constructor's fDateTime is omitted;
        /// FileDateTimeFmt holds the display text separately.
        /// </summary>
        public DateTime FileDateTime
        {
            get { return dtime; }
            set { this.dtime = value; RaiseProperChanged(); }
        }

        private string dtimefmt;
        public string FileDateTimeFmt
        {
            get { return dtimefmt; }
            set { this.dtimefmt = value; RaiseProperChanged(); }
        }

        private string attributes;
        public string FileExtAttributes
        {
            get { return attributes; }
            set { this.attributes = value; RaiseProperChanged(); }
        }

        private string type;
        public string FileType
        {
            get { return type; }
            set { this.type = value; RaiseProperChanged(); }
        }

        private bool isdir;
        public bool IsDirectory
        {
            get { return isdir; }
            set { this.isdir = value; RaiseProperChanged(); }
        }

        private bool haspassword;
        public bool HasPassword
        {
            get { return haspassword; }
            set { this.haspassword = value; RaiseProperChanged(); }
        }

        private bool hascomment;
        public bool HasComment
        {
            get { return hascomment; }
            set { this.hascomment = value; RaiseProperChanged(); }
        }

        private string comprmethod;
        public string FileComprMethod
        {
            get { return comprmethod; }
            set { this.comprmethod = value; RaiseProperChanged(); }
        }

        private string comment;
        public string FileComment
        {
            get { return comment; }
            set { this.comment = value; RaiseProperChanged(); }
        }

        private string crc32;
        public string FileCRC32
        {
            get { return crc32; }
            set { this.crc32 = value; RaiseProperChanged(); }
        }

        private string fullpath;
        /// <summary>
        /// The only value used by Equals and GetHashCode; changing it on an entry held in a hashed
        /// collection can leave the entry stored under its old hash.
        /// </summary>
        public string FileFullFileName
        {
            get { return fullpath; }
            set { this.fullpath = value; RaiseProperChanged(); }
        }

        private string hostos;
        public string FileHostOs
        {
            get { return hostos; }
            set { this.hostos = value; RaiseProperChanged(); }
        }

        private float iopacity;
        /// <summary>
        /// The constructor defaults this to 1.0f, fully opaque.
        /// </summary>
        public float IconOpacity
        {
            get { return iopacity; }
            set { this.iopacity = value; RaiseProperChanged(); }
        }

        private Brush markerBackground;
        /// <summary>
        /// Marker brushes and HasMarker are not constructor parameters, so they start null and
        /// false until a caller assigns them.
        /// </summary>
        public Brush MarkerBackground
        {
            get { return markerBackground; }
            set { this.markerBackground = value; RaiseProperChanged(); }
        }

        private Brush markerForeground;
        public Brush MarkerForeground
        {
            get { return markerForeground; }
            set { this.markerForeground = value; RaiseProperChanged(); }
        }

        private bool hasMarker;
        public bool HasMarker
        {
            get { return hasMarker; }
            set { this.hasMarker = value; RaiseProperChanged(); }
        }

        private string emailSubject;
        /// <summary>
        /// Email fields are not constructor parameters; their strings start null, unlike the file
        /// text fields, which default to empty strings.
        /// </summary>
        public string EmailSubject
        {
            get { return emailSubject; }
            set { this.emailSubject = value; RaiseProperChanged(); }
        }

        private string emailFrom;
        public string EmailFrom
        {
            get { return emailFrom; }
            set
            {
                this.emailFrom = value;
                RaiseProperChanged();
                // Notifies EmailFromDisplay as well, because that property is recomputed from
                // emailFrom on every read and has no setter of its own to raise it.
                RaiseProperChanged(nameof(EmailFromDisplay));
            }
        }

        /// <summary>
        /// Built on each read by inserting emailFrom as argument {0} of the format that
        /// StringUtils.GetResString returns for mailboxFromDisplayFormat; string.Format inserts a
        /// null sender as an empty string.
        /// </summary>
        public string EmailFromDisplay
            => string.Format(StringUtils.GetResString("mailboxFromDisplayFormat"), emailFrom);

        private string emailTo;
        public string EmailTo
        {
            get { return emailTo; }
            set { this.emailTo = value; RaiseProperChanged(); }
        }

        private string emailMessageId;
        public string EmailMessageId
        {
            get { return emailMessageId; }
            set { this.emailMessageId = value; RaiseProperChanged(); }
        }

        private string emailInReplyTo;
        public string EmailInReplyTo
        {
            get { return emailInReplyTo; }
            set { this.emailInReplyTo = value; RaiseProperChanged(); }
        }

        private string emailReferences;
        public string EmailReferences
        {
            get { return emailReferences; }
            set { this.emailReferences = value; RaiseProperChanged(); }
        }

        private bool emailHasAttachments;
        public bool EmailHasAttachments
        {
            get { return emailHasAttachments; }
            set
            {
                this.emailHasAttachments = value;
                RaiseProperChanged();
                // The second notification refreshes EmailHasAttachmentsVisibility, which reads
                // emailHasAttachments directly.
                RaiseProperChanged(nameof(EmailHasAttachmentsVisibility));
            }
        }

        /// <summary>
        /// Maps the flag to Visibility so XAML can bind it without a converter; Collapsed also
        /// removes the element from layout.
        /// </summary>
        public Visibility EmailHasAttachmentsVisibility
            => emailHasAttachments ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Reads the resource string on each access and never raises a change event, since the text
        /// does not depend on entry state.
        /// </summary>
        public string EmailHasAttachmentsToolTip
            => StringUtils.GetResString("mailboxHasAttachmentsToolTip");

        // ---- Priority indicator ----

        private string emailPriorityGlyph;
        /// <summary>
        /// Glyph and tooltip are plain values; whether they show depends only on
        /// EmailPriorityVisible, so setting a glyph alone does not make it visible.
        /// </summary>
        public string EmailPriorityGlyph
        {
            get { return emailPriorityGlyph; }
            set { this.emailPriorityGlyph = value; RaiseProperChanged(); }
        }

        private string emailPriorityToolTip;
        public string EmailPriorityToolTip
        {
            get { return emailPriorityToolTip; }
            set { this.emailPriorityToolTip = value; RaiseProperChanged(); }
        }

        private bool emailPriorityVisible;
        public bool EmailPriorityVisible
        {
            get { return emailPriorityVisible; }
            set
            {
                this.emailPriorityVisible = value;
                RaiseProperChanged();
                // Refreshes EmailPriorityVisibility, which is derived from this flag.
                RaiseProperChanged(nameof(EmailPriorityVisibility));
            }
        }

        public Visibility EmailPriorityVisibility
            => emailPriorityVisible ? Visibility.Visible : Visibility.Collapsed;

        // ---- Reply status indicators ----

        private bool emailRepliedToSender;
        public bool EmailRepliedToSender
        {
            get { return emailRepliedToSender; }
            set
            {
                this.emailRepliedToSender = value;
                RaiseProperChanged();
                // Each reply status flag follows the same pattern: store, notify itself, then
                // notify its Visibility counterpart.
                RaiseProperChanged(nameof(EmailRepliedToSenderVisibility));
            }
        }

        public Visibility EmailRepliedToSenderVisibility
            => emailRepliedToSender ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Tooltips for the reply indicators are fixed resource strings, the same for every entry.
        /// </summary>
        public string EmailRepliedToSenderToolTip
            => StringUtils.GetResString("mailboxRepliedToSenderToolTip");

        private bool emailRepliedToAll;
        public bool EmailRepliedToAll
        {
            get { return emailRepliedToAll; }
            set
            {
                this.emailRepliedToAll = value;
                RaiseProperChanged();
                RaiseProperChanged(nameof(EmailRepliedToAllVisibility));
            }
        }

        public Visibility EmailRepliedToAllVisibility
            => emailRepliedToAll ? Visibility.Visible : Visibility.Collapsed;

        public string EmailRepliedToAllToolTip
            => StringUtils.GetResString("mailboxRepliedToAllToolTip");

        private bool emailForwarded;
        public bool EmailForwarded
        {
            get { return emailForwarded; }
            set
            {
                this.emailForwarded = value;
                RaiseProperChanged();
                RaiseProperChanged(nameof(EmailForwardedVisibility));
            }
        }

        public Visibility EmailForwardedVisibility
            => emailForwarded ? Visibility.Visible : Visibility.Collapsed;

        public string EmailForwardedToolTip
            => StringUtils.GetResString("mailboxForwardedToolTip");

        // ---- Column widths ----

        private GridLength emailSubjectColumnWidth = new GridLength(1, GridUnitType.Star);
        /// <summary>
        /// Field initializers run before the constructor body, and the constructor does not touch
        /// these, so every entry starts with a 1* subject column that takes the remaining width.
        /// </summary>
        public GridLength EmailSubjectColumnWidth
        {
            get { return emailSubjectColumnWidth; }
            set { this.emailSubjectColumnWidth = value; RaiseProperChanged(); }
        }

        private GridLength emailDateColumnWidth = new GridLength(180);
        /// <summary>
        /// new GridLength(180) uses pixel units, giving the date column a fixed 180-pixel width by
        /// default.
        /// </summary>
        public GridLength EmailDateColumnWidth
        {
            get { return emailDateColumnWidth; }
            set { this.emailDateColumnWidth = value; RaiseProperChanged(); }
        }

        // ---- NTFS permissions extra columns ----

        private string ntOwner;
        /// <summary>
        /// NTFS owner and group strings default to empty when not passed to the constructor.
        /// </summary>
        public string FileNtOwner
        {
            get { return ntOwner; }
            set { this.ntOwner = value; RaiseProperChanged(); }
        }

        private string ntGroup;
        public string FileNtGroup
        {
            get { return ntGroup; }
            set { this.ntGroup = value; RaiseProperChanged(); }
        }

        private int ntDiscretionaryAclCount;
        /// <summary>
        /// The NTFS counts and length are ints defaulting to 0, so a 0 cannot be told apart from a
        /// value never supplied.
        /// </summary>
        public int FileNtDiscretionaryAclCount
        {
            get { return ntDiscretionaryAclCount; }
            set { this.ntDiscretionaryAclCount = value; RaiseProperChanged(); }
        }

        private int ntAlternateDataStream;
        public int FileNtAlternateDataStream
        {
            get { return ntAlternateDataStream; }
            set { this.ntAlternateDataStream = value; RaiseProperChanged(); }
        }

        private int ntBinaryLength;
        public int FileNtBinaryLength
        {
            get { return ntBinaryLength; }
            set { this.ntBinaryLength = value; RaiseProperChanged(); }
        }

        private string sha1;
        /// <summary>
        /// SHA-1 and CRC32 are kept as strings, so their text form is whatever the caller passed.
        /// </summary>
        public string FileSha1
        {
            get { return sha1; }
            set { this.sha1 = value; RaiseProperChanged(); }
        }

        private string shortName;
        public string FileShortName
        {
            get { return shortName; }
            set { this.shortName = value; RaiseProperChanged(); }
        }

        private int ntHardLinkCount;
        public int FileNtHardLinkCount
        {
            get { return ntHardLinkCount; }
            set { this.ntHardLinkCount = value; RaiseProperChanged(); }
        }

        // ---- ctor ----

        public ArcEntry(
            BitmapImage fIcon = null,
            string fName = "",
            string fPath = "",
            long fPackSize = 0,
            string fPackSizeFmt = "",
            long fOrigSize = 0,
            string fOrigSizeFmt = "",
            double fRatio = 0,
            string fRatioFmt = "",
            DateTime fDateTime = default,
            string fDateTimeFmt = "",
            string fExtAttributes = "",
            string fType = "",
            bool fIsDirectory = false,
            bool fHasPassword = false,
            string fComprMethod = "",
            bool fHasComment = false,
            string fComment = "",
            string fCRC32 = "",
            string fFullPath = "",
            string fHostOs = "",
            float fIconOpacity = 1.0f,
            string fNtOwner = "",
            string fNtGroup = "",
            int fNtDiscretionaryAclCount = 0,
            int fNtAlternateDataStream = 0,
            int fNtBinaryLength = 0,
            string fSha1 = "",
            string fShortName = "",
            int fNtHardLinkCount = 0)
        {
            // Fields are written directly instead of through the properties so that construction
            // raises no PropertyChanged events; each takes its matching parameter, and skipped
            // parameters fall back to their declared defaults.
            icon = fIcon;
            name = fName;
            path = fPath;
            packsize = fPackSize;
            packsizefmt = fPackSizeFmt;
            origsize = fOrigSize;
            origsizefmt = fOrigSizeFmt;
            ratio = fRatio;
            ratiofmt = fRatioFmt;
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

        // ---- Equality ----

        public override bool Equals([NotNullWhen(true)] object other) => Equals(other as ArcEntry);

        /// <summary>
        /// Returns false for null, otherwise compares full file names with string ==, which is
        /// ordinal and case-sensitive: "dir/A.txt" and "dir/a.txt" are unequal, while two entries
        /// that both have a null full path are equal.
        /// </summary>
        public bool Equals([AllowNull] ArcEntry other)
        {
            if (other == null) return false;
            return (other.FileFullFileName == fullpath);
        }

        /// <summary>
        /// Adds the constant 19 * 31 = 589 to the full path's hash, so a null path hashes to 589;
        /// equal full paths give equal hashes, matching Equals. String hashes on .NET vary between
        /// process runs, so the result should not be stored.
        /// </summary>
        public override int GetHashCode() => unchecked(19 * 31) + (fullpath == null ? 0 : fullpath.GetHashCode());

    }
}
