using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.UI.Xaml.Controls;
using PridaRo.Utils;

namespace PridaRo
{
    /// <summary>
    /// Members MainWindow's pieces call and no piece declared: the conversion helpers of
    /// MainWindow.Conversion and the notifications they show.
    /// </summary>
    public sealed partial class MainWindow
    {
        /// <summary>The JSON tree saved beside a mounted ISO (same name, .json).</summary>
        private static string GetSiblingArchiveTreeJsonPath(string isoPath) => Path.ChangeExtension(isoPath, ".json");

        /// <summary>What the sibling JSON tree of a mounted ISO records about its source archive.</summary>
        private sealed class MountedIsoArchiveTree
        {
            public string SourceArchivePath { get; set; }
        }

        /// <summary>Name and folder suggested when nothing better is known: "Archive" in Documents.</summary>
        private static void GetDefaultArchiveSuggestion(out string suggestedBaseName, out string lastDirectory)
        {
            suggestedBaseName = "Archive";
            lastDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        }

        /// <summary>"photos" + "zip" (or ".zip") gives "photos.zip"; a name that already ends so is kept.</summary>
        private static string EnsureArchiveExtension(string baseName, string extension)
        {
            string ext = "." + extension.TrimStart('.');
            return baseName.EndsWith(ext, StringComparison.OrdinalIgnoreCase) ? baseName : baseName + ext;
        }

        /// <summary>
        /// The 7-Zip output type an ISO image is converted to (7z); null for any other source.
        /// </summary>
        private static string GetConversionSevenZipArchiveType(string sourcePath) =>
            FileUtils.IsISOType(sourcePath) ? "7z" : null;

        /// <summary>Opens infoBar with the texts of the two resource keys.</summary>
        private void ShowInfoBarNotification(InfoBar infoBar, string titleKey, string messageKey, InfoBarSeverity severity, bool isClosable = true)
        {
            infoBar.Title = R(titleKey);
            infoBar.Message = R(messageKey);
            infoBar.Severity = severity;
            infoBar.IsClosable = isClosable;
            OpenInfoBarWithTimeout(infoBar);
        }

        /// <summary>Message box titled by a resource key; the message is a resource key or plain text.</summary>
        private Task ShowMessageBoxNotification(string titleKey, string message)
        {
            string text = R(message);
            return ShowMessageDialogAsync(R(titleKey), string.IsNullOrEmpty(text) ? message : text);
        }

        /// <summary>
        /// The account behind a Windows security identifier, for the home page user card: its
        /// "DOMAIN\user" name and, for a local account, its full name.
        /// </summary>
        private sealed class UserIdentity
        {
            public UserIdentity(System.Security.Principal.SecurityIdentifier sid)
            {
                Name = sid.Translate(typeof(System.Security.Principal.NTAccount)).Value;
                using var context = new System.DirectoryServices.AccountManagement.PrincipalContext(System.DirectoryServices.AccountManagement.ContextType.Machine);
                using var user = System.DirectoryServices.AccountManagement.UserPrincipal.FindByIdentity(context, System.DirectoryServices.AccountManagement.IdentityType.Sid, sid.Value);
                DisplayName = user?.DisplayName;
            }

            public string Name { get; }
            public string DisplayName { get; }
        }

        /// <summary>
        /// Where the one-click profile backups of MainWindow.ProfileBackupMenu are written: Documents, e.g.
        /// Firefox_default_20250303_1405.zip.
        /// </summary>
        private static string DefaultProfileBackupPath(string application, string profileName) =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                $"{application}_{MakeSafeFileName(profileName)}_{DateTime.Now:yyyyMMdd_HHmm}.zip");

        /// <summary>Name of the archive the last obfuscation retitled (MainWindow.PostCompression).</summary>
        private string tabArchiveName;

        /// <summary>Writes a named step of a menu job and its data to the application log.</summary>
        private static void TrackEvent(string name, string stage, System.Collections.Generic.Dictionary<string, string> data) =>
            ApplicationLog.Write($"{name} {stage}: {string.Join(", ", System.Linq.Enumerable.Select(data, kv => kv.Key + "=" + kv.Value))}");

        /// <summary>The page of the selected tab.</summary>
        private CorePage GetCurrentCorePage() => GetCurrentCorePage(tab1.SelectedItem as TabViewItem);

        private Task ShowMessageBoxError(Exception exception) => ShowMessageDialogAsync(R("commonError"), exception.Message);
    }
}
