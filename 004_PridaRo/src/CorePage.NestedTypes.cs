/*
 * Supplies the helper types and small members that CorePage uses while browsing archives. A
 * breadcrumb path provider takes a flat list of slash-separated archive paths, builds
 * parent-to-children sets and prefix suggestions from them, and then answers the breadcrumb bar's
 * requests from memory. Template selectors pick a tree item template from the node's depth. Small
 * value and result types carry nested archive scan data, ZIP password answers and ZIP test or
 * repair outcomes. The SHA-256 and window-restore methods pass the active file's path to
 * GetFileSha256, or queue the main window's restore on its dispatcher, and static fields keep
 * overwrite and password choices shared across pages and calls.
 */
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.Deployment.Compression.Cab;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using SevenZip;
using PridaRo.Dialogs;
using PridaRo.Models;
using PridaRo.Utils;
using Vanara.PInvoke;

namespace PridaRo
{
    public sealed partial class CorePage : Page
    {
        /// <summary>
        /// A count of 1 with a maximum of 1 admits a single holder at a time, and the static field
        /// makes that one gate shared by every CorePage instance.
        /// </summary>
        private static readonly SemaphoreSlim initialArchiveLoadGate = new SemaphoreSlim(1, 1);

        #region Nested helper

        /// <summary>
        /// Children are keyed case-insensitively and kept sorted, so "Docs" and "docs" resolve to
        /// the same child and enumeration is alphabetical regardless of case.
        /// </summary>
        private sealed class ArchiveFolderTreeNode
        {
            public string Name { get; set; }
            public SortedDictionary<string, ArchiveFolderTreeNode> Children { get; } =
                new SortedDictionary<string, ArchiveFolderTreeNode>(StringComparer.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Everything is built once in the constructor, so both async interface methods return
        /// already-completed tasks and ignore their cancellation tokens.
        /// </summary>
        private sealed class ArchiveBreadcrumbPathProvider : BetterBreadcrumbBar.Control.IPathProvider
        {
            private readonly string rootName;
            /// <summary>
            /// Maps a parent path ("" for the root) to the names of its direct children; every
            /// added folder gets an entry even when empty, so ContainsKey also answers whether a
            /// path is a known folder.
            /// </summary>
            private readonly Dictionary<string, SortedSet<string>> childrenByParent =
                new Dictionary<string, SortedSet<string>>(StringComparer.OrdinalIgnoreCase);
            /// <summary>
            /// Holds every prefix of every added path, so adding "a/b/c" stores "a", "a/b" and
            /// "a/b/c".
            /// </summary>
            private readonly SortedSet<string> suggestions =
                new SortedSet<string>(StringComparer.OrdinalIgnoreCase);

            public ArchiveBreadcrumbPathProvider(IEnumerable<string> paths, string rootName)
            {
                // A null, empty or whitespace root name falls back to "Home".
                this.rootName = string.IsNullOrWhiteSpace(rootName) ? "Home" : rootName;
                // The root entry exists even with no paths, so ResolvePath keeps "" as the root
                // instead of treating it as unknown.
                childrenByParent[string.Empty] = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);

                // A null path list is treated as empty, leaving just the root.
                foreach (string path in paths ?? Enumerable.Empty<string>())
                {
                    AddPath(path);
                }
            }

            public Task<IEnumerable<BetterBreadcrumbBar.Control.PathNode>> GetChildrenAsync(
                BetterBreadcrumbBar.Control.PathNode node,
                CancellationToken cancellationToken)
            {
                // A null node yields a null FullPath, which normalizes to "" and so lists the
                // root's children.
                string parentPath = ResolvePath(node?.FullPath);
                return Task.FromResult(GetChildren(parentPath));
            }

            public Task<IEnumerable<string>> GetSuggestionsAsync(
                string partialPath,
                CancellationToken cancellationToken)
            {
                string normalized = ResolvePath(partialPath);
                // Matching is a case-insensitive prefix test, so an empty partial path returns
                // every suggestion; the query is lazy and is evaluated against the set when
                // enumerated.
                return Task.FromResult(suggestions.Where(path => path.StartsWith(normalized, StringComparison.OrdinalIgnoreCase)));
            }

            public List<BetterBreadcrumbBar.Control.PathNode> BuildPathNodes(string path)
            {
                // The root node always comes first, with an empty full path.
                var nodes = new List<BetterBreadcrumbBar.Control.PathNode>
                {
                    CreateNode(rootName, string.Empty, isRoot: true)
                };

                string normalized = ResolvePath(path);
                if (string.IsNullOrEmpty(normalized))
                {
                    return nodes;
                }

                string currentPath = string.Empty;
                // Example: for "Home/a/b" with no archive folder named "Home", ResolvePath gives
                // "a/b" and the result is the root, then "a" with path "a", then "b" with path
                // "a/b".
                foreach (string part in normalized.Split('/', StringSplitOptions.RemoveEmptyEntries))
                {
                    currentPath = string.IsNullOrEmpty(currentPath) ? part : currentPath + "/" + part;
                    nodes.Add(CreateNode(part, currentPath));
                }

                return nodes;
            }

            private void AddPath(string path)
            {
                // Only separators are normalized here and the "Home/" prefix is kept, so an
                // archive folder actually named Home is stored under that name.
                string normalized = NormalizeSeparators(path);
                if (string.IsNullOrEmpty(normalized))
                {
                    return;
                }

                string parent = string.Empty;
                string currentPath = string.Empty;
                // RemoveEmptyEntries collapses doubled separators, so "a//b" yields the parts "a"
                // and "b".
                foreach (string part in normalized.Split('/', StringSplitOptions.RemoveEmptyEntries))
                {
                    currentPath = string.IsNullOrEmpty(currentPath) ? part : currentPath + "/" + part;
                    suggestions.Add(currentPath);

                    if (!childrenByParent.TryGetValue(parent, out SortedSet<string> children))
                    {
                        children = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
                        childrenByParent[parent] = children;
                    }
                    children.Add(part);

                    // Gives the leaf its own empty set so it counts as a known folder and later
                    // children can attach to it.
                    if (!childrenByParent.ContainsKey(currentPath))
                    {
                        childrenByParent[currentPath] = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
                    }

                    parent = currentPath;
                }
            }

            private IEnumerable<BetterBreadcrumbBar.Control.PathNode> GetChildren(string parentPath)
            {
                if (!childrenByParent.TryGetValue(parentPath, out SortedSet<string> children))
                {
                    return Enumerable.Empty<BetterBreadcrumbBar.Control.PathNode>();
                }

                return children
                    .Select(child =>
                    {
                        // Children of the root get no leading slash, so their paths match the keys
                        // used in childrenByParent.
                        string childPath = string.IsNullOrEmpty(parentPath) ? child : parentPath + "/" + child;
                        return CreateNode(child, childPath);
                    })
                    .ToList();
            }

            /// <summary>
            /// Fills in only one level of children from childrenByParent, so the breadcrumb can
            /// show a node's direct subfolders without building the whole tree.
            /// </summary>
            private BetterBreadcrumbBar.Control.PathNode CreateNode(string name, string fullPath, bool isRoot = false)
            {
                var node = new BetterBreadcrumbBar.Control.PathNode
                {
                    Name = name,
                    FullPath = fullPath,
                    IsRoot = isRoot
                };

                if (!childrenByParent.TryGetValue(fullPath, out SortedSet<string> children))
                {
                    return node;
                }

                foreach (string child in children)
                {
                    // Trim removes the leading slash that an empty root path would produce,
                    // turning "/x" into "x".
                    string childPath = (fullPath + "/" + child).Trim('/');
                    node.Children.Add(new BetterBreadcrumbBar.Control.PathNode
                    {
                        Name = child,
                        FullPath = childPath
                    });
                }

                return node;
            }

            private static string NormalizePath(string path)
            {
                string normalized = NormalizeSeparators(path);
                // Strips the literal prefix "Home/" case-insensitively, not the configured root
                // name, and a bare "Home" without a slash is left unchanged.
                if (normalized.StartsWith("Home/", StringComparison.OrdinalIgnoreCase))
                {
                    normalized = normalized.Substring("Home/".Length);
                }

                return normalized;
            }

            private static string NormalizeSeparators(string path)
            {
                return string.IsNullOrWhiteSpace(path) ? string.Empty : path.Replace('\\', '/').Trim('/');
            }

            private string ResolvePath(string path)
            {
                string normalized = NormalizeSeparators(path);
                // A path that is itself a known folder wins over prefix stripping, so an archive
                // folder "Home/x" stays "Home/x"; otherwise the leading "Home/" is removed.
                return childrenByParent.ContainsKey(normalized) ? normalized : NormalizePath(path);
            }
        }
        private sealed class MailboxFolderNode
        {
            public MailboxFolderNode(string name, string archivePath)
            {
                Name = name;
                ArchivePath = archivePath;
            }

            public string Name { get; }
            public string ArchivePath { get; }

            /// <summary>
            /// Returns Name so list and combo controls that show items as text display the folder
            /// name.
            /// </summary>
            public override string ToString() => Name;
        }

        /// <summary>
        /// Init-only properties, so the content is fixed once the object initializer has run.
        /// </summary>
        private sealed class NestedArchiveNodeContent
        {
            public string DisplayText { get; init; }
            public string ToolTip { get; init; }
            public ImageSource IconSource { get; init; }
        }

        private sealed class NestedArchiveInfo
        {
            public string EntryPath { get; }
            /// <summary>
            /// Recomputed on each read as the last path segment of the normalized entry path.
            /// </summary>
            public string DisplayText => Path.GetFileName(EntryPath);
            public List<NestedArchiveInfo> Children { get; } = new List<NestedArchiveInfo>();
            public bool ScanFailed { get; set; }

            public NestedArchiveInfo(string entryPath)
            {
                // The path is normalized once here, so EntryPath and DisplayText always reflect
                // the normalized form.
                EntryPath = NormalizeArchivePath(entryPath);
            }
        }

        private sealed class ZipRepairResult
        {
            public bool IsOk { get; }
            public string Message { get; }

            /// <summary>
            /// The private constructor means instances come only from Ok or Fail, which pins IsOk
            /// to the matching value.
            /// </summary>
            private ZipRepairResult(bool isOk, string message)
            {
                IsOk = isOk;
                Message = message;
            }

            public static ZipRepairResult Ok(string message) => new ZipRepairResult(true, message);
            public static ZipRepairResult Fail(string message) => new ZipRepairResult(false, message);
        }

        #endregion
        #region Overwrite --

        // Static variables to remember "Apply to All" settings across calls
        private static int dOverWriteMode = 0;
        /// <summary>
        /// dApplyPswToAll starts true, unlike the overwrite flag, which starts false.
        /// </summary>
        private static bool dApplyOverwriteToAll = false;
        private static bool dApplyPswToAll = true;
        private static string dPassword = string.Empty;
        /// <summary>
        /// Static, so every instance that locks on it shares one lock.
        /// </summary>
        private static readonly object fileLock = new object();

        #endregion

        #region 
        private string GetActiveFileSha256()
        {
            // Relies on ActiveFile being set; the hash is computed from its Path.
            return GetFileSha256(ActiveFile.Path);
        }

        private void RestoreMainWindow()
        {
            // Does nothing when mWindow is null; TryEnqueue schedules the restore on the window's
            // dispatcher thread and returns without waiting for it to run.
            mWindow?.DispatcherQueue.TryEnqueue(mWindow.RestoreMainWindowToForeground);
        }

        #endregion

        #region 0
        /// <summary>
        /// Columns are appended in call order and a hidden column is left out entirely, so the
        /// exported column order follows the order of the calls.
        /// </summary>
        private static void AddPdfColumn(bool visible, string title, Func<ArchiveFileListPdfEntry, string> valueSelector, List<ArchiveFileListPdfColumn> columns)
        {
            if (visible)
            {
                columns.Add(new ArchiveFileListPdfColumn
                {
                    Title = title,
                    ValueSelector = valueSelector
                });
            }
        }
        #endregion

        #region 0
        /// <summary>
        /// Unlike the PDF variant, the selector returns object rather than string, so cell values
        /// are not limited to text.
        /// </summary>
        private static void AddExcelColumn(bool visible, string title, Func<ArchiveFileListPdfEntry, object> valueSelector, List<ArchiveFileListExcelColumn> columns)
        {
            if (visible)
            {
                columns.Add(new ArchiveFileListExcelColumn
                {
                    Title = title,
                    ValueSelector = valueSelector
                });
            }
        }
        #endregion

        #region RAR
        private sealed class ArchiveFolderChoice
        {
            public ArchiveFolderChoice(string displayName, string path)
            {
                DisplayName = displayName;
                Path = path;
            }

            public string DisplayName { get; }
            public string Path { get; }

            /// <summary>
            /// Returns DisplayName so controls that show items as text display it, while Path
            /// carries the folder to use.
            /// </summary>
            public override string ToString() => DisplayName;
        }
        public class tv1DefaultTemplateSelector : DataTemplateSelector
        {
            public DataTemplate FolderTemplate { get; set; }
            public DataTemplate RootTemplate { get; set; }

            protected override DataTemplate SelectTemplateCore(object item)
            {
                // The direct cast throws if the item is not a TreeViewNode.
                TreeViewNode node = (TreeViewNode)item;

                // Root je Depth 0, podsložky depth 1.
                if (node.Depth == 0)
                    return RootTemplate;
                else
                    return FolderTemplate;
            }
        }
        public class tv1WimTemplateSelector : DataTemplateSelector
        {
            public DataTemplate FolderTemplate { get; set; }
            public DataTemplate DiscTemplate { get; set; }
            public DataTemplate RootTemplate { get; set; }

            protected override DataTemplate SelectTemplateCore(object item)
            {
                TreeViewNode node = (TreeViewNode)item;

                // Depth 0 gets the root template, depth 1 the disc template, and anything deeper
                // the folder template.
                if (node.Depth == 0)
                    return RootTemplate;
                else if (node.Depth == 1)
                    return DiscTemplate;
                else
                    return FolderTemplate;
            }
        }
        private string GetRarFileSha256()
        {
            // Same computation as GetActiveFileSha256, based on ActiveFile.Path.
            return GetFileSha256(ActiveFile.Path);
        }

        private void RestoreMainWindowAfterRar()
        {
            // Queued on the main window's dispatcher like RestoreMainWindow; nothing happens when
            // mWindow is null.
            mWindow?.DispatcherQueue.TryEnqueue(mWindow.RestoreMainWindowToForeground);
        }
        #endregion

        #region 7Z reader

        private string GetSevenZipFileSha256()
        {
            return GetFileSha256(ActiveFile.Path);
        }

        private void RestoreMainWindowAfterSevenZip()
        {
            mWindow?.DispatcherQueue.TryEnqueue(mWindow.RestoreMainWindowToForeground);
        }
        #endregion

        #region ZIP archives

        /// <summary>
        /// Carries one password prompt answer: whether to cancel, skip the entry, the password
        /// entered, and whether to reuse it for the remaining entries.
        /// </summary>
        private readonly struct ZipEntryPasswordResult
        {
            public ZipEntryPasswordResult(bool cancel, bool skip, string password, bool applyToAll)
            {
                Cancel = cancel;
                Skip = skip;
                Password = password;
                ApplyToAll = applyToAll;
            }

            public bool Cancel { get; }
            public bool Skip { get; }
            public string Password { get; }
            public bool ApplyToAll { get; }
        }

        /// <summary>
        /// A mutable struct, so copies passed by value update independently of the original.
        /// </summary>
        private struct ZipSelectionEncryptionState
        {
            public int FileCount { get; set; }
            public int EncryptedFileCount { get; set; }
        }

        /// <summary>
        /// Pairs a temporary file on disk with the archive entry name it corresponds to.
        /// </summary>
        private sealed class ModifiedTemporaryFile
        {
            public string TemporaryPath { get; }
            public string ArchiveEntryName { get; }

            public ModifiedTemporaryFile(string temporaryPath, string archiveEntryName)
            {
                TemporaryPath = temporaryPath;
                ArchiveEntryName = archiveEntryName;
            }
        }

        #endregion

        #region
        /// <summary>
        /// Vrací SHA256 hash souboru.
        /// </summary>
        private string GetArchiveFileSha256()
        {
            return GetFileSha256(ActiveFile.Path);
        }

        private void RestoreMainWindowAfterArchive()
        {
            // Queued on the main window's dispatcher without waiting for the restore to run.
            mWindow?.DispatcherQueue.TryEnqueue(mWindow.RestoreMainWindowToForeground);
        }
        #endregion

        #region
        /// <summary>
        /// Přidá klíč-hodnotu do mDeobfuscationList
        /// </summary>
        /// <param name="key">Klíč načtený z INI souboru</param>
        private void AddDeobfuscationEntry(IniParser.Model.KeyData key)
        {
            string cKey = key.KeyName;
            string cVal = key.Value;

            mDeobfuscationList.Add(cKey, cVal);
        }
        /// <summary>
        /// Přidá klíč-hodnotu do mDeobfuscationList
        /// </summary>
        /// <param name="key">Klíč načtený z INI souboru</param>
        private void AddDeobfuscationKey(IniParser.Model.KeyData key)
        {
            string cKey = key.KeyName;
            string cVal = key.Value;

            mDeobfuscationList.Add(cKey, cVal);
        }

        /// <summary>
        /// Vypne tip tlačítka Přidat pro obfuskovaný ZIP
        /// </summary>
        private void HideObfuscatedZipAddTip(object s, RoutedEventArgs e)
        {
            // Uses the routed event handler signature so it can be attached directly to a UI
            // element; only the stored preference changes.
            prefs.UiShowAddBtnTipForObfuscatedZip = false;
        }

        /// <summary>
        /// Zapne tip tlačítka Přidat pro obfuskovaný ZIP
        /// </summary>
        private void ShowObfuscatedZipAddTip(object s, RoutedEventArgs e)
        {
            prefs.UiShowAddBtnTipForObfuscatedZip = true;
        }
        #endregion

        #region ZIP repair
        private ZipRepairResult TestActiveZipArchive()
        {
            // Passes ActiveFile.Path to TestZipArchive, and the returned result carries a success
            // flag and a message.
            return TestZipArchive(ActiveFile.Path);
        }

        private ZipRepairResult RepairActiveZipArchive()
        {
            // Passes ActiveFile.Path to RepairZipArchive and returns its Ok or Fail result.
            return RepairZipArchive(ActiveFile.Path);
        }

        #endregion
    }
}
