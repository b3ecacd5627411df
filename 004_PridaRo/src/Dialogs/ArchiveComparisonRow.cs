/*
 * View-model types for a dialog that compares entries across several archives.
 * ArchiveComparisonSource wraps one archive's entry list with capability flags and an optional
 * extraction callback, and ComparisonMatch pairs such a source with one of its entries.
 * ArchiveComparisonRow holds per-archive ComparisonValue lists for paths, dates, sizes,
 * attributes, passwords and CRCs, plus CRC match groups and hash-verification state. Only the
 * row's hash-state setters raise change notifications, including ones for their dependent
 * visibility, brush and icon properties, so a bound view refreshes those. The other row properties
 * are plain auto-properties and should be filled in before the row is bound.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.UI.Text;
using PridaRo.Models;

namespace PridaRo.Dialogs
{
    public sealed class ArchiveComparisonSource
    {
        public ArchiveComparisonSource(
            string name,
            IReadOnlyList<ArcEntry> entries,
            bool supportsCrc32 = true,
            bool usesDosTimestampPrecision = false,
            bool isCab = false,
            Func<ArcEntry, Task<string>>? extractToTemporaryFileAsync = null)
        {
            Name = name;
            // A null list becomes an empty array, so Entries is never null and the scan below
            // simply finds nothing.
            Entries = entries ?? Array.Empty<ArcEntry>();
            SupportsCrc32 = supportsCrc32;
            UsesDosTimestampPrecision = usesDosTimestampPrecision;
            IsCab = isCab;
            ExtractToTemporaryFileAsync = extractToTemporaryFileAsync;
            // True when any non-null entry's FileExtAttributes is exactly ten characters: a first
            // character of d, ? or -, then three r/w/x triples where each slot may also be -. For
            // example "drwxr-xr-x" and "-rw-r--r--" match, but "-rwsr-xr-x" does not. A null
            // attribute string is tested as empty and never matches.
            UsesUnixStylePermissions = Entries.Any(entry =>
                entry != null &&
                Regex.IsMatch(
                    entry.FileExtAttributes ?? string.Empty,
                    @"^[d?-][r-][w-][x-][r-][w-][x-][r-][w-][x-]$",
                    RegexOptions.CultureInvariant));
        }

        public string Name { get; }
        public IReadOnlyList<ArcEntry> Entries { get; }
        public bool SupportsCrc32 { get; }
        public bool UsesDosTimestampPrecision { get; }
        public bool IsCab { get; }
        public bool UsesUnixStylePermissions { get; }
        public Func<ArcEntry, Task<string>>? ExtractToTemporaryFileAsync { get; }
        public Brush? MarkerBrush { get; set; }
    }

    public sealed class ComparisonMatch
    {
        public ComparisonMatch(ArchiveComparisonSource source, ArcEntry entry)
        {
            Source = source;
            Entry = entry;
        }

        public ArchiveComparisonSource Source { get; }
        public ArcEntry Entry { get; }
    }

    /// <summary>
    /// Text and styling for one archive's cell in a row; its properties raise no change events, so
    /// edits after binding are not seen by the view.
    /// </summary>
    public sealed class ComparisonValue
    {
        public Brush? MarkerBrush { get; set; }
        public string Text { get; set; }
        public bool IsAbsent { get; set; }
        public Brush? Foreground { get; set; }
        public FontWeight FontWeight { get; set; }
    }

    public sealed class ComparisonCrcMatchGroup
    {
        public string Crc { get; set; }
        public string ArchiveNames { get; set; }
        public IReadOnlyList<ComparisonValue> Archives { get; set; }
    }

    public sealed class ArchiveComparisonRow : INotifyPropertyChanged
    {
        public string SimilarName { get; set; }
        public BitmapImage? FileIcon { get; set; }
        public string Status { get; set; }
        public IReadOnlyList<ComparisonValue> Paths { get; set; }
        public IReadOnlyList<ComparisonValue> Dates { get; set; }
        public IReadOnlyList<ComparisonValue> Sizes { get; set; }
        public IReadOnlyList<ComparisonValue> Attributes { get; set; }
        public IReadOnlyList<ComparisonValue> Passwords { get; set; }
        public IReadOnlyList<ComparisonValue> Crcs { get; set; }
        /// <summary>
        /// Computed from CrcMatchGroups, but setting CrcMatchGroups raises no event, so the groups
        /// must be assigned before binding. The empty-array default keeps Count safe unless null is
        /// assigned.
        /// </summary>
        public Visibility CrcMatchVisibility => CrcMatchGroups.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        public bool CanCompareHash { get; set; }
        private bool isHashVerified;
        private bool isHashVerifying;
        private bool isHashPartiallyVerified;
        private bool hasHashVerificationStarted;
        private string hashVerificationMessage;
        private IReadOnlyList<ComparisonValue> hashVerificationMatches = Array.Empty<ComparisonValue>();
        /// <summary>
        /// Every setter below returns early on an unchanged value, so no redundant events fire.
        /// This one also raises an event for HashComparisonButtonVisibility, which reads this flag.
        /// </summary>
        public bool HasHashVerificationStarted
        {
            get => hasHashVerificationStarted;
            set
            {
                if (hasHashVerificationStarted == value)
                    return;

                hasHashVerificationStarted = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(HashComparisonButtonVisibility));
            }
        }

        /// <summary>
        /// Visible only while hashing is possible and has not started. CanCompareHash raises no
        /// event, so it must be set before binding.
        /// </summary>
        public Visibility HashComparisonButtonVisibility =>
            CanCompareHash && !HasHashVerificationStarted
                ? Visibility.Visible
                : Visibility.Collapsed;

        public bool IsHashVerified
        {
            get => isHashVerified;
            set
            {
                if (isHashVerified == value)
                    return;

                isHashVerified = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(HashVerificationVisibility));
            }
        }

        public bool IsHashVerifying
        {
            get => isHashVerifying;
            set
            {
                if (isHashVerifying == value)
                    return;

                isHashVerifying = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(HashProgressVisibility));
            }
        }

        public bool IsHashPartiallyVerified
        {
            get => isHashPartiallyVerified;
            set
            {
                if (isHashPartiallyVerified == value)
                    return;

                isHashPartiallyVerified = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(HashPartialVerificationVisibility));
            }
        }

        /// <summary>
        /// Besides visibility, this setter also signals the foreground and icon, which read
        /// IsHashVerified. Setting IsHashVerified before the message makes the refreshed brush and
        /// icon match the new result.
        /// </summary>
        public string HashVerificationMessage
        {
            get => hashVerificationMessage;
            set
            {
                if (hashVerificationMessage == value)
                    return;

                hashVerificationMessage = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(HashVerificationVisibility));
                OnPropertyChanged(nameof(HashVerificationForeground));
                OnPropertyChanged(nameof(HashVerificationIcon));
            }
        }

        /// <summary>
        /// A null, empty or whitespace-only message hides the verification area.
        /// </summary>
        public Visibility HashVerificationVisibility =>
            string.IsNullOrWhiteSpace(HashVerificationMessage) ? Visibility.Collapsed : Visibility.Visible;

        public IReadOnlyList<ComparisonValue> HashVerificationMatches
        {
            get => hashVerificationMatches;
            set
            {
                // Compared by reference: assigning a new list with the same items still notifies,
                // while changing the items of the current list does not.
                if (ReferenceEquals(hashVerificationMatches, value))
                    return;

                hashVerificationMatches = value;
                OnPropertyChanged();
            }
        }

        public Visibility HashPartialVerificationVisibility =>
            IsHashPartiallyVerified
                ? Visibility.Visible
                : Visibility.Collapsed;

        public IReadOnlyList<ComparisonCrcMatchGroup> CrcMatchGroups { get; set; } = Array.Empty<ComparisonCrcMatchGroup>();
        public IReadOnlyList<ComparisonMatch> Matches { get; set; } = Array.Empty<ComparisonMatch>();
        /// <summary>
        /// Returns a new brush on every read, using one fixed opaque color when verified and
        /// another when not.
        /// </summary>
        public Brush HashVerificationForeground =>
            IsHashVerified
                ? new SolidColorBrush(Windows.UI.Color.FromArgb(255, 16, 124, 16))
                : new SolidColorBrush(Windows.UI.Color.FromArgb(255, 196, 43, 28));
        /// <summary>
        /// Chooses between two fixed glyph code points depending on IsHashVerified.
        /// </summary>
        public string HashVerificationIcon => IsHashVerified ? "\uE73E" : "\uEA39";
        public Visibility HashProgressVisibility =>
            IsHashVerifying ? Visibility.Visible : Visibility.Collapsed;

        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// With no argument, CallerMemberName supplies the name of the calling property, so the
        /// setters only pass names explicitly for their dependent properties.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
