/*
 * Drives the settings pages of the compression dialog, adapting them to the archive type and
 * options mode, and backs the passphrase and password helpers. InitializeCompressionWindowAsync
 * runs the setup in order: it resets the item collections, applies the forced modes, picks the
 * path storage mode, shows the pages that fit the archive type, fills the item list, then loads
 * signature fields and the word dictionaries. UpdateArchiveSettingsPages works out the archive
 * type from ArcFile's name and hands the flags to the per-format visibility helpers; the order of
 * those calls matters because later helpers override what earlier ones set. GetDictionaries fills
 * mDictionaries, which btnMopGenPass_Click then reads by the language combo's index before asking
 * a web service for a passphrase through GetPassphrase.
 */
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;


using Windows.ApplicationModel.Resources;
using Windows.Graphics;

using WinRT;

using WinUIEx;

using PridaRo.Utils;

namespace PridaRo.Dialogs
{
    public sealed partial class dlgCompression : WindowEx
    {
        private void abReadMeUndo_Click(object sender, RoutedEventArgs e)
        {
            // After each undo both button states are read again, since undoing can make redo
            // possible and can use up the last undo step.
            tbReadMe.Undo();
            abReadMeRedo.IsEnabled = tbReadMe.CanRedo;
            abReadMeUndo.IsEnabled = tbReadMe.CanUndo;

        }

        private void abReadMeRedo_Click(object sender, RoutedEventArgs e)
        {
            // Mirrors the undo handler: both buttons are refreshed from the text box's own CanRedo
            // and CanUndo flags.
            tbReadMe.Redo();
            abReadMeRedo.IsEnabled = tbReadMe.CanRedo;
            abReadMeUndo.IsEnabled = tbReadMe.CanUndo;
        }

        /// <summary>
        /// Fills mDictionaries from a dictionaries.json cached in the app folder, downloading it
        /// first when missing, and shows the passphrase panel brdMOP only when the file is
        /// available and an encryption algorithm other than index 0 is chosen. Declared async void,
        /// so callers cannot await it; the generate button stays disabled until it finishes.
        /// </summary>
        private async void GetDictionaries()
        {
            bool available = false;
            // With no connection the panel is hidden at once, even if a cached dictionaries.json
            // exists.
            if (!await NetUtils.IsInternetAvailable())
            {
                brdMOP.Visibility = Visibility.Collapsed;
                return;
            }
            string jHome = FileUtils.GetZGAppFolder();
            string jsonPath = System.IO.Path.Combine(jHome, "dictionaries.json");
            if (!File.Exists(jsonPath))
            {
                if (await NetUtils.IsInternetAvailable())
                {
                    available = await FileUtils.DownloadDictJson();
                }
                else
                {
                    available = false;
                    return;
                }
            }
            else
            {
                available = true;
            }

            if (available)
            {
                // The panel only makes sense with encryption on, so index 0 of the algorithm combo
                // hides it.
                if (cbComprEncryptionAlgo.SelectedIndex > 0)
                {
                    brdMOP.Visibility = Visibility.Visible;
                }
                else
                {
                    brdMOP.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                brdMOP.Visibility = Visibility.Collapsed;
                return;


            }
            List<MyDict>? dictLoaded = JsonConvert.DeserializeObject<List<MyDict>>(File.ReadAllText(jsonPath));
            foreach (MyDict di in dictLoaded)
            {
                // Each entry gets a packaged flag image path built from its language code, e.g.
                // code "de" gives Assets/flags/de.png.
                di.Flag = "ms-appx:///Assets/flags/" + di.Code + ".png";
                mDictionaries.Add(di);
            }
            cbMopLanguage.ItemsSource = mDictionaries;
            // The default language is the entry whose code equals the current culture's two-letter
            // ISO name; if none matches, the combo keeps no selection and the click handler does
            // nothing.
            string find = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            int i = 0;
            foreach (MyDict di in mDictionaries)
            {
                if (di.Code.Equals(find))
                {
                    cbMopLanguage.SelectedIndex = i;
                    break;
                }
                i++;
            }
            btnMopGenPass.IsEnabled = true;
        }

        /// <summary>
        /// Asks the passphrase web service for a passphrase and returns it with the entropy value
        /// the service reports. Every option goes into the query string, and each boolean is sent
        /// explicitly as true or false, not left out.
        /// </summary>
        private async Task<Tuple<string, int>> GetPassphrase(string code = "en", int words = 5, int minword = 5, int maxword = 9, bool docaps = true, bool addnumber = false,
                                     bool finalnumber = false, bool fillspace = false)
        {
            string url = "https://api.wordgen.example/getpass.php?lang=" + code + "&words=" + words.ToString() + "&min=" + minword.ToString();
            url = url + "&max=" + maxword.ToString();

            if (docaps)
                url = url + "&caps=true";
            else
                url = url + "&caps=false";
            if (addnumber)
                url = url + "&addnumber=true";
            else
                url = url + "&addnumber=false";
            if (finalnumber)
                url = url + "&finalnumber=true";
            else
                url = url + "&finalnumber=false";
            if (fillspace)
                url = url + "&fillspace=true";
            else
                url = url + "&fillspace=false";

            // The json flag makes the service answer with a body that deserializes into
            // Passphrase.
            url = url + "&json=true";
            using var client = NetUtils.CreateHttpClient();
            var response = await client.GetAsync(url);
            // A non-success status throws here; btnMopGenPass_Click catches any exception and
            // leaves the result area unchanged.
            response.EnsureSuccessStatusCode();
            string responseBody = await response.Content.ReadAsStringAsync();
            Console.WriteLine(responseBody);
            Passphrase? res = JsonConvert.DeserializeObject<Passphrase>(responseBody);
            string pass = res.Pass;
            int entropy = res.Entropy;
            return new Tuple<string, int>(pass, entropy);

        }

        private async void btnMopGenPass_Click(object sender, RoutedEventArgs e)
        {
            // No language is selected while GetDictionaries is still running or when no dictionary
            // matched the culture, so the click is ignored.
            if (cbMopLanguage.SelectedIndex < 0)
                return;
            // mDictionaries is the combo's ItemsSource, so the selected index points to the same
            // entry in both.
            MyDict sel = mDictionaries.ElementAt(cbMopLanguage.SelectedIndex);
            int words = (int)cbMopWords.Value;
            int minlength = (int)cbMopMinLength.Value;
            int maxlength = (int)cbMopMaxLength.Value;
            bool docaps = (bool)cbDoCaps.IsChecked;
            bool addnumber = (bool)cbAddNumber.IsChecked;
            bool finalnumber = (bool)cbFinalNumber.IsChecked;
            bool fillspace = (bool)cbFillSpaces.IsChecked;
            Tuple<string, int> newPassphrase;
            try
            {
                newPassphrase = await GetPassphrase(sel.Code, words, minlength,
                                     maxlength, docaps, addnumber, finalnumber, fillspace);
            }
            catch (Exception)
            {
                // A failed request or a bad response ends the handler quietly, without showing
                // grdResult or changing the earlier passphrase.
                return;
            }
            grdResult.Visibility = Visibility.Visible;
            txtPassphrase.Text = newPassphrase.Item1;
            // The entropy number is placed into a localized format string to show it.
            txtEntropy.Text = string.Format(StringUtils.GetResString("localizedMessage8CFC6D564216"), newPassphrase.Item2.ToString());

        }

        private void cbPasswordReveal_Click(object sender, RoutedEventArgs e)
        {
            // Both password boxes switch together: Visible shows the text all the time, while Peek
            // shows it only while the reveal button is pressed.
            if ((bool)cbPasswordReveal.IsChecked)
            {
                pbPassword.PasswordRevealMode = PasswordRevealMode.Visible;
                pbConfirmPassword.PasswordRevealMode = PasswordRevealMode.Visible;
            }
            else
            {
                pbPassword.PasswordRevealMode = PasswordRevealMode.Peek;
                pbConfirmPassword.PasswordRevealMode = PasswordRevealMode.Peek;
            }
        }

        /// <summary>
        /// Scores a password from 0 to 100. A base value comes from the number of words, then each
        /// whitespace-separated part adds or removes points by length, uppercase letters, digits
        /// and symbols. Example: "Correct Horse Battery Staple" has 4 words, giving 50; each of the
        /// 4 parts adds 2 for length and 2 for one capital, so the result is 66.
        /// </summary>
        public int calcPassStrength(string password)
        {

            int wight = 0;
            // Words are counted on spaces, hyphens and slashes, but the per-part checks below
            // split only on whitespace, so "a-b" counts as 2 words (30) yet is scored as one part:
            // minus 2 for length, plus 1 for the hyphen, giving 29.
            int words = password.Split([' ', '-', '/', '\\']).Length;
            string[] passwordSplit = password.Split();
            // Split always returns at least one element, so an empty password arrives as one empty
            // word, scores 0 here, loses 2 below and is clamped back to 0.
            if (words == 0)
                wight = 0;
            else if (words == 1)
            {
                if (passwordSplit[0].Length >= 8)
                    wight = 20;
                else if (passwordSplit[0].Length > 0 && passwordSplit[0].Length < 8)
                    wight = 10;
                else if (passwordSplit[0].Length == 0)
                    wight = 0;
            }
            else if (words == 2)
            {
                wight = 30;
            }
            else if (words == 3)
            {
                wight = 40;
            }
            else if (words == 4)
            {
                wight = 50;
            }
            else if (words >= 5)
            {
                wight = 60;
            }
            // Each word past five adds 2, e.g. 7 words give 60 + 4 = 64 before the per-part
            // checks.
            int extraWords = words - 5;
            if (extraWords > 0)
            {
                wight = wight + (extraWords * 2);
            }
            foreach (string passPart in passwordSplit)
            {
                // Parts of four characters or more add 2 and shorter parts take 2 away, so a
                // string of short words can score lower than its word count alone.
                if (passPart.Length >= 4)
                    wight = wight + 2;
                else if (passPart.Length <= 3)
                    wight = wight - 2;
                int uppercase = passPart.Count(char.IsUpper);
                if (uppercase >= 1 && uppercase <= 5)
                    wight = wight + 2;
                else if (uppercase > 5)
                    wight--;

                int digits = passPart.Count(char.IsDigit);
                if (digits >= 1 && digits <= 3)
                    wight = wight + 2;
                else if (digits >= 4)
                    wight = wight - 1;

                // Symbols and punctuation are counted together; one to three of them add 1, four
                // or more take 1 away.
                int chars = passPart.Count(char.IsSymbol);
                chars = chars + passPart.Count(char.IsPunctuation);
                if (chars >= 1 && chars <= 3)
                    wight = wight + 1;
                else if (chars >= 4)
                    wight = wight - 1;

            }
            // The result is clamped to 0..100, since short parts can push it below zero and many
            // long words can push it past 100.
            if (wight < 0)
                wight = 0;
            if (wight > 100)
                wight = 100;
            return wight;
        }

        private async Task InitializeCompressionWindowAsync()
        {
            EntryList = [];
            files = [];
            folders = [];
            filePaths = [];
            folderPaths = [];
            // The forced modes are applied before the path mode and pages are set, so the
            // visibility and selections they fix are in place first.
            ApplyOptionsOnlyMode();
            ApplyForcedPathStorageMode();
            ApplyLinuxPackageDefaults();
            cbComprPathMode.SelectedIndex = (int)DefaultZipPathStorage;
            // Forced relative storage overrides the saved default and always selects index 0.
            if (ForceRelativePathStorage)
                cbComprPathMode.SelectedIndex = 0;
            UpdateArchiveSettingsPages();
            if (StorageItems != null)
            {
                // In options-only mode a cab target gets its inputs through the cab conversion
                // path; everything else goes through the normal storage list.
                if (OptionsOnlyMode && IsCabArchiveSelected())
                    await PopulateCabConversionInputsAsync(StorageItems);
                else
                    await PopulateStorageList(StorageItems);
            }
            // Cab archives have no signature, readme or encryption pages, so the rest of the setup
            // is skipped for them.
            if (IsCabArchiveSelected())
                return;

            signName.Text = prefs.UserProfileFirstName;
            signLastName.Text = prefs.UserProfileLastName;
            signEmail.Text = prefs.UserProfileEmail;
            signWeb.Text = prefs.UserProfileWeb;
            DateTime now = DateTime.Now;
            // The same moment is kept as ticks in DateTicks and shown as text, so the stored value
            // and the displayed signature time agree.
            DateTicks = now.Ticks;
            signDateTime.Text = now.ToString();
            DoObfuscation = cbObfuscation.IsChecked.Value;
            DoStrictObfuscation = cbStrictObfuscation.IsChecked.Value;
            DoExportObfuscatedFilesList = cbExportObfuscatedNemsList.IsChecked.Value;
            imgSignaturePic.Source = await GetProfilePictureAsync();

            var dataPackageView = Windows.ApplicationModel.DataTransfer.Clipboard.GetContent();
            // Paste for the readme is enabled only when the clipboard holds text when the window
            // opens.
            abPasteReadMe.IsEnabled = dataPackageView.Contains(Windows.ApplicationModel.DataTransfer.StandardDataFormats.Text);

            // The collection is created before GetDictionaries runs, because that method adds to
            // it and binds it to the language combo.
            mDictionaries = new ObservableCollection<MyDict>();
            GetDictionaries();
        }

        private void ApplyOptionsOnlyMode()
        {
            // The archive attribute reset is forced and locked before the options-only check, so
            // it applies in both modes.
            if (ForceZipArchiveAttributeReset)
            {
                cbResetArchiveAttribute.IsChecked = true;
                cbResetArchiveAttribute.IsEnabled = false;
            }

            if (!OptionsOnlyMode)
                return;

            // Options-only mode hides the item list, collapses its column to zero width and
            // shrinks the window to a fixed compact size.
            ItemsPanel.Visibility = Visibility.Collapsed;
            ItemsPanelColumn.Width = new GridLength(0);
            this.Width = 520;
            this.MinWidth = 520;
            this.Height = 560;
            this.MinHeight = 520;
        }

        private void ApplyForcedPathStorageMode()
        {
            if (!ForceRelativePathStorage)
                return;

            // Hides every path structure control for zip and 7z and resets the 7z structure choice
            // to index 0, so the user can neither see nor change it.
            ZipPathStorageOptions.Visibility = Visibility.Collapsed;
            dlgCompr7zDirStructureHeader.Visibility = Visibility.Collapsed;
            dlgCompr7zDirStructure.Visibility = Visibility.Collapsed;
            dlgCompr7zFullPathsWarningBox.Visibility = Visibility.Collapsed;
            dlgCompr7zDirStructure.SelectedIndex = 0;
        }

        private void UpdateArchiveSettingsPages()
        {
            // All type flags are false when ArcFile is null, which leaves only the security,
            // readme and signature pages visible.
            bool isZip = ArcFile != null && FileUtils.IsZipType(ArcFile.Name);
            bool isCab = ArcFile != null && IsCabArchive(ArcFile.Name);
            bool isSqx = ArcFile != null && FileUtils.IsSqxType(Path.GetExtension(ArcFile.Name));
            bool isLinuxPackage = ArcFile != null && FileUtils.IsLinuxPackageType(ArcFile.Name);
            bool isTar = ArcFile != null && TarArchiveEditor.IsTarArchivePath(ArcFile.Name);
            bool isSingleFileStream = ArcFile != null && IsSingleFileStreamArchive(ArcFile.Name);
            // is7z is forced false for Linux packages and single-file streams so those get their
            // own pages, not the 7z page.
            bool is7z = ArcFile != null && FileUtils.Is7zType(ArcFile.Name) && !isLinuxPackage && !isSingleFileStream;
            ZipSettings.Visibility = isZip || isCab || isSqx || isLinuxPackage || isSingleFileStream || isTar ? Visibility.Visible : Visibility.Collapsed;
            SevenZipSettings.Visibility = is7z ? Visibility.Visible : Visibility.Collapsed;
            LinuxPackageSettings.Visibility = isLinuxPackage ? Visibility.Visible : Visibility.Collapsed;
            SecuritySettings.Visibility = isCab || isLinuxPackage || isSingleFileStream || isTar ? Visibility.Collapsed : Visibility.Visible;
            ReadmeSettings.Visibility = isCab || isSqx || isLinuxPackage || isSingleFileStream || isTar ? Visibility.Collapsed : Visibility.Visible;
            SignatureSettings.Visibility = isCab || isSqx || isLinuxPackage || isSingleFileStream || isTar ? Visibility.Collapsed : Visibility.Visible;
            ApplyCompressionLevelLabels(isCab, isSqx);
            if (SqxVolumeOptions != null)
                SqxVolumeOptions.Visibility = isSqx ? Visibility.Visible : Visibility.Collapsed;
            if (cbSqxSolidCompression != null)
                cbSqxSolidCompression.Visibility = isSqx ? Visibility.Visible : Visibility.Collapsed;
            if (isSqx)
            {
                // SQX pins the encryption algorithm to index 3 and locks the combo; other types
                // unlock it but keep whatever index was chosen.
                cbComprEncryptionAlgo.SelectedIndex = 3;
                cbComprEncryptionAlgo.IsEnabled = false;
            }
            else
            {
                cbComprEncryptionAlgo.IsEnabled = true;
            }

            TabViewItem? selectedTab = CompressionTabs?.SelectedItem as TabViewItem;
            // The tab changes only when none is selected or the selected one has just been hidden,
            // with Linux package first, then the zip-style page, then 7z.
            if (isLinuxPackage && (selectedTab == null || selectedTab.Visibility != Visibility.Visible))
                CompressionTabs.SelectedItem = LinuxPackageSettings;
            else if ((isZip || isCab || isSqx || isSingleFileStream || isTar) && (selectedTab == null || selectedTab.Visibility != Visibility.Visible))
                CompressionTabs.SelectedItem = ZipSettings;
            else if (is7z && (selectedTab == null || selectedTab.Visibility != Visibility.Visible))
                CompressionTabs.SelectedItem = SevenZipSettings;

            // Order matters: the cab helper sets the shared zip page controls for any type, and
            // the SQX helper that follows overrides some of them for SQX only.
            ApplyCabSettingsVisibility(isCab);
            ApplySqxSettingsVisibility(isSqx);
            ApplyLinuxPackageSettingsVisibility(isLinuxPackage);
            ApplyTarSettingsVisibility(isTar);
            ApplySingleFileStreamNameInfoVisibility(isSingleFileStream);
            ApplySingleFileStreamSettingsVisibility(isSingleFileStream);

            bool canObfuscate = !FolderBackupMode && ArchiveObfuscation.IsSupported(ArcFile?.Path);
            cbObfuscation.IsEnabled = canObfuscate;
            if (!canObfuscate)
                cbObfuscation.IsChecked = false;
            cbStrictObfuscation.Visibility = canObfuscate ? Visibility.Visible : Visibility.Collapsed;
            cbExportObfuscatedNemsList.Visibility = canObfuscate ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ApplyCompressionLevelLabels(bool isCab, bool isSqx)
        {
            // Returns early while the level items are still null.
            if (cbComprLevelNone == null)
                return;

            // Every level item is made visible and relabelled on each call, so switching archive
            // type does not leave hidden items or old labels behind; ApplyCabSettingsVisibility
            // and ApplySqxSettingsVisibility hide items afterwards.
            cbComprLevelNone.Visibility = Visibility.Visible;
            cbComprLevelFastest.Visibility = Visibility.Visible;
            cbComprLevelMedium.Visibility = Visibility.Visible;
            cbComprLevelSlower.Visibility = Visibility.Visible;
            cbComprLevelGood.Visibility = Visibility.Visible;
            cbComprLevelBest.Visibility = Visibility.Visible;
            cbComprLevelBrutal.Visibility = Visibility.Visible;

            cbComprLevelNone.Content = StringUtils.GetResString("localizedMessageCAA35AFFD76C");
            cbComprLevelFastest.Content = StringUtils.GetResString("localizedMessageBF631C394BEF");
            // Cab relabels Fastest, Medium and Good; Slower and Best keep their old text because
            // cab mode hides them later.
            if (isCab)
            {
                cbComprLevelFastest.Content = StringUtils.GetResString("localizedMessageD3635B5A0931");
                cbComprLevelMedium.Content = StringUtils.GetResString("localizedMessageA3B4884D2672");
                cbComprLevelGood.Content = StringUtils.GetResString("localizedMessage22C0B8C715EA");
            }
            else if (isSqx)
            {
                cbComprLevelMedium.Content = StringUtils.GetResString("localizedMessageA3B4884D2672");
                cbComprLevelSlower.Content = StringUtils.GetResString("localizedMessageA428508F3859");
                cbComprLevelGood.Content = StringUtils.GetResString("localizedMessage02730644CC7B");
                cbComprLevelBest.Content = StringUtils.GetResString("localizedMessage00F71D7A844E");
            }
            else
            {
                cbComprLevelMedium.Content = StringUtils.GetResString("localizedMessage194A792EB4FE");
                cbComprLevelSlower.Content = StringUtils.GetResString("localizedMessage2557F2D7714C");
                cbComprLevelGood.Content = StringUtils.GetResString("localizedMessageA23BED2876C8");
                cbComprLevelBest.Content = StringUtils.GetResString("localizedMessageAEA3CA40CC6B");
            }
        }

        private static bool IsCabArchive(string path)
        {
            return Path.GetExtension(path).Equals(".cab", StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsZArchive(string path)
        {
            return Path.GetExtension(path).Equals(".z", StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsGZipArchive(string path)
        {
            return Path.GetExtension(path).Equals(".gz", StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsBZip2Archive(string path)
        {
            return Path.GetExtension(path).Equals(".bz2", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A path that TarArchiveEditor accepts as tar returns false even when its last extension
        /// is .gz, .bz2 or .z, so it goes to the tar settings.
        /// </summary>
        private static bool IsSingleFileStreamArchive(string path)
        {
            if (TarArchiveEditor.IsTarArchivePath(path))
                return false;

            return IsZArchive(path) || IsGZipArchive(path) || IsBZip2Archive(path);
        }

        private void ApplyCabSettingsVisibility(bool isCab)
        {
            if (ZipSettings == null)
                return;

            // Runs for every type: with isCab false it restores the zip header and the controls
            // cab mode hides.
            ZipSettings.Header = isCab
                ? StringUtils.GetResString("localizedMessage124C2FAEA3DE")
                : StringUtils.GetResString("localizedMessageC5A45CD47856");
            ZipCompressionModeOptions.Visibility = isCab ? Visibility.Collapsed : Visibility.Visible;
            cbAddOnlyWithArchive.Visibility = isCab ? Visibility.Collapsed : Visibility.Visible;
            cbResetArchiveAttribute.Visibility = isCab ? Visibility.Collapsed : Visibility.Visible;
            cbAddHiddenSystem.Visibility = isCab ? Visibility.Collapsed : Visibility.Visible;
            cbComprLevelSlower.Visibility = isCab ? Visibility.Collapsed : Visibility.Visible;
            cbComprLevelBest.Visibility = isCab ? Visibility.Collapsed : Visibility.Visible;
            cbComprLevelBrutal.Visibility = isCab ? Visibility.Collapsed : Visibility.Visible;
            if (isCab)
            {
                // In cab mode index 3 drops to 2 and index 5 or 6 drops to 4, so the selection
                // moves off the level items hidden above.
                if (cbComprLevel.SelectedIndex == 3)
                    cbComprLevel.SelectedIndex = 2;
                else if (cbComprLevel.SelectedIndex is 5 or 6)
                    cbComprLevel.SelectedIndex = 4;
            }
        }

        private void ApplySqxSettingsVisibility(bool isSqx)
        {
            // Does nothing for non-SQX types, since ApplyCabSettingsVisibility has already
            // restored the shared controls for them.
            if (ZipSettings == null || !isSqx)
                return;

            ZipSettings.Header = StringUtils.GetResString("localizedMessage7DCDD9DD3206");
            ZipCompressionModeOptions.Visibility = Visibility.Collapsed;
            // SQX shows the path storage options even though it hides the compression mode and
            // attribute options.
            ZipPathStorageOptions.Visibility = Visibility.Visible;
            cbAddOnlyWithArchive.Visibility = Visibility.Collapsed;
            cbResetArchiveAttribute.Visibility = Visibility.Collapsed;
            cbAddHiddenSystem.Visibility = Visibility.Collapsed;
            cbComprLevelBrutal.Visibility = Visibility.Collapsed;
            // The Brutal item is hidden for SQX, so a selection at index 6 moves down to 5.
            if (cbComprLevel.SelectedIndex == 6)
                cbComprLevel.SelectedIndex = 5;
        }
    }
}
