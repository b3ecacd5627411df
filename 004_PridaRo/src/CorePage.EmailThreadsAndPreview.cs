/*
 * Lists the mailbox messages stored in a ZIP archive and builds the reply thread around a selected
 * message from its Message-ID, In-Reply-To and References headers. It also opens archive entries
 * in Notepad, the shell's default app or a text preview window. Each preview extracts the entry to
 * a temp file, or falls back to the session folder, and records a fingerprint of it. When an
 * external app exits and the fingerprint has changed, the file is written back into the active
 * archive. That write-back works only for ZIP and SQX archives, and a nesting counter blocks add
 * and extract while it runs.
 */
using CommunityToolkit.WinUI.Controls;
using CommunityToolkit.WinUI.Helpers;
using DiscUtils;
using DiscUtils.Iso9660;
using DiscUtils.Udf;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;
using IniParser;
using IniParser.Model;
using Microsoft.UI;
using Microsoft.UI.Composition.SystemBackdrops;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.Windows.Storage.Pickers;
using SevenZip;
using Vanara.PInvoke;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.Storage.Streams;
using Ionic.Crc;
using Ionic.Zip;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using WinUIEx;
using Windows.Graphics;
using SharpCompress.Archives.Rar;
using SharpCompress.Archives;
using WinRT;
using GFileUtils = PridaRo.Utils.FileUtils;
using MimeKit;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.Win32;
using PridaRo.Models;
using PridaRo.Utils;

namespace PridaRo
{
    public sealed partial class CorePage : Page
    {
        /// <summary>
        /// Opens the archive read-only with System.IO.Compression and returns one ArcEntry per
        /// parseable .eml found under "mail/…/messages/". A message that MimeKit cannot load is
        /// skipped without a trace, so the list can be shorter than the number of matching entries.
        /// </summary>
        private List<ArcEntry> ScanMailboxThreadMessagesFromArchive(string archivePath)
        {
            // Stays empty, and is returned empty, when no entry matches the three-part path
            // filter.
            var messages = new List<ArcEntry>();
            using (var archiveFile = File.OpenRead(archivePath))
            using (var archive = new ZipArchive(archiveFile, ZipArchiveMode.Read, false, System.Text.Encoding.UTF8))
            {
                foreach (var entry in archive.Entries.Where(entry => entry.FullName.StartsWith("mail/", StringComparison.OrdinalIgnoreCase)
                                                                && entry.FullName.Contains("/messages/", StringComparison.OrdinalIgnoreCase)
                                                                && entry.FullName.EndsWith(".eml", StringComparison.OrdinalIgnoreCase)))
                {
                    // The folder path and display name are taken from this slash-normalised copy.
                    // The archive is looked up by the untouched FullName.
                    var entryName = entry.FullName.Replace('\\', '/');
                    // This is the index of the slash that starts "/messages/". For
                    // "mail/Inbox/Sub/messages/1.eml" it is 14.
                    var messagesMarkerIndex = entryName.IndexOf("/messages/", StringComparison.OrdinalIgnoreCase);
                    // An index of 5 or less leaves no folder between "mail/" and "/messages/". An
                    // example is "mail//messages/x.eml", and such entries are skipped.
                    if (messagesMarkerIndex <= "mail/".Length)
                    {
                        continue;
                    }
                    // Takes the text between the prefix and the marker. With index 14 this is
                    // Substring(5, 9) = "Inbox/Sub". Stray slashes at either end are trimmed.
                    var folderPath = entryName.Substring("mail/".Length, messagesMarkerIndex - "mail/".Length).Trim('/');
                    try
                    {
                        using (var messageStream = entry.Open())
                        {
                            // Parses the whole MIME message from the entry stream. Only header
                            // fields are copied out below.
                            var message = MimeMessage.Load(messageStream);
                            // MimeKit reports a missing or unreadable Date header as
                            // DateTimeOffset.MinValue. In that case the ZIP entry's own timestamp
                            // is used, so sorting by date still gives a sensible order.
                            var dateTime = message.Date == DateTimeOffset.MinValue ? entry.LastWriteTime.LocalDateTime : message.Date.LocalDateTime;
                            // The archive-level fields are filled in from the ZIP entry, the type
                            // label comes from resources and the method text is fixed as
                            // "Deflate". Only the Email* properties set below feed the thread
                            // builder.
                            messages.Add(new ArcEntry(
                                null,
                                Path.GetFileName(entryName),
                                folderPath,
                                entry.CompressedLength,
                                $"{entry.CompressedLength:N0} bytes",
                                entry.Length,
                                $"{entry.Length:N0} bytes",
                                0d,
                                string.Empty,
                                dateTime,
                                dateTime.ToString("g"),
                                string.Empty,
                                StringUtils.GetResString("mailboxEmailMessageFileType"),
                                false,
                                false,
                                "Deflate",
                                false,
                                string.Empty,
                                string.Empty,
                                entryName,
                                string.Empty,
                                1f,
                                "",
                                "",
                                0,
                                0,
                                0,
                                "",
                                "",
                                0)
                            {
                                EmailSubject = string.IsNullOrWhiteSpace(message.Subject) ? StringUtils.GetResString("mailboxNoSubject") : message.Subject,
                                EmailFrom = message.From?.ToString() ?? string.Empty,
                                EmailTo = message.To?.ToString() ?? string.Empty,
                                EmailMessageId = message.MessageId ?? string.Empty,
                                EmailInReplyTo = message.InReplyTo ?? string.Empty,
                                EmailReferences = string.Join(" ", message.References)
                            });
                        }
                    }
                    catch
                    {
                    }
                }
                // Returning inside the using blocks disposes both the archive and its file stream
                // once the list is built.
                return messages;
            }
        }

        /// <summary>
        /// Returns the root nodes of a forest holding every message linked to the selected one
        /// through reply headers, directly or by a chain. An empty list comes back when the
        /// selected entry has no usable Message-ID. All ID comparisons ignore case.
        /// </summary>
        private List<TreeViewNode> BuildEmailThreadTree(ArcEntry selected, IEnumerable<ArcEntry> archiveMessages)
        {
            // IDs are compared without angle brackets, so "<a@x>" and "a@x" match.
            var selectedId = NormalizeEmailMessageId(selected?.EmailMessageId);
            if (string.IsNullOrWhiteSpace(selectedId))
            {
                return new List<TreeViewNode>();
            }

            // Directories and null items can't be messages, so they are dropped before indexing.
            var candidates = archiveMessages.Where(entry => entry != null && !entry.IsDirectory).ToList();
            // Maps each normalised ID to an entry. When several entries share an ID, only the
            // first one in input order is kept.
            var entriesById = candidates
                .Select(entry => new { Id = NormalizeEmailMessageId(entry.EmailMessageId), Entry = entry })
                .Where(item => !string.IsNullOrWhiteSpace(item.Id))
                .GroupBy(item => item.Id, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(group => group.Key, group => group.First().Entry, StringComparer.OrdinalIgnoreCase);

            // The selected message may not be in the list that was passed in. Adding it here
            // guarantees that the search start and the final tree contain it.
            if (!entriesById.ContainsKey(selectedId))
            {
                entriesById[selectedId] = selected;
            }

            // parentsById holds each message's known ancestors in priority order. childrenById is
            // the reverse index, and the search below needs it to walk down as well as up.
            var parentsById = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            var childrenById = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);

            foreach (var item in entriesById)
            {
                // Only ancestors present in this set are kept, and a message naming itself is
                // ignored. The first item of this list is the preferred tree parent chosen later.
                var parents = GetEmailParentIds(item.Value)
                    .Where(parentId => entriesById.ContainsKey(parentId) && !string.Equals(parentId, item.Key, StringComparison.OrdinalIgnoreCase))
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .ToList();
                parentsById[item.Key] = parents;

                foreach (var parentId in parents)
                {
                    if (!childrenById.TryGetValue(parentId, out var children))
                    {
                        children = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        childrenById[parentId] = children;
                    }
                    children.Add(item.Key);
                }
            }

            // A breadth-first search over both directions collects the whole connected group. For
            // example, if B replies to A and C replies to A, then selecting C reaches A and then
            // B. thread.Add returning false stops revisits, so the loop ends even on cyclic
            // headers.
            var thread = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var queue = new Queue<string>();
            thread.Add(selectedId);
            queue.Enqueue(selectedId);

            while (queue.Count > 0)
            {
                var currentId = queue.Dequeue();
                if (parentsById.TryGetValue(currentId, out var parents))
                {
                    foreach (var parentId in parents)
                    {
                        if (thread.Add(parentId))
                        {
                            queue.Enqueue(parentId);
                        }
                    }
                }
                if (childrenById.TryGetValue(currentId, out var children))
                {
                    foreach (var childId in children)
                    {
                        if (thread.Add(childId))
                        {
                            queue.Enqueue(childId);
                        }
                    }
                }
            }

            // Every node starts expanded so the full thread is visible. Each node wraps its
            // ArcEntry in an EmailThreadNode, which the root sort below casts back to read the
            // date.
            var nodesById = thread
                .Where(entriesById.ContainsKey)
                .ToDictionary(id => id, id => new TreeViewNode
                {
                    Content = new EmailThreadNode(entriesById[id]),
                    IsExpanded = true
                }, StringComparer.OrdinalIgnoreCase);
            // Each message gets at most one tree parent. A message with several parents is
            // attached under only the first one that passes the cycle check.
            var treeParentById = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            foreach (var id in nodesById.Keys)
            {
                // Candidates are tried in GetEmailParentIds order, In-Reply-To first and then the
                // nearest reference. The check uses only links already accepted, so the result
                // depends on the order in which nodes are visited.
                var parentId = parentsById.TryGetValue(id, out var parents)
                    ? parents.FirstOrDefault(parent => nodesById.ContainsKey(parent) && !WouldCreateEmailThreadCycle(id, parent, treeParentById))
                    : null;
                if (!string.IsNullOrWhiteSpace(parentId))
                {
                    treeParentById[id] = parentId;
                }
            }

            // Links are applied only after all choices are made, so no node's Children list is
            // touched while parents are still being chosen.
            foreach (var link in treeParentById)
            {
                nodesById[link.Value].Children.Add(nodesById[link.Key]);
            }

            // Nodes without a tree parent become roots and are ordered oldest first by
            // FileDateTime. If a cycle check rejected every parent of a message, that message
            // becomes a separate root.
            return nodesById
                .Where(item => !treeParentById.ContainsKey(item.Key))
                .OrderBy(item => ((EmailThreadNode)item.Value.Content).Entry.FileDateTime)
                .Select(item => item.Value)
                .ToList();
        }

        /// <summary>
        /// Walks up from the proposed parent through the links already accepted. If the walk
        /// reaches the child, the link would close a loop. For example, with B→A recorded,
        /// proposing B as A's parent walks B, then A, which equals the child, so the result is
        /// true.
        /// </summary>
        private static bool WouldCreateEmailThreadCycle(string childId, string parentId, Dictionary<string, string> treeParentById)
        {
            var current = parentId;
            while (!string.IsNullOrWhiteSpace(current))
            {
                if (string.Equals(current, childId, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                // TryGetValue overwrites current. A miss sets it to null and ends the walk with
                // false.
                if (!treeParentById.TryGetValue(current, out current))
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns ancestor IDs, nearest first, with duplicates removed. The list starts with
        /// In-Reply-To, followed by References in reverse, because that header lists the oldest
        /// ancestor first.
        /// </summary>
        private static List<string> GetEmailParentIds(ArcEntry entry)
        {
            var ids = new List<string>();
            AddEmailMessageId(ids, entry?.EmailInReplyTo);

            var references = ExtractEmailMessageIds(entry?.EmailReferences);
            references.Reverse();
            foreach (var reference in references)
            {
                AddEmailMessageId(ids, reference);
            }
            return ids;
        }

        /// <summary>
        /// The pattern takes either a whole bracketed token or any run of non-space characters. For
        /// "&lt;a@x&gt; &lt;b@y&gt;" this yields "a@x" and "b@y". An ID that appears twice is kept
        /// once, at its first position.
        /// </summary>
        private static List<string> ExtractEmailMessageIds(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return new List<string>();
            }
            return Regex.Matches(value, "<[^>]+>|[^\\s]+")
                .Cast<Match>()
                .Select(match => NormalizeEmailMessageId(match.Value))
                .Where(id => !string.IsNullOrWhiteSpace(id))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// Keeps ids free of blanks and of case-insensitive duplicates, so the priority order set
        /// by the first occurrence is kept.
        /// </summary>
        private static void AddEmailMessageId(List<string> ids, string value)
        {
            var messageId = NormalizeEmailMessageId(value);
            if (!string.IsNullOrWhiteSpace(messageId) && !ids.Contains(messageId, StringComparer.OrdinalIgnoreCase))
            {
                ids.Add(messageId);
            }
        }

        /// <summary>
        /// Strips whitespace and every leading or trailing angle bracket. " &lt;id@h&gt; " becomes
        /// "id@h". Null or blank input gives an empty string, which callers treat as "no ID".
        /// </summary>
        private static string NormalizeEmailMessageId(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }
            return value.Trim().Trim(new[] { '<', '>' }).Trim();
        }

        /// <summary>
        /// Rebuilds the shared import list from the selected rows. It adds a path only when a file
        /// really exists there, so a row that cannot be located is left out.
        /// </summary>
        private async Task MultiOpenCopy()
        {
            // The list is cleared first, so nothing from an earlier call is carried over.
            Helpers.mSingleton.mImportList.Clear();
            var sElements = lv1.SelectedItems;
            foreach (Models.ArcEntry selectedItem in sElements)
            {
                String tmpfilename = await ExtractFileToTemp(selectedItem.Filename);
                if (!string.IsNullOrEmpty(tmpfilename) && File.Exists(tmpfilename))
                {
                    Helpers.mSingleton.mImportList.Add(tmpfilename);
                }
                else
                {
                    // If extraction gives no file, the session folder is tried with the entry's
                    // stored name.
                    tmpfilename = Path.Combine(CurrentSession, selectedItem.Filename);
                    if (File.Exists(tmpfilename))
                    {
                        Helpers.mSingleton.mImportList.Add(tmpfilename);
                    }
                    else
                    {
                        // try to find a file with truncated filename:
                        string tmpPath = Path.GetDirectoryName(tmpfilename);
                        // A "~" in the name suggests an 8.3-style short name. The path is rebuilt
                        // from the text after the last backslash of Filename, in the same
                        // directory.
                        if (Path.GetFileName(tmpfilename).Contains("~"))
                        {
                            // attempt to find file without 8.3 short filename:
                            tmpfilename = tmpPath + "\\" + selectedItem.Filename.Substring(selectedItem.Filename.LastIndexOf("\\") + 1);
                        }
                        if (File.Exists(tmpfilename))
                        {
                            Helpers.mSingleton.mImportList.Add(tmpfilename);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the entry in Notepad and waits for it to close. If the file's fingerprint has
        /// changed by then, the file is marked modified and the archive update flow starts. Any
        /// failure while starting or waiting is swallowed.
        /// </summary>
        private async void mnuPreviewNotepad_Click(object sender, RoutedEventArgs e)
        {
            var entry = lv1.SelectedItem as Models.ArcEntry;
            string entryPath = string.IsNullOrWhiteSpace(entry.FileFullFileName) ? entry.Filename : entry.FileFullFileName;
            var extractedPath = await ExtractFileToTemp(entryPath);
            // A failed extraction falls back to a copy already in the session folder. If neither
            // exists, nothing happens.
            string fPath = File.Exists(extractedPath)
                ? extractedPath
                : Path.Combine(CurrentSession, entry.Filename);
            if (!File.Exists(fPath))
            {
                return;
            }
            // The fingerprint must be taken before Notepad starts, because it is the baseline for
            // the change check after exit.
            string fileFingerprint = await GetPreviewFingerprintAsync(entry, fPath);
            TrackTemporaryExtractedFile(fPath, fileFingerprint, entryPath);
            var startInfo = new ProcessStartInfo
            {
                Arguments = fPath,
                FileName = "notepad.exe",
                UseShellExecute = true
            };
            try
            {
                using (var process = System.Diagnostics.Process.Start(startInfo))
                {
                    if (process != null)
                    {
                        // Waiting on a thread-pool thread keeps the UI thread free while Notepad
                        // is open.
                        await Task.Run(() => process.WaitForExit());
                        if (await IsTemporaryFileModifiedAsync(fPath, fileFingerprint))
                        {
                            tmpExtractedFilesModified.Add(fPath);
                            await SaveTemporaryFileAndUpdateArchiveAsync(fPath);
                        }
                    }
                }
            }

            catch (Exception)
            {
             
            }

        }

        private async void mnuPreviewText_Click(object sender, RoutedEventArgs e)
        {
            var entry = lv1.SelectedItem as Models.ArcEntry;
            await OpenTextPreviewAsync(entry);
        }

        /// <summary>
        /// Directories and null selections are ignored. A missing file and an exception during load
        /// each show their own error info bar instead of throwing.
        /// </summary>
        private async Task OpenTextPreviewAsync(ArcEntry entry)
        {
            if (entry == null || entry.IsDirectory)
            {
                return;
            }

            try
            {
                string selectedFullPath = await ExtractSelectedEntryForPreviewAsync(entry);
                if (string.IsNullOrWhiteSpace(selectedFullPath) || !File.Exists(selectedFullPath))
                {
                    ShowInfoBar(StringUtils.GetResString("localizedMessageF23CEC729757"), StringUtils.GetResString("localizedMessage2C9A6A76513A"), InfoBarSeverity.Error);
                    return;
                }

                // The window is owned by mWindow. It is activated both before and after
                // LoadFileAsync.
                var viewer = new TextPreview(mWindow);
                viewer.ActivateOwned();
                await viewer.LoadFileAsync(selectedFullPath, entry.Filename);
                viewer.ActivateOwned();
            }
            catch (Exception)
            {
                ShowInfoBar(StringUtils.GetResString("localizedMessageF23CEC729757"), StringUtils.GetResString("localizedMessageB420FC24657C"), InfoBarSeverity.Error);
            }
        }

        /// <summary>
        /// Works out the local path to preview and records it for change tracking. It tries the
        /// temp extraction first, then the session folder under the mapped local name, and then the
        /// session folder under the plain file name. The path is returned even when none of these
        /// exists, so callers must check File.Exists.
        /// </summary>
        private async Task<string> ExtractSelectedEntryForPreviewAsync(PridaRo.Models.ArcEntry entry)
        {
            string entryPath = string.IsNullOrWhiteSpace(entry.FileFullFileName) ? entry.Filename : entry.FileFullFileName;
            string extractedPath = await ExtractFileToTemp(entryPath);
            string localFilename = entry.Filename;
            if (IsObfuscationActive && mDeobfuscationList != null)
            {
                // When the flag is set and the list is loaded, the first key that
                // IniRetrieveKeyByValue returns for this name from DeObFile, cut to its file name,
                // becomes the name used for the session-folder fallback.
                var obfuscatedKeys = GFileUtils.IniRetrieveKeyByValue(DeObFile, localFilename, true);
                if (obfuscatedKeys != null && obfuscatedKeys.Count > 0)
                {
                    localFilename = Path.GetFileName(obfuscatedKeys[0]);
                }
            }

            if (string.IsNullOrWhiteSpace(extractedPath) || !File.Exists(extractedPath))
            {
                extractedPath = Path.Combine(CurrentSession, localFilename);
                if (!File.Exists(extractedPath))
                {
                    extractedPath = Path.Combine(CurrentSession, Path.GetFileName(entryPath));
                }
            }

            // Only an existing file is fingerprinted and tracked. A missing path is returned
            // without being recorded.
            if (File.Exists(extractedPath))
            {
                string fileFingerprint = await GetPreviewFingerprintAsync(entry, extractedPath);
                TrackTemporaryExtractedFile(extractedPath, fileFingerprint, entryPath);
            }
            return extractedPath;
        }

        /// <summary>
        /// Starts the preview without awaiting it. The handler returns at once while
        /// _DoPreviewDefault keeps running.
        /// </summary>
        private async void mnuPreviewDefault_Click(object sender, RoutedEventArgs e)
        {
            _DoPreviewDefault();
        }

        /// <summary>
        /// Opens the entry with the shell's default app, waits for that process to exit, and writes
        /// the file back if its fingerprint changed. It uses the same extract-or-session fallback
        /// as the Notepad path, but reports a missing file with an info bar.
        /// </summary>
        private async void _DoPreviewDefault()
        {
            var entry = lv1.SelectedItem as Models.ArcEntry;
            string entryPath = string.IsNullOrWhiteSpace(entry.FileFullFileName) ? entry.Filename : entry.FileFullFileName;
            var fName = await ExtractFileToTemp(entryPath);
            string fPath = File.Exists(fName)
                ? fName
                : Path.Combine(CurrentSession, entry.Filename);
            if (!File.Exists(fPath))
            {
                ShowInfoBar(StringUtils.GetResString("localizedMessageF23CEC729757"), StringUtils.GetResString("localizedMessage8A6ADB400812"), InfoBarSeverity.Error);
                return;
            }
            string fileFingerprint = await GetPreviewFingerprintAsync(entry, fPath);
            TrackTemporaryExtractedFile(fPath, fileFingerprint, entryPath);
            System.Diagnostics.Process process;
            try
            {
                // With UseShellExecute the file's associated program is started.
                process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(fPath)
                {
                    FileName = fPath,
                    UseShellExecute = true
                });
            }
            catch (Exception)
            {
                process = null;
            }
            // Process.Start returns null when no new process is started. That case, like an
            // exception, shows an error and skips the change check.
            if (process == null)
            {
                ShowInfoBar(StringUtils.GetResString("localizedMessageF23CEC729757"), StringUtils.GetResString("localizedMessage534B622A3F72"), InfoBarSeverity.Error);
                return;
            }
            await Task.Run(() => process.WaitForExit());
            if (await IsTemporaryFileModifiedAsync(fPath, fileFingerprint))
            {
                tmpExtractedFilesModified.Add(fPath);
                await SaveTemporaryFileAndUpdateArchiveAsync(fPath);
            }
        }

        /// <summary>
        /// The archive entry name is the one recorded when the temp file was extracted, else the
        /// temp file's name. Archives that are not ZIP or SQX get a warning and no prompt.
        /// </summary>
        private async Task PromptTemporaryPreviewUpdateAsync(string temporaryPath)
        {
            string archiveEntryName = tmpExtractedArchiveEntries != null && tmpExtractedArchiveEntries.TryGetValue(temporaryPath, out string trackedEntryName)
                ? trackedEntryName : Path.GetFileName(temporaryPath);
            // This check comes before the prompt, so the user is not asked to confirm an update
            // that cannot be done.
            if (!CanUpdateTemporaryFilesInActiveArchive())
            {
                ShowInfoBar(StringUtils.GetResString("updateFilesTitle"), StringUtils.GetResString("updateFilesLimitedSupport"), InfoBarSeverity.Warning);
                return;
            }

            // Anything other than the primary button counts as declining, and the failure info bar
            // is shown for this entry.
            var result = await ShowMessage(StringUtils.GetResString("updateFilesTitle"), StringUtils.GetResString("temporaryArchiveUpdatePromptMessage"), UtilsCommon.MsgType.confirm);
            if (result != ContentDialogResult.Primary)
            {
                ShowTemporaryArchiveUpdateInfoBar(archiveEntryName, false);
                return;
            }
            // A null status shows the progress info bar before the blocking state is entered.
            ShowTemporaryArchiveUpdateInfoBar(archiveEntryName, null);
            // Begin is matched by End in the finally block, so add and extract are restored even
            // if the update or the nested sync throws.
            BeginTemporaryArchiveUpdateOperation();
            try
            {
                // The archive rewrite runs on the thread pool.
                // SynchronizeNestedArchiveAfterMutationAsync runs only after it finishes without
                // throwing.
                await Task.Run(() => UpdateFileInActiveArchive(archiveEntryName, temporaryPath));
                await SynchronizeNestedArchiveAfterMutationAsync();
                ShowTemporaryArchiveUpdateInfoBar(archiveEntryName, true);
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Temporary archive update failed for '{archiveEntryName}': {ex}");
                ShowTemporaryArchiveUpdateInfoBar(archiveEntryName, false, ex.Message);
            }
            finally
            {
                EndTemporaryArchiveUpdateOperation();
            }
        }

        /// <summary>
        /// The nullable flag picks one of three bars: true for success, false for an error and null
        /// for progress. A blank name is shown as the generic singular "file" label.
        /// </summary>
        private void ShowTemporaryArchiveUpdateInfoBar(string archiveEntryName, bool? succeeded, string errorMessage = "")
        {
            string displayName = string.IsNullOrWhiteSpace(archiveEntryName)
                ? StringUtils.GetResString("commonFileSingular")
                : archiveEntryName;
            if (succeeded == true)
            {
                mWindow?.ShowOperationInfoBar(StringUtils.GetResString("temporaryArchiveUpdateSuccessTitle"), string.Format(StringUtils.GetResString("temporaryArchiveUpdateSuccessMessage"), displayName), InfoBarSeverity.Success, true, true);
            }
            else if (succeeded == false)
            {
                string message = string.Format(StringUtils.GetResString("temporaryArchiveUpdateErrorMessage"), displayName);
                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    // The exception text is added to the localised error message, separated by a
                    // space.
                    message += $" {errorMessage}";
                }
                mWindow?.ShowOperationInfoBar(StringUtils.GetResString("temporaryArchiveUpdateErrorTitle"), message, InfoBarSeverity.Error, true, true);
            }
            else
            {
                mWindow?.ShowOperationInfoBar(StringUtils.GetResString("temporaryArchiveUpdateProgressTitle"), string.Format(StringUtils.GetResString("temporaryArchiveUpdateProgressMessage"), displayName), InfoBarSeverity.Informational, false, false);
            }
        }

        /// <summary>
        /// Converts a count into the display label and reuses the name-based overload. A count of 1
        /// gives the singular label, and any other value fills the multiple-files format, for
        /// example 3 gives that format with 3.
        /// </summary>
        private void ShowTemporaryArchiveUpdateInfoBar(int fileCount, bool? succeeded, string errorMessage = "")
        {
            string displayCount = fileCount == 1
                ? StringUtils.GetResString("commonFileSingular")
                : string.Format(StringUtils.GetResString("temporaryArchiveUpdateMultipleFilesLabel"), fileCount);
            ShowTemporaryArchiveUpdateInfoBar(displayCount, succeeded, errorMessage);
        }

        /// <summary>
        /// Only the outermost call saves CanAdd and CanExtract, turns both off and shows the
        /// overlay. Nested calls just raise the depth. MainWindow.BeginArchiveOperation is called
        /// on every entry, so every call needs its own End.
        /// </summary>
        private void BeginTemporaryArchiveUpdateOperation()
        {
            if (temporaryArchiveUpdateBlockDepth++ == 0)
            {
                temporaryArchiveUpdatePreviousCanAdd = CanAdd;
                temporaryArchiveUpdatePreviousCanExtract = CanExtract;
                CanAdd = false;
                CanExtract = false;
                SetDragPrefetchOverlay(true, StringUtils.GetResString("temporaryArchiveUpdateProgressTitle"));
                mWindow?.ToggleActionButtons();
            }

            MainWindow.BeginArchiveOperation();
        }

        /// <summary>
        /// Calls MainWindow.EndArchiveOperation on every call, matching each Begin. The saved flags
        /// are restored only when the depth returns to zero. For example, after two Begins the
        /// first End leaves depth 1 and returns, and the second End restores the state. An End with
        /// no matching Begin resets the depth to 0 and restores nothing.
        /// </summary>
        private void EndTemporaryArchiveUpdateOperation()
        {
            MainWindow.EndArchiveOperation();
            if (temporaryArchiveUpdateBlockDepth <= 0)
            {
                temporaryArchiveUpdateBlockDepth = 0;
                return;
            }

            temporaryArchiveUpdateBlockDepth--;
            if (temporaryArchiveUpdateBlockDepth > 0)
            {
                return;
            }

            CanAdd = temporaryArchiveUpdatePreviousCanAdd;
            CanExtract = temporaryArchiveUpdatePreviousCanExtract;
            SetDragPrefetchOverlay(false, null);
            mWindow?.ToggleActionButtons();
        }

        /// <summary>
        /// Shows the prefetch overlay while the entry is extracted to temp and hides it in finally,
        /// even if extraction throws. A null entry returns null without showing the overlay.
        /// FileFullFileName is used unless it is null.
        /// </summary>
        private async Task<string> ExtractNestedArchiveWithProgressAsync(ArcEntry entry)
        {
            if (entry == null)
            {
                return null;
            }

            SetDragPrefetchOverlay(true);
            try
            {
                return await ExtractFileToTemp(entry.FileFullFileName ?? entry.Filename);
            }
            finally
            {
                SetDragPrefetchOverlay(false);
            }
        }

        /// <summary>
        /// Uses the CRC32 of the file's contents. A blank path or a missing file gives an empty
        /// string instead of an error.
        /// </summary>
        private static async Task<string> GetTemporaryFileFingerprintAsync(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
            {
                return string.Empty;
            }
            return await PridaRo.Utils.CryptoUtils.CRC32Hash(filePath);
        }

        /// <summary>
        /// For an SQX archive that has a stored CRC32 for the entry, that stored value is the
        /// baseline, so no hash of the extracted file is computed. For every other case the temp
        /// file is hashed.
        /// </summary>
        private async Task<string> GetPreviewFingerprintAsync(PridaRo.Models.ArcEntry entry, string temporaryPath)
        {
            if (IsActiveSqxArchive() && !string.IsNullOrWhiteSpace(entry?.FileCRC32))
            {
                return entry.FileCRC32;
            }
            return await GetTemporaryFileFingerprintAsync(temporaryPath);
        }

        /// <summary>
        /// A file that no longer exists counts as unmodified. Otherwise a fresh CRC is compared
        /// with the baseline, ignoring case, and a null baseline is treated as empty.
        /// </summary>
        private static async Task<bool> IsTemporaryFileModifiedAsync(string filePath, string originalFingerprint)
        {
            if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
            {
                return false;
            }
            var currentFingerprint = await GetTemporaryFileFingerprintAsync(filePath);
            return !string.Equals(currentFingerprint, originalFingerprint ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }

        private bool CanUpdateTemporaryFilesInActiveArchive()
        {
            return UsingZip || IsActiveSqxArchive();
        }

        private bool IsActiveSqxArchive()
        {
            return ActiveFile != null && GFileUtils.IsSqxType(Path.GetExtension(ActiveFile.Path ?? string.Empty));
        }

        /// <summary>
        /// Wraps a single file into the batch form so that single-file and multi-file updates take
        /// the same route.
        /// </summary>
        private void UpdateFileInActiveArchive(string archiveEntryName, string updatedFilePath)
        {
            UpdateFilesInActiveArchive(new[] { new ModifiedTemporaryFile(updatedFilePath, archiveEntryName) });
        }

        /// <summary>
        /// Picks the writer from the active archive type, trying ZIP first and then SQX. For any
        /// other type it only reports an error. The report is queued on the dispatcher because this
        /// method runs from Task.Run and must not touch UI directly.
        /// </summary>
        private void UpdateFilesInActiveArchive(IEnumerable<ModifiedTemporaryFile> updatedFiles)
        {
            if (UsingZip)
            {
                UpdateFilesInZip(ActiveFile.Path, updatedFiles);
                return;
            }
            if (IsActiveSqxArchive())
            {
                UpdateFilesInSqx(ActiveFile.Path, updatedFiles);
                return;
            }
            DispatcherQueue.TryEnqueue(() => 
            { ShowInfoBar(StringUtils.GetResString("applicationUnexpectedErrorTitle"), StringUtils.GetResString("mnuRenameUnsupportedArchiveMessage"), InfoBarSeverity.Error); });
        }

        /// <summary>
        /// Sends one replacement through the batch ZIP writer.
        /// </summary>
        private static void UpdateFileInZip(string originalZipPath, string fileNameInZip, string updatedFilePath, string outputZipPath)
        {
            UpdateFilesInZip(originalZipPath, new[] { new ModifiedTemporaryFile(updatedFilePath, fileNameInZip) });
        }

        /// <summary>
        /// Replaces each named entry in the ZIP with its temp file and saves the archive in place
        /// through Ionic.Zip.
        /// </summary>
        private static void UpdateFilesInZip(string originalZipPath, IEnumerable<ModifiedTemporaryFile> updatedFiles)
        {
            // When one entry name appears more than once, compared without case, only the last
            // item is written. For example, with "a.txt" and then "A.TXT", only the second file's
            // contents are stored.
            var filesToUpdate = updatedFiles
                .GroupBy(file => file.ArchiveEntryName, StringComparer.OrdinalIgnoreCase)
                .Select(group => group.Last())
                .ToList();

            // Save via a temp file so Ionic only reads from the source while writing.
            // Saving directly to the same path would overwrite the source mid-enumeration.
            using (Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(originalZipPath))
            {
                // CreateDirectory does nothing if the folder already exists. The folder must exist
                // before Save writes its temporary output there.
                var tempFolder = PridaRo.Utils.FileUtils.GetZGTempFolder();
                Directory.CreateDirectory(tempFolder);
                zip.TempFileFolder = tempFolder;

                foreach (var file in filesToUpdate)
                {
                    // ZIP entry names use forward slashes, so a name like "dir\file.txt" becomes
                    // "dir/file.txt" before the lookup.
                    var entryName = file.ArchiveEntryName.Replace(Path.DirectorySeparatorChar, '/');
                    var existing = zip[entryName];
                    if (existing != null)
                    {
                        // The old entry is removed first, so AddFile does not clash with an
                        // existing entry of the same name.
                        zip.RemoveEntry(existing);
                    }

                    // Passing "" as the directory places the file at the root. The FileName
                    // assignment below then moves it to the original entry path and name.
                    var added = zip.AddFile(file.TemporaryPath, "");
                    added.FileName = entryName;
                    // The entry gets the current local time instead of the temp file's timestamp.
                    added.LastModified = DateTime.Now;
                }
                // Nothing reaches disk until Save. If any earlier step throws, the archive file is
                // left as it was.
                zip.Save();
            }
        }
    }
}
