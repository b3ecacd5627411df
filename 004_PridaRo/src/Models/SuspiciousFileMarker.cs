/*
 * Describes one suspicious file marker as a bindable, JSON-serialisable settings object with a
 * name, a pattern and match type, colours kept as hex strings, and enabled and built-in flags.
 * Each setter raises PropertyChanged for itself and for any computed property that reads it, so
 * DisplayName follows Name and IsBuiltIn, and each brush follows its colour string. The computed
 * members carry JsonIgnore, so Newtonsoft.Json saves only stored values. ParseColor and ToHex
 * convert between hex strings and Color, and Clone copies the stored values into a separate
 * instance.
 */
using Newtonsoft.Json;
using Microsoft.UI.Xaml.Media;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using Windows.UI;
using PridaRo.Utils;

#nullable disable

namespace PridaRo.Models
{

    public sealed class SuspiciousFileMarker : INotifyPropertyChanged
    {
        private string name;
        private string pattern;
        private SuspiciousFileMarkerMatchType matchType;
        private string backgroundColor;
        private string foregroundColor;
        private bool isEnabled;
        private bool isBuiltIn;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                RaisePropertyChanged(nameof(Name));
                RaisePropertyChanged(nameof(DisplayName));
            }
        }

        [JsonIgnore]
        public string DisplayName
        {
            get
            {
                // Only built-in markers whose Name exactly matches one of the six English names
                // get a resource key, and the string switch is case-sensitive. A built-in named
                // "Setup executable" shows the text GetResString returns for its key, while a user
                // marker with that same name, or a built-in with any other name, shows Name
                // unchanged.
                string resourceKey = IsBuiltIn ? Name switch
                {
                    "Disguised executable or script" => "dlgOptSecMarkerDisguisedExecutableScript",
                    "Embedded VBS or JS extension" => "dlgOptSecMarkerEmbeddedScriptExtension",
                    "CLSID or folder spoofing" => "dlgOptSecMarkerClsidFolderSpoofing",
                    "Setup executable" => "dlgOptSecMarkerSetup",
                    "ReadMe text file" => "dlgOptSecMarkerReadMe",
                    "Windows executable or script" => "dlgOptSecMarkerExecutableScript",
                    _ => null
                } : null;

                if (resourceKey is not null)
                {
                    return StringUtils.GetResString(resourceKey);
                }

                return Name;
            }
        }

        public string Pattern
        {
            get { return pattern; }
            set
            {
                pattern = value;
                RaisePropertyChanged(nameof(Pattern));
            }
        }

        public SuspiciousFileMarkerMatchType MatchType
        {
            get { return matchType; }
            set
            {
                matchType = value;
                RaisePropertyChanged(nameof(MatchType));
            }
        }

        public string BackgroundColor
        {
            get { return backgroundColor; }
            set
            {
                backgroundColor = value;
                RaisePropertyChanged(nameof(BackgroundColor));
                // BackgroundBrush is rebuilt from this string on every read, so it is notified
                // here.
                RaisePropertyChanged(nameof(BackgroundBrush));
            }
        }

        public string ForegroundColor
        {
            get { return foregroundColor; }
            set
            {
                foregroundColor = value;
                RaisePropertyChanged(nameof(ForegroundColor));
                RaisePropertyChanged(nameof(ForegroundBrush));
            }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                RaisePropertyChanged(nameof(IsEnabled));
            }
        }

        public bool IsBuiltIn
        {
            get { return isBuiltIn; }
            set
            {
                isBuiltIn = value;
                RaisePropertyChanged(nameof(IsBuiltIn));
                // DisplayName depends on this flag through the resource lookup, so it is notified
                // too.
                RaisePropertyChanged(nameof(DisplayName));
            }
        }

        /// <summary>
        /// A new brush is created on each read; an empty or unparseable BackgroundColor yields
        /// Transparent, and ForegroundBrush likewise falls back to Black.
        /// </summary>
        [JsonIgnore]
        public SolidColorBrush BackgroundBrush => new SolidColorBrush(ParseColor(BackgroundColor, Microsoft.UI.Colors.Transparent));

        [JsonIgnore]
        public SolidColorBrush ForegroundBrush => new SolidColorBrush(ParseColor(ForegroundColor, Microsoft.UI.Colors.Black));

        public SuspiciousFileMarker Clone()
        {
            // Setters run on a new instance with no subscribers, so their events do nothing; all
            // seven stored values are copied, and since strings are immutable, edits to the clone
            // leave the original unchanged.
            return new SuspiciousFileMarker
            {
                Name = Name,
                Pattern = Pattern,
                MatchType = MatchType,
                BackgroundColor = BackgroundColor,
                ForegroundColor = ForegroundColor,
                IsEnabled = IsEnabled,
                IsBuiltIn = IsBuiltIn
            };
        }

        public static string ToHex(Color color)
        {
            // Writes alpha first as eight uppercase hex digits: A=255, R=16, G=32, B=48 gives
            // "#FF102030", which ParseColor reads back to the same Color.
            return $"#{color.A:X2}{color.R:X2}{color.G:X2}{color.B:X2}";
        }

        public static Color ParseColor(string value, Color fallback)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return fallback;
            }

            // Surrounding whitespace and leading '#' characters are removed, so " #102030 "
            // parses; a three-digit form such as "#FFF" falls through to the fallback.
            string normalized = value.Trim().TrimStart('#');
            if (normalized.Length == 6)
            {
                normalized = "FF" + normalized;
            }

            if (normalized.Length == 8 && uint.TryParse(normalized, NumberStyles.HexNumber, null, out uint argb))
            {
                // Shifts pick bytes from high to low: 0xFF102030 gives A=0xFF, R=0x10, G=0x20,
                // B=0x30.
                return Color.FromArgb((byte)((argb >> 24) & 0xFF),
                                       (byte)((argb >> 16) & 0xFF),
                                       (byte)((argb >> 8) & 0xFF),
                                       (byte)(argb & 0xFF));
            }

            return fallback;
        }

        private void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
