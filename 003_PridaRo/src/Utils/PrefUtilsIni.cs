using IniParser;
using IniParser.Exceptions;
using IniParser.Model;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.Json;
using static IniParser.Model.IniData;

namespace PridaRo.Utils
{
    // method which handles the storing and reading of settings using 'settings.ini'
    public class PrefUtilsIni : INotifyPropertyChanged
    {
        // model of 'settings.ini'
        public FileIniDataParser parser;
        /// <summary>
        /// In-memory model of the file. ReadSettings and SaveSettings overwrite it with a fresh
        /// parse on each call, so it holds the last successful read and serves as no cache for the
        /// getters. EraseSections replaces it with the filtered model it writes.
        /// </summary>
        public IniData data;

        // erase all sections
        public void EraseSections()
        {
            // Starts empty, so if the file is absent or fails to parse, the loops below have
            // nothing to copy and an empty file is written.
            IniData oldData = new IniData();
            try
            {
                // File.Exists handles the missing-file case. The empty catch covers parse errors
                // and leaves oldData as the empty model.
                if (File.Exists(SettingsFile))
                    oldData = parser.ReadFile(SettingsFile);
            }
            catch { }

            // Fresh parser and model. The old contents survive only through oldData and the filter
            // below.
            parser = new FileIniDataParser();
            data = new IniData();

            // Copies back only the keys that AdminPolicyService reports as managed, and keeps
            // their section. Example: a file with [Main] IsFirstStartup=False plus one managed key
            // in [Security] becomes a file holding only that [Security] entry.
            foreach (SectionData section in oldData.Sections)
            {
                foreach (KeyData key in section.Keys)
                {
                    // Only the key name is passed to IsManaged, so a managed name is kept in
                    // whichever section it appears. Every other key is dropped, which is how this
                    // method resets the user's choices while keeping policy entries.
                    if (AdminPolicyService.IsManaged(key.KeyName))
                        data[section.SectionName][key.KeyName] = key.Value;
                }
            }

            // Writes the filtered model over the file. Unlike the read above, a failure here is
            // not caught and reaches the caller.
            parser.WriteFile(SettingsFile, data);
        }

        #region [get/set]


        /// <summary>
        /// Read leniently: stored text that does not parse counts as true. Example: "False" gives
        /// false, while "yes" fails TryParse and gives true. This setter raises no PropertyChanged,
        /// unlike the other properties.
        /// </summary>
        public bool ShowInstallerWarning
        {
            get
            {
                return !bool.TryParse(ReadSettings("ShowInstallerWarning", "true"), out var result) || result;
            }
            set
            {
                SaveSettings("ShowInstallerWarning", value.ToString());
            }
        }

        public string ApplicationLanguage
        {
            get
            {
                string value = ReadSettings("ApplicationLanguage", string.Empty);
                // Only it-IT and en-US pass through. Any other stored text, such as fr-FR, comes
                // back as an empty string, so callers only ever see one of three values.
                return value is "it-IT" or "en-US" ? value : string.Empty;
            }
            set
            {
                // The same filter applies on write. An unsupported culture or null is stored as an
                // empty string rather than as given, which also keeps a null away from ToString in
                // SaveSettings.
                var normalized = value == "it-IT" || value == "en-US" ? value : string.Empty;
                SaveSettings("ApplicationLanguage", normalized);
                // The parameterless call relies on CallerMemberName to pass "ApplicationLanguage".
                NotifyPropertyChanged();
            }
        }
        public bool FileAssociationsDialogShown
        {
            get
            {
                // TryParse combined with && means anything that does not parse counts as false. A
                // corrupt entry therefore cannot throw here.
                return bool.TryParse(ReadSettings("FileAssociationsDialogShown", "false"), out var result) && result;
            }
            set
            {
                SaveSettings("FileAssociationsDialogShown", value.ToString());
                NotifyPropertyChanged();
            }
        }

        public bool IsFirstStartup
        {
            get
            {
                // bool.Parse accepts "True"/"False" in any letter case, so values written by
                // bool.ToString round-trip. Any other text throws FormatException out of the
                // getter. The same holds for every property below that uses bool.Parse or
                // int.Parse.
                return bool.Parse(ReadSettings("IsFirstStartup", "true"));
            }
            set
            {
                SaveSettings("IsFirstStartup", value.ToString());
                NotifyPropertyChanged("IsFirstStartup");
            }
        }

        /// <summary>
        /// The Delete...OnStartup flags default to off and use the strict parsing described above.
        /// </summary>
        public bool DeleteDbsOnStartup
        {
            get
            {
                return bool.Parse(ReadSettings("DeleteDbsOnStartup", "false"));
            }
            set
            {
                SaveSettings("DeleteDbsOnStartup", value.ToString());
                NotifyPropertyChanged("DeleteDbsOnStartup");
            }
        }

        public bool DeleteHistoryOnStartup
        {
            get
            {
                return bool.Parse(ReadSettings("DeleteHistoryOnStartup", "false"));
            }
            set
            {
                SaveSettings("DeleteHistoryOnStartup", value.ToString());
                NotifyPropertyChanged("DeleteHistoryOnStartup");
            }
        }

        public bool DeleteMruExtrDbOnStartup
        {
            get
            {
                return bool.Parse(ReadSettings("DeleteMruExtrDbOnStartup", "false"));
            }
            set
            {
                SaveSettings("DeleteMruExtrDbOnStartup", value.ToString());
                NotifyPropertyChanged("DeleteMruExtrDbOnStartup");
            }
        }

        public string LastLogin
        {
            get
            {
                // Stored as free text. The default is the Unix epoch date formatted with
                // DateTime.ToString under the current culture, so its exact text differs between
                // locales, and anything parsing it back must use a matching culture.
                return ReadSettings("LastLogin", DateTime.Parse("1970-01-01").ToString());
            }
            set
            {
                SaveSettings("LastLogin", value);
                NotifyPropertyChanged("LastLogin");
            }
        }

        public int StartupMode
        {
            get
            {
                return int.Parse(ReadSettings("StartupMode", "0"));
            }
            set
            {
                // SaveSettings takes an object and stores value.ToString(), so ints are written as
                // their ToString text and read back with int.Parse. Non-numeric stored text makes
                // the getter throw.
                SaveSettings("StartupMode", value);
                NotifyPropertyChanged("StartupMode");
            }
        }

        /// <summary>
        /// The key string is what sits in the file. Renaming it would orphan existing stored
        /// values, and reads would fall back to the default true.
        /// </summary>
        public bool ShowHomeLastAchives
        {
            get
            {
                return bool.Parse(ReadSettings("ShowHomeLastAchives", "true"));
            }
            set
            {
                SaveSettings("ShowHomeLastAchives", value);
                NotifyPropertyChanged("ShowHomeLastAchives");
            }
        }

        public bool ShowHomeProfilePicture
        {
            get
            {
                return bool.Parse(ReadSettings("ShowHomeProfilePicture", "true"));
            }
            set
            {
                SaveSettings("ShowHomeProfilePicture", value);
                NotifyPropertyChanged("ShowHomeProfilePicture");
            }
        }

        public bool ShowHomeUserName
        {
            get
            {
                return bool.Parse(ReadSettings("ShowHomeUserName", "true"));
            }
            set
            {
                SaveSettings("ShowHomeUserName", value);
                NotifyPropertyChanged("ShowHomeUserName");
            }
        }

        public bool ShowLastLogin
        {
            get
            {
                return bool.Parse(ReadSettings("ShowLastLogin", "true"));
            }
            set
            {
                SaveSettings("ShowLastLogin", value);
                NotifyPropertyChanged("ShowLastLogin");
            }
        }

        public bool ShowQuickActions
        {
            get
            {
                return bool.Parse(ReadSettings("ShowQuickActions", "true"));
            }
            set
            {
                SaveSettings("ShowQuickActions", value);
                NotifyPropertyChanged("ShowQuickActions");
            }
        }

        public bool ShowNeedHelp
        {
            get
            {
                return bool.Parse(ReadSettings("ShowNeedHelp", "true"));
            }
            set
            {
                SaveSettings("ShowNeedHelp", value);
                NotifyPropertyChanged("ShowNeedHelp");
            }
        }

        public bool NoDropFiles
        {
            get
            {
                return bool.Parse(ReadSettings("NoDropFiles", "false"));
            }
            set
            {
                SaveSettings("NoDropFiles", value);
                NotifyPropertyChanged("NoDropFiles");
            }
        }

        /// <summary>
        /// An integer stored as text with default 0. Neither side checks the range, so any int set
        /// here comes back unchanged.
        /// </summary>
        public int HomeLogo
        {
            get
            {
                return int.Parse(ReadSettings("HomeLogo", "0"));
            }
            set
            {
                SaveSettings("HomeLogo", value);
                NotifyPropertyChanged("HomeLogo");
            }
        }

        /// <summary>
        /// Returned exactly as stored, with an empty default. The setter does not coalesce null, so
        /// callers must pass a non-null string because SaveSettings calls ToString on it.
        /// </summary>
        public string CustomLogoPath
        {
            get
            {
                return ReadSettings("CustomLogoPath", string.Empty);
            }
            set
            {
                SaveSettings("CustomLogoPath", value);
                NotifyPropertyChanged("CustomLogoPath");
            }
        }

        public bool ShowCustomMessage
        {
            get
            {
                return bool.Parse(ReadSettings("ShowCustomMessage", "false"));
            }
            set
            {
                SaveSettings("ShowCustomMessage", value);
                NotifyPropertyChanged("ShowCustomMessage");
            }
        }

        public string CustomHomeMessageTitle
        {
            get
            {
                return ReadSettings("CustomHomeMessageTitle", string.Empty);
            }
            set
            {
                SaveSettings("CustomHomeMessageTitle", value);
                NotifyPropertyChanged("CustomHomeMessageTitle");
            }
        }

        public string CustomHomeMessage
        {
            get
            {
                return ReadSettings("CustomHomeMessage", string.Empty);
            }
            set
            {
                SaveSettings("CustomHomeMessage", value);
                NotifyPropertyChanged("CustomHomeMessage");
            }
        }

        /// <summary>
        /// Defaults to on. Like the other Main-section flags, it is read from disk on each access.
        /// </summary>
        public bool GetDateFromNtp
        {
            get
            {
                return bool.Parse(ReadSettings("GetDateFromNtp", "true"));
            }
            set
            {
                SaveSettings("GetDateFromNtp", value);
                NotifyPropertyChanged("GetDateFromNtp");
            }
        }

        public string UserDisplayName
        {
            get
            {
                // Lives in the User section. The literal "---SYSTEM---" is returned exactly as
                // written whenever the key is absent or the read fails.
                return ReadSettings("UserDisplayName", "---SYSTEM---", "User");
            }
            set
            {
                SaveSettings("UserDisplayName", value, "User");
                NotifyPropertyChanged("UserDisplayName");
            }
        }

        public string UserProfilePicture
        {
            get
            {
                return ReadSettings("UserProfilePicture", "---SYSTEM---", "User");
            }
            set
            {
                SaveSettings("UserProfilePicture", value, "User");
                NotifyPropertyChanged("UserProfilePicture");
            }
        }

        public string UserProfileFirstName
        {
            get
            {
                // Read and written in the default Main section, while the profile fields that
                // follow use User. Moving it would hide names stored earlier.
                return ReadSettings("UserProfileFirstName", string.Empty);
            }
            set
            {
                SaveSettings("UserProfileFirstName", value);
                NotifyPropertyChanged("UserProfileFirstName");
            }
        }

        public string UserProfileLastName
        {
            get
            {
                return ReadSettings("UserProfileLastName", string.Empty, "User");
            }
            set
            {
                SaveSettings("UserProfileLastName", value, "User");
                NotifyPropertyChanged("UserProfileLastName");
            }
        }

        public string UserProfileCompany
        {
            get
            {
                return ReadSettings("UserProfileCompany", string.Empty, "User");
            }
            set
            {
                SaveSettings("UserProfileCompany", value, "User");
                NotifyPropertyChanged("UserProfileCompany");
            }
        }

        public string UserProfileTitle
        {
            get
            {
                return ReadSettings("UserProfileTitle", string.Empty, "User");
            }
            set
            {
                SaveSettings("UserProfileTitle", value, "User");
                NotifyPropertyChanged("UserProfileTitle");
            }
        }

        public string UserProfileEmail
        {
            get
            {
                return ReadSettings("UserProfileEmail", string.Empty, "User");
            }
            set
            {
                SaveSettings("UserProfileEmail", value, "User");
                NotifyPropertyChanged("UserProfileEmail");
            }
        }

        public string UserProfileWeb
        {
            get
            {
                return ReadSettings("UserProfileWeb", string.Empty, "User");
            }
            set
            {
                SaveSettings("UserProfileWeb", value, "User");
                NotifyPropertyChanged("UserProfileWeb");
            }
        }

        public string UserProfileMobilePhone
        {
            get
            {
                return ReadSettings("UserProfileMobilePhone", string.Empty, "User");
            }
            set
            {
                SaveSettings("UserProfileMobilePhone", value, "User");
                NotifyPropertyChanged("UserProfileMobilePhone");
            }
        }

        public string UserProfileTelePhone
        {
            get
            {
                return ReadSettings("UserProfileTelePhone", string.Empty, "User");
            }
            set
            {
                SaveSettings("UserProfileTelePhone", value, "User");
                NotifyPropertyChanged("UserProfileTelePhone");
            }
        }

        public string UserProfileFacebook
        {
            get
            {
                return ReadSettings("UserProfileFacebook", string.Empty, "User");
            }
            set
            {
                SaveSettings("UserProfileFacebook", value, "User");
                NotifyPropertyChanged("UserProfileFacebook");
            }
        }

        public string UserProfileTwitter
        {
            get
            {
                return ReadSettings("UserProfileTwitter", string.Empty, "User");
            }
            set
            {
                SaveSettings("UserProfileTwitter", value, "User");
                NotifyPropertyChanged("UserProfileTwitter");
            }
        }

        public string UserProfileTelegram
        {
            get
            {
                return ReadSettings("UserProfileTelegram", string.Empty, "User");
            }
            set
            {
                SaveSettings("UserProfileTelegram", value, "User");
                NotifyPropertyChanged("UserProfileTelegram");
            }
        }

        public string UserProfileAddress
        {
            get
            {
                return ReadSettings("UserProfileAddress", string.Empty, "User");
            }
            set
            {
                SaveSettings("UserProfileAddress", value, "User");
                NotifyPropertyChanged("UserProfileAddress");
            }
        }

        public string UserProfileCity
        {
            get
            {
                return ReadSettings("UserProfileCity", string.Empty, "User");
            }
            set
            {
                SaveSettings("UserProfileCity", value, "User");
                NotifyPropertyChanged("UserProfileCity");
            }
        }

        public string UserProfileZipCode
        {
            get
            {
                return ReadSettings("UserProfileZipCode", string.Empty, "User");
            }
            set
            {
                SaveSettings("UserProfileZipCode", value, "User");
                NotifyPropertyChanged("UserProfileZipCode");
            }
        }

        public string UserProfileState
        {
            get
            {
                return ReadSettings("UserProfileState", string.Empty, "User");
            }
            set
            {
                SaveSettings("UserProfileState", value, "User");
                NotifyPropertyChanged("UserProfileState");
            }
        }

        public string UserProfileCountry
        {
            get
            {
                return ReadSettings("UserProfileCountry", string.Empty, "User");
            }
            set
            {
                SaveSettings("UserProfileCountry", value, "User");
                NotifyPropertyChanged("UserProfileCountry");
            }
        }

        public string UserProfileFax
        {
            get
            {
                return ReadSettings("UserProfileFax", string.Empty, "User");
            }
            set
            {
                SaveSettings("UserProfileFax", value, "User");
                NotifyPropertyChanged("UserProfileFax");
            }
        }

        public int AppearanceWindowPattern
        {
            get
            {
                // Clamps into 0..14, e.g. 20 becomes 14 and -3 becomes 0, and text that does not
                // parse gives 0. ReadSettings answers this exact key with "0" before touching the
                // file, so this getter returns 0.
                return int.TryParse(ReadSettings("AppearanceWindowPattern", "0", "Appearance"), out var value)
                    ? Math.Clamp(value, 0, 14)
                    : 0;
            }
            set
            {
                // The setter clamps the same way. SaveSettings then drops every key starting with
                // AppearanceWindowPattern, so the file does not change, but the notification still
                // fires.
                SaveSettings("AppearanceWindowPattern", Math.Clamp(value, 0, 14), "Appearance");
                NotifyPropertyChanged();
            }
        }

        public string AppearanceWindowPatternPath
        {
            // ReadSettings checks only the exact key AppearanceWindowPattern, so this longer key
            // is read from the file as normal. Writes are dropped by the prefix check in
            // SaveSettings.
            get => ReadSettings("AppearanceWindowPatternPath", string.Empty, "Appearance");
            set
            {
                // Null is coalesced to an empty string before the save attempt.
                SaveSettings("AppearanceWindowPatternPath", value ?? string.Empty, "Appearance");
                NotifyPropertyChanged();
            }
        }

        public int AppearanceWindowPatternOpacity
        {
            get
            {
                // Same clamp scheme with range 0..100 and fallback 15, e.g. 250 becomes 100 and
                // "abc" becomes 15. Like the path above, it is read from the file, but
                // SaveSettings skips the write.
                return int.TryParse(ReadSettings("AppearanceWindowPatternOpacity", "15", "Appearance"), out var value)
                    ? Math.Clamp(value, 0, 100)
                    : 15;
            }
            set
            {
                SaveSettings("AppearanceWindowPatternOpacity", Math.Clamp(value, 0, 100), "Appearance");
                NotifyPropertyChanged();
            }
        }

        public int AppearanceWindowBackdrop
        {
            get
            {
                // Stored in the Appearance section. int.Parse throws on non-numeric text rather
                // than falling back to the default 0.
                return int.Parse(ReadSettings("AppearanceWindowBackdrop", "0", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceWindowBackdrop", value, "Appearance");
                NotifyPropertyChanged("AppearanceWindowBackdrop");
            }
        }

        public int AppearanceFontSize
        {
            get
            {
                // No bounds are applied. The default 14 is used only when the key is absent or the
                // file cannot be read, and any int set is stored and returned as is.
                return int.Parse(ReadSettings("AppearanceFontSize", "14", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceFontSize", value, "Appearance");
                NotifyPropertyChanged("AppearanceFontSize");
            }
        }

        public int AppearanceFontSizeDetails
        {
            get
            {
                return int.Parse(ReadSettings("AppearanceFontSizeDetails", "12", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceFontSizeDetails", value, "Appearance");
                NotifyPropertyChanged("AppearanceFontSizeDetails");
            }
        }

        public int AppearanceCodeViewerFontSize
        {
            get
            {
                return int.Parse(ReadSettings("AppearanceCodeViewerFontSize", "13", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceCodeViewerFontSize", value, "Appearance");
                NotifyPropertyChanged("AppearanceCodeViewerFontSize");
            }
        }

        public bool AppearanceCodeViewerShowMinimap
        {
            get
            {
                // Defaults here are written as "False"/"True", which bool.Parse treats the same as
                // lowercase.
                return bool.Parse(ReadSettings("AppearanceCodeViewerShowMinimap", "False", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceCodeViewerShowMinimap", value, "Appearance");
                NotifyPropertyChanged("AppearanceCodeViewerShowMinimap");
            }
        }

        public bool AppearanceCodeViewerWordWrap
        {
            get
            {
                return bool.Parse(ReadSettings("AppearanceCodeViewerWordWrap", "False", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceCodeViewerWordWrap", value, "Appearance");
                NotifyPropertyChanged("AppearanceCodeViewerWordWrap");
            }
        }

        public int AppearanceCodeViewerWindowX
        {
            get
            {
                // Defaults to -1 when absent. The value is not clamped, so any int saved comes
                // back unchanged. The Y, width and height properties follow the same pattern with
                // their own defaults.
                return int.Parse(ReadSettings("AppearanceCodeViewerWindowX", "-1", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceCodeViewerWindowX", value, "Appearance");
                NotifyPropertyChanged("AppearanceCodeViewerWindowX");
            }
        }

        public int AppearanceCodeViewerWindowY
        {
            get
            {
                return int.Parse(ReadSettings("AppearanceCodeViewerWindowY", "-1", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceCodeViewerWindowY", value, "Appearance");
                NotifyPropertyChanged("AppearanceCodeViewerWindowY");
            }
        }

        public int AppearanceCodeViewerWindowWidth
        {
            get
            {
                return int.Parse(ReadSettings("AppearanceCodeViewerWindowWidth", "900", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceCodeViewerWindowWidth", value, "Appearance");
                NotifyPropertyChanged("AppearanceCodeViewerWindowWidth");
            }
        }

        public int AppearanceCodeViewerWindowHeight
        {
            get
            {
                return int.Parse(ReadSettings("AppearanceCodeViewerWindowHeight", "700", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceCodeViewerWindowHeight", value, "Appearance");
                NotifyPropertyChanged("AppearanceCodeViewerWindowHeight");
            }
        }

        public int OptionsWindowX
        {
            get {
                // Kept in the Appearance section next to the code viewer's window values, with the
                // same -1 default.
                return int.Parse(ReadSettings("OptionsWindowX", "-1", "Appearance"));
            }
            set
            {
                SaveSettings("OptionsWindowX", value, "Appearance");
                NotifyPropertyChanged("OptionsWindowX");
            }
        }

        public int OptionsWindowY
        {
            get
            {
                return int.Parse(ReadSettings("OptionsWindowY", "-1", "Appearance"));
            }
            set
            {
                SaveSettings("OptionsWindowY", value, "Appearance");
                NotifyPropertyChanged("OptionsWindowY");
            }
        }


        public bool AppearanceFontFileNameBold
        {
            get
            {
                // The bold, italic and underline flags are independent booleans, each with its own
                // default. Nothing in this class combines them into a single font style.
                return bool.Parse(ReadSettings("AppearanceFontFileNameBold", "True", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceFontFileNameBold", value, "Appearance");
                NotifyPropertyChanged("AppearanceFontFileNameBold");
            }
        }

        public bool AppearanceFontFileNameItalic
        {
            get
            {
                return bool.Parse(ReadSettings("AppearanceFontFileNameItalic", "False", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceFontFileNameItalic", value, "Appearance");
                NotifyPropertyChanged("AppearanceFontFileNameItalic");
            }
        }

        public bool AppearanceFontFileNameUnderline
        {
            get
            {
                return bool.Parse(ReadSettings("AppearanceFontFileNameUnderline", "False", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceFontFileNameUnderline", value, "Appearance");
                NotifyPropertyChanged("AppearanceFontFileNameUnderline");
            }
        }

        public bool AppearanceFontDetailsHeaderBold
        {
            get
            {
                return bool.Parse(ReadSettings("AppearanceFontDetailsHeaderBold", "True", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceFontDetailsHeaderBold", value, "Appearance");
                NotifyPropertyChanged("AppearanceFontDetailsHeaderBold");
            }
        }

        public bool AppearanceFontDetailsValueBold
        {
            get
            {
                return bool.Parse(ReadSettings("AppearanceFontDetailsValueBold", "False", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceFontDetailsValueBold", value, "Appearance");
                NotifyPropertyChanged("AppearanceFontDetailsValueBold");
            }
        }

        public bool AppearanceFontDetailsHeaderItalic
        {
            get
            {
                return bool.Parse(ReadSettings("AppearanceFontDetailsHeaderItalic", "False", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceFontDetailsHeaderItalic", value, "Appearance");
                NotifyPropertyChanged("AppearanceFontDetailsHeaderItalic");
            }
        }

        public bool AppearanceFontDetailsValueItalic
        {
            get
            {
                return bool.Parse(ReadSettings("AppearanceFontDetailsValueItalic", "False", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceFontDetailsValueItalic", value, "Appearance");
                NotifyPropertyChanged("AppearanceFontDetailsValueItalic");
            }
        }

        public bool AppearanceFontDetailsHeaderUnderline
        {
            get
            {
                return bool.Parse(ReadSettings("AppearanceFontDetailsHeaderUnderline", "True", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceFontDetailsHeaderUnderline", value, "Appearance");
                NotifyPropertyChanged("AppearanceFontDetailsHeaderUnderline");
            }
        }

        public string AppearanceFontName
        {
            get
            {
                // Stored under the key AppearanceFont, while notifications use the property name
                // AppearanceFontName. The default from FileUtils.GetDefaultFontName is computed on
                // every read, even when a value is stored, because the argument is evaluated
                // before ReadSettings runs.
                return ReadSettings("AppearanceFont", FileUtils.GetDefaultFontName(), "Appearance");
            }
            set
            {
                SaveSettings("AppearanceFont", value, "Appearance");
                NotifyPropertyChanged("AppearanceFontName");
            }
        }

        public bool AppearanceUseSmallTbIcons
        {
            get
            {
                return bool.Parse(ReadSettings("AppearanceUseSmallTbIcons", "false", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceUseSmallTbIcons", value, "Appearance");
                NotifyPropertyChanged("AppearanceUseSmallTbIcons");
            }
        }

		public bool AppearanceToolbarAcrylic
		{
			get
			{
				// TryParse with && makes an unreadable entry mean false instead of throwing,
				// unlike the neighbouring properties that use bool.Parse.
				return bool.TryParse(ReadSettings("AppearanceToolbarAcrylic", "False", "Appearance"), out var enabled) && enabled;
			}
			set
			{
				SaveSettings("AppearanceToolbarAcrylic", value, "Appearance");
				NotifyPropertyChanged("AppearanceToolbarAcrylic");
			}
		}

		public bool AppearanceShowToolbarCaptions
        {
            get
            {
                return bool.Parse(ReadSettings("AppearanceShowToolbarCaptions", "true", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceShowToolbarCaptions", value, "Appearance");
                NotifyPropertyChanged("AppearanceShowToolbarCaptions");
            }
        }

        public bool AppearanceToolbarNoOverflow
        {
            get
            {
                return bool.Parse(ReadSettings("AppearanceToolbarNoOverflow", "false", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceToolbarNoOverflow", value, "Appearance");
                NotifyPropertyChanged("AppearanceToolbarNoOverflow");
            }
        }

        public bool AppearanceShowFileItemHorizontalSeparator
        {
            get
            {
                return bool.Parse(ReadSettings("AppearanceShowFileItemHorizontalSeparator", "True", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceShowFileItemHorizontalSeparator", value, "Appearance");
                NotifyPropertyChanged("AppearanceShowFileItemHorizontalSeparator");
            }
        }

        public bool AppearanceShowFileDetailsVerticalSeparator
        {
            get
            {
                return bool.Parse(ReadSettings("AppearanceShowFileDetailsVerticalSeparator", "True", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceShowFileDetailsVerticalSeparator", value, "Appearance");
                NotifyPropertyChanged("AppearanceShowFileDetailsVerticalSeparator");
            }
        }

        public bool AppearanceLvDetailsDate
        {
            get
            {
                return bool.Parse(ReadSettings("AppearanceLvDetailsDate", "True", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceLvDetailsDate", value, "Appearance");
                NotifyPropertyChanged("AppearanceLvDetailsDate");
            }
        }

        public bool AppearanceLvDetailsOrigSize
        {
            get
            {
                return bool.Parse(ReadSettings("AppearanceLvDetailsOrigSize", "True", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceLvDetailsOrigSize", value, "Appearance");
                NotifyPropertyChanged("AppearanceLvDetailsOrigSize");
            }
        }

        public bool AppearanceLvDetailsPackSize
        {
            get
            {
                return bool.Parse(ReadSettings("AppearanceLvDetailsPackSize", "True", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceLvDetailsPackSize", value, "Appearance");
                NotifyPropertyChanged("AppearanceLvDetailsPackSize");
            }
        }

        public bool AppearanceLvDetailsRatio
        {
            get
            {
                return bool.Parse(ReadSettings("AppearanceLvDetailsRatio", "True", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceLvDetailsRatio", value, "Appearance");
                NotifyPropertyChanged("AppearanceLvDetailsRatio");
            }
        }

        public bool AppearanceLvDetailsCrc32
        {
            get
            {
                return bool.Parse(ReadSettings("AppearanceLvDetailsCrc32", "True", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceLvDetailsCrc32", value, "Appearance");
                NotifyPropertyChanged("AppearanceLvDetailsCrc32");
            }
        }

        public bool AppearanceLvDetailsAttrib
        {
            get
            {
                return bool.Parse(ReadSettings("AppearanceLvDetailsAttrib", "True", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceLvDetailsAttrib", value, "Appearance");
                NotifyPropertyChanged("AppearanceLvDetailsAttrib");
            }
        }

        public bool AppearanceLvDetailsPath
        {
            get
            {
                return bool.Parse(ReadSettings("AppearanceLvDetailsPath", "True", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceLvDetailsPath", value, "Appearance");
                NotifyPropertyChanged("AppearanceLvDetailsPath");
            }
        }

        public bool AppearanceLvDetailsMethod
        {
            get
            {
                return bool.Parse(ReadSettings("AppearanceLvDetailsMethod", "False", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceLvDetailsMethod", value, "Appearance");
                NotifyPropertyChanged("AppearanceLvDetailsMethod");
            }
        }

        public bool AppearanceLvDetailsHostOs
        {
            get
            {
                return bool.Parse(ReadSettings("AppearanceLvDetailsHostOs", "False", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceLvDetailsHostOs", value, "Appearance");
                NotifyPropertyChanged("AppearanceLvDetailsHostOs");
            }
        }

        public bool AppearanceLvDetailsFileType
        {
            get
            {
                return bool.Parse(ReadSettings("AppearanceLvDetailsFileType", "True", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceLvDetailsFileType", value, "Appearance");
                NotifyPropertyChanged("AppearanceLvDetailsFileType");
            }
        }

        public bool AppearanceLvDetailsComment
        {
            get
            {
                return bool.Parse(ReadSettings("AppearanceLvDetailsComment", "False", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceLvDetailsComment", value, "Appearance");
                NotifyPropertyChanged("AppearanceLvDetailsComment");
            }
        }

        public bool SecurityEnableZipBombCheck
        {
            get
            {
                // Enabled by default in the Security section. It follows the same policy
                // precedence as every other key in ReadSettings.
                return bool.Parse(ReadSettings("SecurityEnableZipBombCheck", "true", "Security"));
            }
            set
            {
                SaveSettings("SecurityEnableZipBombCheck", value, "Security");
                NotifyPropertyChanged("SecurityEnableZipBombCheck");
            }
        }

        public string AppearanceLvDetailsColumnOrder
        {
            get
            {
                // A comma-separated list kept as one string. This class neither splits nor
                // validates it, so a malformed list is returned as stored and any parsing error
                // surfaces in the caller.
                return ReadSettings("AppearanceLvDetailsColumnOrder", "1,11,2,3,4,5,6,7,8,9,10,12", "Appearance");
            }
            set
            {
                SaveSettings("AppearanceLvDetailsColumnOrder", value, "Appearance");
                NotifyPropertyChanged("AppearanceLvDetailsColumnOrder");
            }
        }

        public bool AppearanceUseClassicListView
        {
            get
            {
                return bool.Parse(ReadSettings("AppearanceUseClassicListView", "False", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceUseClassicListView", value, "Appearance");
                NotifyPropertyChanged("AppearanceUseClassicListView");
            }
        }

        public bool AppearanceClassicCompactLayout
        {
            get
            {
                return bool.Parse(ReadSettings("AppearanceClassicCompactLayout", "False", "Appearance"));
            }
            set
            {
                SaveSettings("AppearanceClassicCompactLayout", value, "Appearance");
                NotifyPropertyChanged("AppearanceClassicCompactLayout");
            }
        }

        public string AppearanceClassicListFontStyle
        {
            get
            {
                // Free text with default "Normal". No set of allowed names is enforced here.
                return ReadSettings("AppearanceClassicListFontStyle", "Normal", "Appearance");
            }
            set
            {
                SaveSettings("AppearanceClassicListFontStyle", value, "Appearance");
                NotifyPropertyChanged("AppearanceClassicListFontStyle");
            }
        }

        public bool AppearanceClassicListBold
        {
            // Compact one-line form of the usual read-and-notify pattern. The three classic-list
            // font flags all default to "False".
            get { return bool.Parse(ReadSettings("AppearanceClassicListBold",      "False", "Appearance")); }
            set { SaveSettings("AppearanceClassicListBold", value, "Appearance"); NotifyPropertyChanged("AppearanceClassicListBold"); }
        }

        public bool AppearanceClassicListItalic
        {
            get { return bool.Parse(ReadSettings("AppearanceClassicListItalic",    "False", "Appearance")); }
            set { SaveSettings("AppearanceClassicListItalic", value, "Appearance"); NotifyPropertyChanged("AppearanceClassicListItalic"); }
        }

        public bool AppearanceClassicListUnderline
        {
            get { return bool.Parse(ReadSettings("AppearanceClassicListUnderline", "False", "Appearance")); }
            set { SaveSettings("AppearanceClassicListUnderline", value, "Appearance"); NotifyPropertyChanged("AppearanceClassicListUnderline"); }
        }

        public bool SecurityEnableHistoryEncryption
        {
            get
            {
                return bool.Parse(ReadSettings("SecurityEnableHistoryEncryption", "false", "Security"));
            }
            set
            {
                SaveSettings("SecurityEnableHistoryEncryption", value, "Security");
                NotifyPropertyChanged("SecurityEnableHistoryEncryption");
            }
        }

        public bool SecurityEnableAntivirusSupport
        {
            get
            {
                return bool.Parse(ReadSettings("SecurityEnableAntivirusSupport", "false", "Security"));
            }
            set
            {
                SaveSettings("SecurityEnableAntivirusSupport", value, "Security");
                NotifyPropertyChanged("SecurityEnableAntivirusSupport");
            }
        }

        public string SecurityAntivirusExePath
        {
            get
            {
                // Empty by default. No check that the path exists is made here.
                return ReadSettings("SecurityAntivirusExePath", string.Empty, "Security");
            }
            set
            {
                SaveSettings("SecurityAntivirusExePath", value, "Security");
                NotifyPropertyChanged("SecurityAntivirusExePath");
            }
        }

        public string SecurityAntivirusExeParams
        {
            get
            {
                // The default is a quoted %s token. The text is stored and returned as it stands,
                // and this class performs no substitution on it.
                return ReadSettings("SecurityAntivirusExeParams", "\"%s\"", "Security");
            }
            set
            {
                SaveSettings("SecurityAntivirusExeParams", value, "Security");
                NotifyPropertyChanged("SecurityAntivirusExeParams");
            }
        }

        public bool SecurityObfuscateNames
        {
            get
            {
                return bool.Parse(ReadSettings("SecurityObfuscateNames", "false", "Security"));
            }
            set
            {
                SaveSettings("SecurityObfuscateNames", value, "Security");
                NotifyPropertyChanged("SecurityObfuscateNames");
            }
        }

        public bool SecurityStrictObfuscation
        {
            get
            {
                return bool.Parse(ReadSettings("SecurityStrictObfuscation", "false", "Security"));
            }
            set
            {
                SaveSettings("SecurityStrictObfuscation", value, "Security");
                NotifyPropertyChanged("SecurityStrictObfuscation");
            }
        }

        public bool SecurityExportObfuscatedNamesList
        {
            get
            {
                return bool.Parse(ReadSettings("SecurityExportObfuscatedNamesList", "true", "Security"));
            }
            set
            {
                SaveSettings("SecurityExportObfuscatedNamesList", value, "Security");
                NotifyPropertyChanged("SecurityExportObfuscatedNamesList");
            }
        }

        public bool SecurityAskForDeobfuscationFileAtReading
        {
            get
            {
                return bool.Parse(ReadSettings("SecurityAskForDeobfuscationFileAtReading", "true", "Security"));
            }
            set
            {
                SaveSettings("SecurityAskForDeobfuscationFileAtReading", value, "Security");
                NotifyPropertyChanged("SecurityAskForDeobfuscationFileAtReading");
            }
        }

        public bool SecurityEnableSuspiciousFileMarker
        {
            // Expression-bodied form of the usual bool.Parse getter. It defaults to off.
            get => bool.Parse(ReadSettings("SecurityEnableSuspiciousFileMarker", "false", "Security"));
            set { SaveSettings("SecurityEnableSuspiciousFileMarker", value, "Security"); NotifyPropertyChanged("SecurityEnableSuspiciousFileMarker"); }
        }

        public string SecuritySuspiciousFileMarkersJson
        {
            get => ReadSettings("SecuritySuspiciousFileMarkersJson", string.Empty, "Security");
            // Kept as one opaque string that nothing here parses or validates. Null on set becomes
            // an empty string, so SaveSettings has a value to call ToString on.
            set { SaveSettings("SecuritySuspiciousFileMarkersJson", value ?? string.Empty, "Security"); NotifyPropertyChanged("SecuritySuspiciousFileMarkersJson"); }
        }

        public int AdvancedShowEntriesProgress
        {
            get
            {
                // Integer default 150 with no bounds check. int.Parse throws on non-numeric stored
                // text.
                return int.Parse(ReadSettings("AdvancedShowEntriesProgress", "150", "Advanced"));
            }
            set
            {
                SaveSettings("AdvancedShowEntriesProgress", value, "Advanced");
                NotifyPropertyChanged("AdvancedShowEntriesProgress");
            }
        }

        public bool AdvancedEnableLogging
        {
            get
            {
                return bool.Parse(ReadSettings("AdvancedEnableLogging", "false", "Advanced"));
            }
            set
            {
                SaveSettings("AdvancedEnableLogging", value, "Advanced");
                NotifyPropertyChanged("AdvancedEnableLogging");
            }
        }

        public int AdvancedLogDateTimeSource
        {
            // Integer selector defaulting to 0. Its allowed values are not checked in this class.
            get => int.Parse(ReadSettings("AdvancedLogDateTimeSource", "0", "Advanced"));
            set { SaveSettings("AdvancedLogDateTimeSource", value, "Advanced"); NotifyPropertyChanged("AdvancedLogDateTimeSource"); }
        }

        public bool AdvancedAutosaveLogs
        {
            get
            {
                return bool.Parse(ReadSettings("AdvancedAutosaveLogs", "false", "Advanced"));
            }
            set
            {
                SaveSettings("AdvancedAutosaveLogs", value, "Advanced");
                NotifyPropertyChanged("AdvancedAutosaveLogs");
            }
        }

        public bool AdvancedSaveEncrypted
        {
            get
            {
                return bool.Parse(ReadSettings("AdvancedSaveEncrypted", "false", "Advanced"));
            }
            set
            {
                SaveSettings("AdvancedSaveEncrypted", value, "Advanced");
                NotifyPropertyChanged("AdvancedSaveEncrypted");
            }
        }

        public bool AdvancedDoNotLoadIcons
        {
            get
            {
                return bool.Parse(ReadSettings("AdvancedDoNotLoadIcons", "false", "Advanced"));
            }
            set
            {
                SaveSettings("AdvancedDoNotLoadIcons", value, "Advanced");
                NotifyPropertyChanged("AdvancedDoNotLoadIcons");
            }
        }

        public bool AdvancedHidePathColumn
        {
            get
            {
                return bool.Parse(ReadSettings("AdvancedHidePathColumn", "false", "Advanced"));
            }
            set
            {
                SaveSettings("AdvancedHidePathColumn", value, "Advanced");
                NotifyPropertyChanged("AdvancedHidePathColumn");
            }
        }

        public bool AdvancedHideTypeColumn
        {
            get
            {
                return bool.Parse(ReadSettings("AdvancedHideTypeColumn", "false", "Advanced"));
            }
            set
            {
                SaveSettings("AdvancedHideTypeColumn", value, "Advanced");
                NotifyPropertyChanged("AdvancedHideTypeColumn");
            }
        }

        public bool AdvancedSingleTap
        {
            get
            {
                return bool.Parse(ReadSettings("AdvancedSingleTap", "false", "Advanced"));
            }
            set
            {
                SaveSettings("AdvancedSingleTap", value, "Advanced");
                NotifyPropertyChanged("AdvancedSingleTap");
            }
        }

        public bool AdvancedHotTracking
        {
            get
            {
                return bool.Parse(ReadSettings("AdvancedHotTracking", "true", "Advanced"));
            }
            set
            {
                SaveSettings("AdvancedHotTracking", value, "Advanced");
                NotifyPropertyChanged("AdvancedHotTracking");
            }
        }

        public bool AdvancedHideAttrColumn
        {
            get
            {
                return bool.Parse(ReadSettings("AdvancedHideAttrColumn", "false", "Advanced"));
            }
            set
            {
                SaveSettings("AdvancedHideAttrColumn", value, "Advanced");
                NotifyPropertyChanged("AdvancedHideAttrColumn");
            }
        }

        public bool AdvancedHideRatioColumn
        {
            get
            {
                return bool.Parse(ReadSettings("AdvancedHideRatioColumn", "false", "Advanced"));
            }
            set
            {
                SaveSettings("AdvancedHideRatioColumn", value, "Advanced");
                NotifyPropertyChanged("AdvancedHideRatioColumn");
            }
        }

        public int AdvancedMruPathsLimit
        {
            get
            {
                // Default 5. Nothing clamps it, so zero or negative values are stored and returned
                // as given.
                return int.Parse(ReadSettings("AdvancedMruPathsLimit", "5", "Advanced"));
            }
            set
            {
                SaveSettings("AdvancedMruPathsLimit", value, "Advanced");
                NotifyPropertyChanged("AdvancedMruPathsLimit");
            }
        }

        public string AdvancedUpxExePath
        {
            get
            {
                // Empty by default and returned as stored. The path is not checked here.
                return ReadSettings("AdvancedUpxExePath", string.Empty, "Advanced");
            }
            set
            {
                SaveSettings("AdvancedUpxExePath", value, "Advanced");
                NotifyPropertyChanged("AdvancedUpxExePath");
            }
        }

        public int AdvancedBufferSize
        {
            get
            {
                // Default 3, stored and returned as a plain integer with no conversion in this
                // class.
                return int.Parse(ReadSettings("AdvancedBufferSize", "3", "Advanced"));
            }
            set
            {
                SaveSettings("AdvancedBufferSize", value, "Advanced");
                NotifyPropertyChanged("AdvancedBufferSize");
            }
        }

        public bool UiShouldInstallFontMessageShow
        {
            get
            {
                // The UiMsg section holds boolean flags that default to "True" and use strict
                // bool.Parse.
                return bool.Parse(ReadSettings("UiShouldInstallFontMessageShow", "True", "UiMsg"));
            }
            set
            {
                SaveSettings("UiShouldInstallFontMessageShow", value, "UiMsg");
                NotifyPropertyChanged("UiShouldInstallFontMessageShow");
            }
        }

        public bool UiShouldShowZipObfuscationMessage
        {
            get
            {
                return bool.Parse(ReadSettings("UiShouldShowZipObfuscationMessage", "True", "UiMsg"));
            }
            set
            {
                SaveSettings("UiShouldShowZipObfuscationMessage", value, "UiMsg");
                NotifyPropertyChanged("UiShouldShowZipObfuscationMessage");
            }
        }

        public bool UiShouldShowNestedArchivesMessage
        {
            get
            {
                return bool.Parse(ReadSettings("UiShouldShowNestedArchivesMessage", "True", "UiMsg"));
            }
            set
            {
                SaveSettings("UiShouldShowNestedArchivesMessage", value, "UiMsg");
                NotifyPropertyChanged("UiShouldShowNestedArchivesMessage");
            }
        }

        public bool UiShouldShowWimToolsMessage
        {
            get
            {
                return bool.Parse(ReadSettings("UiShouldShowWimToolsMessage", "True", "UiMsg"));
            }
            set
            {
                SaveSettings("UiShouldShowWimToolsMessage", value, "UiMsg");
                NotifyPropertyChanged("UiShouldShowWimToolsMessage");
            }
        }

        public bool UiShowAddBtnTipForObfuscatedZip
        {
            get
            {
                return bool.Parse(ReadSettings("UiShowAddBtnTipForObfuscatedZip", "True", "UiMsg"));
            }
            set
            {
                SaveSettings("UiShowAddBtnTipForObfuscatedZip", value, "UiMsg");
                NotifyPropertyChanged("UiShowAddBtnTipForObfuscatedZip");
            }
        }

        public bool ProxyEnabled
        {
            get
            {
                // Network settings live in their own section. This flag uses strict bool.Parse,
                // whereas ProxyPort below falls back on bad text.
                return bool.Parse(ReadSettings("ProxyEnabled", "false", "Network"));
            }
            set
            {
                SaveSettings("ProxyEnabled", value, "Network");
                NotifyPropertyChanged("ProxyEnabled");
            }
        }

        public string ProxyAddress
        {
            get
            {
                return ReadSettings("ProxyAddress", string.Empty, "Network");
            }
            set
            {
                // Null is coalesced to an empty string so SaveSettings can call ToString. Reads
                // return an empty string when nothing is set.
                SaveSettings("ProxyAddress", value ?? string.Empty, "Network");
                NotifyPropertyChanged("ProxyAddress");
            }
        }

        public int ProxyPort
        {
            get
            {
                // Text that does not parse falls back to 8080 rather than throwing. The range is
                // not checked, so 0 or 70000 comes back exactly as stored.
                return int.TryParse(ReadSettings("ProxyPort", "8080", "Network"), out var port) ? port : 8080;
            }
            set
            {
                SaveSettings("ProxyPort", value, "Network");
                NotifyPropertyChanged("ProxyPort");
            }
        }

        public string ProxyUserName
        {
            get
            {
                return ReadSettings("ProxyUserName", string.Empty, "Network");
            }
            set
            {
                SaveSettings("ProxyUserName", value ?? string.Empty, "Network");
                NotifyPropertyChanged("ProxyUserName");
            }
        }

        public string ProxyPassword
        {
            get
            {
                return ReadSettings("ProxyPassword", string.Empty, "Network");
            }
            set
            {
                SaveSettings("ProxyPassword", value ?? string.Empty, "Network");
                NotifyPropertyChanged("ProxyPassword");
            }
        }

        #endregion

        #region [members]

        /// <summary>
        /// Static, so all instances share one path and the most recently constructed instance sets
        /// it. ReadSettings, SaveSettings and EraseSections use it directly.
        /// </summary>
        public static string SettingsFile
        {
            get; set;
        }

        #endregion

        /// <summary>
        /// Loads policy state, fixes the file path and takes an initial snapshot of the file. A
        /// missing or unreadable file is tolerated, since later reads fall back to defaults anyway.
        /// </summary>
        public PrefUtilsIni()
        {
            // Called before the file is touched, so policy state is in place before the first
            // ReadSettings or SaveSettings through this instance.
            AdminPolicyService.Refresh();

            // FileUtils.GetZGAppData supplies the folder, and the file name is fixed.
            SettingsFile = Path.Combine(FileUtils.GetZGAppData(), "settings.ini");
            parser = new FileIniDataParser();
            // Starting with an empty model keeps data non-null if the read below throws.
            data = new IniData();
            // The empty catch covers a missing or malformed file. data then stays the empty model
            // created above.
            try
            {
                data = parser.ReadFile(SettingsFile);
            }
            catch { }
        }

        /// <summary>
        /// Writes one key into the given section, Main by default, and rewrites the whole file.
        /// Example: SaveSettings("HomeLogo", 2) stores HomeLogo=2 under [Main], and
        /// SaveSettings("ProxyEnabled", true, "Network") stores ProxyEnabled=True under [Network].
        /// </summary>
        private void SaveSettings(string key, object value, string section = "Main")
        {
            if (key.Contains("Obfuscat", StringComparison.OrdinalIgnoreCase)
                || key.StartsWith("AppearanceWindowPattern", StringComparison.Ordinal)
                || AdminPolicyService.IsManaged(key))
                return;
            // Re-reads the file before changing it, so keys written since the last read are kept
            // instead of being overwritten by an older model. A failed read falls back to the
            // current data.
            try
            {
                if (File.Exists(SettingsFile))
                    data = parser.ReadFile(SettingsFile);
            }
            catch { }

            // The value must be non-null because ToString is called on it. Bools become
            // "True"/"False" and ints their decimal text, which the getters parse back.
            data[section][key] = value.ToString();
            // Write failures are not caught and propagate into the property setter before any
            // notification.
            parser.WriteFile(SettingsFile, data);
        }

        /// <summary>
        /// Returns the raw string for a key with this precedence: fixed answers for filtered keys,
        /// then an enforced policy value, then the file, then defaultValue.
        /// </summary>
        private string ReadSettings(string key, string defaultValue, string section = "Main")
        {
            if (key.Contains("Obfuscat", StringComparison.OrdinalIgnoreCase))
                return "false";

            // Exact match only. AppearanceWindowPatternPath and AppearanceWindowPatternOpacity
            // fall through to the normal lookup.
            if (key == "AppearanceWindowPattern")
                return "0";

            // An enforced policy value beats anything in the file and is returned without reading
            // the file at all.
            if (AdminPolicyService.TryGetEnforcedValue(key, out string enforcedValue))
                return enforcedValue;

            try
            {
                // The file is parsed on every call, so each property read costs a full parse. No
                // File.Exists check is made here, so a missing file throws and lands in the catch.
                data = parser.ReadFile(SettingsFile);

                // An absent key falls through to the default, either through this null check or
                // through the catch below.
                if (data[section][key] != null)
                    return data[section][key];

                // This branch and the return after it together hand back defaultValue, which may
                // itself be null.
                if (defaultValue != null)
                    return defaultValue;

                return null;
            }
            catch (Exception)
            {
                // Any failure, such as a parse error or a missing file, yields the default, so for
                // reads a corrupt file behaves like an empty one.
                return defaultValue;
            }
        }


        /// <summary>
        /// Raised by the setters after the save attempt. Handlers run synchronously on the thread
        /// that set the property.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills the name when the method is called without arguments. Explicit
        /// names must match the property names exactly for listeners keyed on the name to see the
        /// change.
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName] string propName = "") =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));

    }
}
