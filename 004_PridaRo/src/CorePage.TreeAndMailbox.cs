/*
 * Loads and navigates archive folders and a zipped mailbox backup for this page. For archives,
 * path strings become TreeView branches, and the breadcrumb gets the current path plus every known
 * folder path from the directory list, archive entries and tree. For mailbox backups, the zip is
 * read on a worker thread into per-folder message lists and an attachment index, and then the
 * folder tree and message list templates are rebuilt. Message headers set reply, forward,
 * attachment and priority indicators. Pointer handlers on the header splitter keep each message
 * row's subject and date column widths matched to the header columns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.WinUI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using MimeKit;
using PridaRo.Models;
using PridaRo.Utils;

namespace PridaRo
{
	public sealed partial class CorePage : Page
	{
		/// <summary>
		/// Walks the path's segments down from rootNode and reuses a child whose Content equals the
		/// segment, or appends a new child, so repeated calls merge into one tree. Empty segments
		/// from leading or doubled separators are skipped.
		/// </summary>
		private void PopulateBranch(string? iPath)
		{
			if (iPath != null)
			{
				string[] pathParts = iPath.Split(Path.DirectorySeparatorChar);
				TreeViewNode addNode = rootNode;

				// With an empty root there is nothing to match, so the whole chain is created
				// directly.
				if (rootNode.HasChildren == false)
				{
					foreach (string part in pathParts)
					{
						if (part.Equals(string.Empty) == false)
						{
							TreeViewNode newNode = new TreeViewNode
							{
								Content = part
							};
							addNode.Children.Add(newNode);
							addNode = newNode;
						}
					}
				}
				else
				{
					string[] parts = iPath.Split(Path.DirectorySeparatorChar);

					// Manually loop through each node
					for (int j = 0; j < parts.Length; j++)
					{
						var item = parts[j];
						if (item.Equals(string.Empty) == false)
						{
							// Only the direct children of the current node are searched, so equal
							// names under different parents stay separate.
							var myfiltereditem = (from x in addNode.Children.Cast<TreeViewNode>()
												  where x.Content.Equals(item)
												  select x);
							TreeViewNode myItem = new TreeViewNode();
							int nodesFound = myfiltereditem.Count();
							if (nodesFound > 0)
							{
								myItem = myfiltereditem.Single();
								addNode = myItem;
							}
							else
							{
								TreeViewNode newNode = new TreeViewNode
								{
									Content = item
								};
								addNode.Children.Add(newNode);
								addNode = newNode;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The first crumb is the mailbox address in mailbox mode, otherwise "Home". In WIM mode
		/// the first segment is an image number replaced by its name, e.g. "1\Windows\System32"
		/// with dicWimImages[1] = "Base" gives Home, Base, Windows, System32.
		/// </summary>
		private void SetBreadCrumb(string path)
		{
			var displayPath = NormalizeArchivePath(path ?? string.Empty);
			bcDataSource.Clear();
			bcDataSource.Add(IsMailboxBackupMode && !string.IsNullOrWhiteSpace(MailboxAddress) ? MailboxAddress : "Home");
			if (!displayPath.Equals(string.Empty))
			{
				string[] parts = displayPath.Split(Path.DirectorySeparatorChar);
				if (IsWimMode)
				{
					parts[0] = dicWimImages[int.Parse(parts[0])];
				}
				foreach (var item in parts.ToList())
				{
					if (string.IsNullOrEmpty(item) == false)
					{
						bcDataSource.Add(item);
					}
				}
			}
			var rootName = bcDataSource.FirstOrDefault() ?? "Home";
			// The provider gets every known folder path, not only the current one, and all
			// separators are turned into '/' before it sees them.
			var breadcrumbPaths = GetCompleteBreadcrumbPaths(displayPath);
			if (IsWimMode)
			{
				breadcrumbPaths = breadcrumbPaths.Select(GetDisplayBreadcrumbPath);
			}
			breadcrumbPaths = breadcrumbPaths.Select(p => p.Replace(Path.DirectorySeparatorChar, '/'));
			bcPathProvider = new ArchiveBreadcrumbPathProvider(breadcrumbPaths, rootName);
			bc1.PathProvider = bcPathProvider;
			bc1.SetPath(bcPathProvider.BuildPathNodes(GetDisplayBreadcrumbPath(displayPath).Replace(Path.DirectorySeparatorChar, '/')));
			UpdateBreadcrumbHomeButton(displayPath);
		}

		/// <summary>
		/// BorderBrush is bound to grdData, so it follows later changes; thickness and corner
		/// radius are copied once.
		/// </summary>
		private void bc1_Loaded(object sender, RoutedEventArgs args)
		{
			var rootBorder = bc1.FindDescendant<Border>(border => border.Name == "RootBorder");
			if (rootBorder != null)
			{
				rootBorder.SetBinding(Border.BorderBrushProperty, new Binding
				{
					Source = grdData,
					Path = new PropertyPath("BorderBrush")
				});
				rootBorder.BorderThickness = grdData.BorderThickness;
				rootBorder.CornerRadius = grdData.CornerRadius;
			}
			UpdateBreadcrumbHomeButton(PathFilter);
		}

		/// <summary>
		/// The home button is disabled when the normalized path is empty, i.e. already at the root.
		/// </summary>
		private void UpdateBreadcrumbHomeButton(string path)
		{
			var homeButton = bc1.FindDescendant<Button>(button => button.Name == "HomeButton");
			if (homeButton != null)
			{
				homeButton.IsEnabled = !string.IsNullOrEmpty(NormalizeArchivePath(path));
			}
		}

		/// <summary>
		/// Builds a case-insensitive set of every folder path and all its ancestors, from the
		/// current path, DirList, each archive entry's Filepath and the tree nodes.
		/// </summary>
		private IEnumerable<string> GetCompleteBreadcrumbPaths(string currentPath)
		{
			var allPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			AddPathWithAncestors(allPaths, currentPath);
			if (DirList != null)
			{
				foreach (var path in DirList)
				{
					AddPathWithAncestors(allPaths, path);
				}
			}
			if (ArcEntries != null)
			{
				foreach (var entry in ArcEntries.Where(e => e != null))
				{
					var parentPath = entry.Filepath ?? string.Empty;
					AddPathWithAncestors(allPaths, parentPath);
				}
			}
			AddTreeViewPaths(allPaths);
			return allPaths;
		}

		/// <summary>
		/// Walks the tree depth-first with an explicit stack and builds each node's path by joining
		/// the Content strings from the root's children down. The root node itself adds no segment.
		/// </summary>
		private void AddTreeViewPaths(HashSet<string> allPaths)
		{
			if (rootNode == null)
			{
				return;
			}
			var pending = new Stack<(TreeViewNode Node, string Path)>();
			foreach (TreeViewNode child in rootNode.Children)
			{
				if (child?.Content != null)
				{
					pending.Push((child, child.Content.ToString()));
				}
			}
			while (pending.Count > 0)
			{
				var current = pending.Pop();
				var node = current.Node;
				var path = current.Path;
				AddPathWithAncestors(allPaths, path);
				foreach (TreeViewNode child in node.Children)
				{
					if (child?.Content != null)
					{
						pending.Push((child, Path.Combine(path, child.Content.ToString())));
					}
				}
			}
		}

		/// <summary>
		/// Accepts '/' or the platform separator and adds each prefix, e.g. "a/b/c" adds "a", "a\b"
		/// and "a\b\c" on Windows.
		/// </summary>
		private void AddPathWithAncestors(HashSet<string> allPaths, string path)
		{
			var normalizedPath = (path ?? string.Empty).Replace('/', Path.DirectorySeparatorChar).Trim(Path.DirectorySeparatorChar);
			if (string.IsNullOrEmpty(normalizedPath))
			{
				return;
			}
			var parts = normalizedPath.Split(Path.DirectorySeparatorChar, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < parts.Length; i++)
			{
				var partialPath = string.Join(Path.DirectorySeparatorChar.ToString(), parts.Take(i + 1));
				allPaths.Add(partialPath);
			}
		}

		/// <summary>
		/// Unlike SetBreadCrumb, a first segment that is not a number or not a known image is left
		/// unchanged rather than replaced; empty segments are dropped.
		/// </summary>
		private string GetDisplayBreadcrumbPath(string path)
		{
			if (string.IsNullOrEmpty(path) || !IsWimMode)
			{
				return path;
			}
			var parts = path.Split(Path.DirectorySeparatorChar);
			if (parts.Length > 0 && int.TryParse(parts[0], out int imageNumber) && dicWimImages.ContainsKey(imageNumber))
			{
				parts[0] = dicWimImages[imageNumber];
			}
			return string.Join(Path.DirectorySeparatorChar.ToString(), parts.Where(p => !string.IsNullOrEmpty(p)));
		}

		/// <summary>
		/// Mailbox mode shows the invoked folder's messages; otherwise the node's archive contents
		/// are shown.
		/// </summary>
		private async void tv1_ItemInvoked(TreeView sender, TreeViewItemInvokedEventArgs args)
		{
			var selectedNode = args.InvokedItem as TreeViewNode;
			if (IsMailboxBackupMode)
			{
				ShowMailboxFolder(selectedNode, true);
				return;
			}
			await ShowDataByNode(selectedNode, IsObfuscationActive);
		}

		/// <summary>
		/// Yielding once lets the loading overlay appear before the archive is read.
		/// </summary>
		private async Task<bool> OpenMailboxBackupAsync()
		{
			SetDragPrefetchOverlay(true, StringUtils.GetResString("mailboxLoadingContents"));
			await Task.Yield();
			try
			{
				UsingZip = true;
				UsingIso = false;
				UsingCab = false;
				UsingTar = false;
				SetSevenZipSolidArchive(false);
				// Both indexes are cleared first, so reopening a backup does not mix in the
				// previous one's messages.
				mailboxMessagesByFolder.Clear();
				mailboxAttachmentsByMessage.Clear();
				var archivePath = ActiveFile.Path;
				await Task.Run(() =>
				{
					using var stream = File.OpenRead(archivePath);
					using var archive = new ZipArchive(stream, ZipArchiveMode.Read, false, System.Text.Encoding.UTF8);
					// First pass: files under "<prefix>/attachments/<id>/" are grouped by the
					// message key "<prefix>/messages/<id>.eml", e.g.
					// "mail/Inbox/attachments/42/a.pdf" maps to "mail/Inbox/messages/42.eml".
					// Directory entries have an empty Name and are skipped.
					foreach (var attachment in archive.Entries)
					{
						var attachmentPath = attachment.FullName.Replace('\\', '/');
						const string marker = "/attachments/";
						var markerIndex = attachmentPath.IndexOf(marker, StringComparison.OrdinalIgnoreCase);
						if (markerIndex < 0 || string.IsNullOrEmpty(attachment.Name))
						{
							continue;
						}
						var relative = attachmentPath[(markerIndex + marker.Length)..];
						var slash = relative.IndexOf('/');
						// Skips files lying directly under "attachments/" or with an empty id
						// segment.
						if (slash <= 0)
						{
							continue;
						}
						var messageId = relative[..slash];
						var messagePath = attachmentPath[..markerIndex] + "/messages/" + messageId + ".eml";
						if (!mailboxAttachmentsByMessage.TryGetValue(messagePath, out var attachmentPaths))
						{
							attachmentPaths = new List<string>();
							mailboxAttachmentsByMessage[messagePath] = attachmentPaths;
						}
						attachmentPaths.Add(attachmentPath);
					}
					// Second pass: only ".eml" files under "mail/<folder>/messages/" become
					// messages.
					var messages = archive.Entries.Where(entry =>
						entry.FullName.StartsWith("mail/", StringComparison.OrdinalIgnoreCase) &&
						entry.FullName.Contains("/messages/", StringComparison.OrdinalIgnoreCase) &&
						entry.FullName.EndsWith(".eml", StringComparison.OrdinalIgnoreCase));
					foreach (var messageEntry in messages)
					{
						var entryPath = messageEntry.FullName.Replace('\\', '/');
						var markerIndex = entryPath.IndexOf("/messages/", StringComparison.OrdinalIgnoreCase);
						// Needs a folder segment between "mail/" and "/messages/";
						// "mail/messages/x.eml" has its marker at 4 and is skipped.
						if (markerIndex <= "mail/".Length)
						{
							continue;
						}
						var folderPath = entryPath[("mail/".Length)..markerIndex].Trim('/');
						var hasAttachments = mailboxAttachmentsByMessage.TryGetValue(entryPath, out var attachmentPaths) && attachmentPaths.Count > 0;
						try
						{
							using var messageStream = messageEntry.Open();
							var message = MimeMessage.Load(messageStream);
							// MimeKit reports a missing Date header as MinValue, so the zip
							// entry's timestamp is used instead.
							var date = message.Date == DateTimeOffset.MinValue ? messageEntry.LastWriteTime.LocalDateTime : message.Date.LocalDateTime;
							var entry = new ArcEntry(null, Path.GetFileName(entryPath), folderPath, messageEntry.CompressedLength, $"{messageEntry.CompressedLength:N0} bytes", messageEntry.Length, $"{messageEntry.Length:N0} bytes", 0, string.Empty, date, date.ToString("g"), string.Empty, StringUtils.GetResString("mailboxEmailMessageFileType"), false, false, "Deflate", false, string.Empty, string.Empty, entryPath, string.Empty, 1f, "", "", 0, 0, 0, "", "", 0)
							{
								EmailSubject = string.IsNullOrWhiteSpace(message.Subject) ? StringUtils.GetResString("mailboxNoSubject") : message.Subject,
								EmailFrom = message.From?.ToString() ?? string.Empty,
								EmailTo = message.To?.ToString() ?? string.Empty,
								EmailMessageId = message.MessageId ?? string.Empty,
								EmailInReplyTo = message.InReplyTo ?? string.Empty,
								EmailReferences = string.Join(" ", message.References)
							};
							ApplyMailboxMessageIndicators(entry, message, hasAttachments);
							if (!mailboxMessagesByFolder.TryGetValue(folderPath, out var items))
							{
								items = new List<ArcEntry>();
								mailboxMessagesByFolder[folderPath] = items;
							}
							items.Add(entry);
						}
						catch
						{
							var date = messageEntry.LastWriteTime.LocalDateTime;
							var entry = new ArcEntry(null, Path.GetFileName(entryPath), folderPath, messageEntry.CompressedLength, $"{messageEntry.CompressedLength:N0} bytes", messageEntry.Length, $"{messageEntry.Length:N0} bytes", 0, string.Empty, date, date.ToString("g"), string.Empty, StringUtils.GetResString("mailboxEmailMessageFileType"), false, false, "Deflate", false, string.Empty, string.Empty, entryPath, string.Empty, 1f, "", "", 0, 0, 0, "", "", 0)
							{
								EmailSubject = StringUtils.GetResString("mailboxUnreadableMessage"),
								EmailFrom = string.Empty,
								EmailTo = string.Empty,
								EmailHasAttachments = hasAttachments
							};
							if (!mailboxMessagesByFolder.TryGetValue(folderPath, out var items))
							{
								items = new List<ArcEntry>();
								mailboxMessagesByFolder[folderPath] = items;
							}
							items.Add(entry);
						}
					}
				});
				// Runs after the await, once both dictionaries are filled.
				BuildMailboxFolderTree();
				lv1.ItemTemplateSelector = null;
				lv1.ItemTemplate = (DataTemplate)Resources["lvMailboxMessageTemplate"];
				lv1.ItemContainerStyle = new Style(typeof(ListViewItem))
				{
					Setters = { new Setter(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch) }
				};
				mailboxListHeader.Visibility = Visibility.Visible;
				archiveListHeader.Visibility = Visibility.Collapsed;
				// Mailbox view is read-only: single selection, with dragging, dropping and context
				// menus turned off.
				lv1.SelectionMode = ListViewSelectionMode.Single;
				lv1.CanDragItems = false;
				lv1.AllowDrop = false;
				tv1.AllowDrop = false;
				tv1.ContextFlyout = null;
				lv1.ContextFlyout = null;
				ShowMailboxFolder(rootNode, true);
				SynchronizeMailboxMessageColumnWidths(false);
				return true;
			}
			finally
			{
				// Hides the overlay even when loading throws; the exception still reaches the
				// caller.
				SetDragPrefetchOverlay(false, null);
			}
		}

		/// <summary>
		/// The attachment flag is set if the zip index or the parsed message has attachments.
		/// Tokens are searched as case-insensitive substrings of the joined header values.
		/// Replied-to-sender is cleared when replied-to-all holds, so at most one reply indicator
		/// shows.
		/// </summary>
		private static void ApplyMailboxMessageIndicators(ArcEntry entry, MimeMessage message, bool hasIndexedAttachments)
		{
			entry.EmailHasAttachments = hasIndexedAttachments || message.Attachments.Any();
			ApplyMailboxPriorityIndicator(entry, message);
			var repliedToAll = HeaderContains(GetMailboxHeader(message, ZgMailboxReplyKindHeader), "all") ||
				HeaderContainsAny(message, "X-MS-LastVerbExecuted", "103", "replyall", "reply-all") ||
				HeaderContainsAny(message, ZgMailboxFlagsHeader, "replied-all", "reply-all", "replyall") ||
				HeaderContainsAny(message, ZgMailboxKeywordsHeader, "replied-all", "reply-all", "replyall");
			var repliedToSender = HeaderContainsAny(message, ZgMailboxFlagsHeader, "answered", "replied", "\\answered", "$answered") ||
				HeaderContainsAny(message, ZgMailboxKeywordsHeader, "answered", "replied", "\\answered", "$answered") ||
				HeaderContainsAny(message, "X-Status", "A") ||
				HasMozillaStatusFlag(message, 0x002) ||
				HeaderContainsAny(message, "X-MS-LastVerbExecuted", "102", "103", "reply");
			var forwarded = HeaderContainsAny(message, ZgMailboxFlagsHeader, "forwarded", "$forwarded") ||
				HeaderContainsAny(message, ZgMailboxKeywordsHeader, "forwarded", "$forwarded") ||
				HeaderContainsAny(message, "X-MS-LastVerbExecuted", "104", "forward") ||
				HasMozillaStatusFlag(message, 0x1000);
			entry.EmailRepliedToAll = repliedToAll;
			entry.EmailRepliedToSender = repliedToSender && !repliedToAll;
			entry.EmailForwarded = forwarded;
		}

		/// <summary>
		/// Values from all four headers are joined, and high tokens are checked before low ones, so
		/// "1 (Highest)" is high and "5 (Lowest)" is low. A high token in any header wins over a
		/// low token in another, and no match leaves the indicator unset.
		/// </summary>
		private static void ApplyMailboxPriorityIndicator(ArcEntry entry, MimeMessage message)
		{
			var value = string.Join(" ", GetMailboxHeaderValues(
				message,
				"X-Priority",
				"Importance",
				"Priority",
				"X-MSMail-Priority"));
			if (string.IsNullOrWhiteSpace(value))
			{
				return;
			}
			var normalized = value.ToLowerInvariant();
			if (normalized.Contains("high", StringComparison.Ordinal) ||
				(normalized.Contains("urgent", StringComparison.Ordinal) && !normalized.Contains("non-urgent", StringComparison.Ordinal)) ||
				normalized.Contains("1", StringComparison.Ordinal) ||
				normalized.Contains("2", StringComparison.Ordinal))
			{
				entry.EmailPriorityVisible = true;
				entry.EmailPriorityGlyph = "\uE814";
				entry.EmailPriorityToolTip = StringUtils.GetResString("mailboxHighPriorityToolTip");
			}
			else if (normalized.Contains("low", StringComparison.Ordinal) ||
					 normalized.Contains("non-urgent", StringComparison.Ordinal) ||
					 normalized.Contains("5", StringComparison.Ordinal) ||
					 normalized.Contains("4", StringComparison.Ordinal))
			{
				entry.EmailPriorityVisible = true;
				entry.EmailPriorityGlyph = "\uE74B";
				entry.EmailPriorityToolTip = StringUtils.GetResString("mailboxLowPriorityToolTip");
			}
		}

		private static bool HeaderContainsAny(MimeMessage message, string field, params string[] tokens)
		{
			var value = GetMailboxHeader(message, field);
			return tokens.Any(token => HeaderContains(value, token));
		}

		private static bool HeaderContains(string value, string token) =>
			!string.IsNullOrWhiteSpace(value) &&
			!string.IsNullOrWhiteSpace(token) &&
			value.IndexOf(token, StringComparison.OrdinalIgnoreCase) >= 0;

		/// <summary>
		/// Repeated headers are joined with spaces, so a token in any occurrence counts.
		/// </summary>
		private static string GetMailboxHeader(MimeMessage message, string field) =>
			string.Join(" ", GetMailboxHeaderValues(message, field));

		/// <summary>
		/// Field names match case-insensitively, in header order; blank values are left out.
		/// </summary>
		private static IEnumerable<string> GetMailboxHeaderValues(MimeMessage message, params string[] fields)
		{
			foreach (var header in message.Headers)
			{
				if (!fields.Any(field => header.Field.Equals(field, StringComparison.OrdinalIgnoreCase)))
				{
					continue;
				}
				if (!string.IsNullOrWhiteSpace(header.Value))
				{
					yield return header.Value;
				}
			}
		}

		/// <summary>
		/// Each value is parsed as hex and matches only if every bit of flag is set; unparseable
		/// values are ignored.
		/// </summary>
		private static bool HasMozillaStatusFlag(MimeMessage message, int flag)
		{
			foreach (var value in GetMailboxHeaderValues(message, "X-Mozilla-Status", "X-Mozilla-Status2"))
			{
				if (int.TryParse(value.Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var statusValue) && (statusValue & flag) == flag)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The flag keeps the Rendering handler from being subscribed twice during one drag.
		/// </summary>
		private void MailboxHeaderSplitter_PointerPressed(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
		{
			if (isMailboxHeaderResizeActive)
			{
				return;
			}
			isMailboxHeaderResizeActive = true;
			Microsoft.UI.Xaml.Media.CompositionTarget.Rendering += MailboxHeaderSplitter_Rendering;
		}

		private void MailboxHeaderSplitter_PointerReleased(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
		{
			EndMailboxHeaderResize();
		}

		private void MailboxHeaderSplitter_PointerCaptureLost(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
		{
			EndMailboxHeaderResize();
		}

		/// <summary>
		/// Runs every frame while dragging and updates only realized rows, leaving off-screen items
		/// until the drag ends.
		/// </summary>
		private void MailboxHeaderSplitter_Rendering(object? sender, object e)
		{
			SynchronizeMailboxMessageColumnWidths(visibleItemsOnly: true);
		}

		private void MailboxListHeader_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (IsMailboxBackupMode)
			{
				SynchronizeMailboxMessageColumnWidths(visibleItemsOnly: false);
			}
		}

		/// <summary>
		/// Unsubscribes from per-frame updates, then queues a full update so that every message in
		/// every folder gets the final widths.
		/// </summary>
		private void EndMailboxHeaderResize()
		{
			if (isMailboxHeaderResizeActive)
			{
				isMailboxHeaderResizeActive = false;
				Microsoft.UI.Xaml.Media.CompositionTarget.Rendering -= MailboxHeaderSplitter_Rendering;
			}
			DispatcherQueue.TryEnqueue(() => SynchronizeMailboxMessageColumnWidths(visibleItemsOnly: false));
		}

		/// <summary>
		/// Header widths are floored at 160 and 120, e.g. a 90-pixel subject header still gives
		/// rows 160. With visibleItemsOnly, only containers in ItemsPanelRoot are updated, and none
		/// if the panel is null.
		/// </summary>
		private void SynchronizeMailboxMessageColumnWidths(bool visibleItemsOnly)
		{
			var subjectWidth = new GridLength(Math.Max(160, mailboxSubjectHeaderColumn.ActualWidth));
			var dateWidth = new GridLength(Math.Max(120, mailboxDateHeaderColumn.ActualWidth));
			IEnumerable<ArcEntry?> items;
			if (!visibleItemsOnly)
			{
				items = mailboxMessagesByFolder.Values.SelectMany(messages => messages);
			}
			else
			{
				var itemsPanel = lv1.ItemsPanelRoot;
				items = itemsPanel?.Children
					   .OfType<ListViewItem>()
					   .Select(container => container.DataContext)
					   .OfType<ArcEntry>() ?? Enumerable.Empty<ArcEntry>();
			}
			foreach (var item in items)
			{
				item.EmailSubjectColumnWidth = subjectWidth;
				item.EmailDateColumnWidth = dateWidth;
			}
		}

		/// <summary>
		/// Rebuilds the tree from the folder keys. The root holds the address or a resource name
		/// with an empty path, and intermediate folders are created even without messages, e.g.
		/// "Inbox/Projects/Alpha" adds Inbox, Inbox/Projects and Inbox/Projects/Alpha.
		/// </summary>
		private void BuildMailboxFolderTree()
		{
			tv1.RootNodes.Clear();
			rootNode = new TreeViewNode
			{
				Content = new MailboxFolderNode(string.IsNullOrWhiteSpace(MailboxAddress) ? StringUtils.GetResString("mailboxRootDisplayName") : MailboxAddress, string.Empty),
				IsExpanded = true
			};
			tv1.RootNodes.Add(rootNode);
			var paths = new Dictionary<string, TreeViewNode>(StringComparer.OrdinalIgnoreCase) { [string.Empty] = rootNode };
			foreach (var folderPath in mailboxMessagesByFolder.Keys.OrderBy(path => path, StringComparer.CurrentCultureIgnoreCase))
			{
				var prefix = string.Empty;
				foreach (var part in folderPath.Split('/', StringSplitOptions.RemoveEmptyEntries))
				{
					var parentPath = prefix;
					prefix = string.IsNullOrEmpty(prefix) ? part : prefix + "/" + part;
					if (paths.ContainsKey(prefix))
					{
						continue;
					}
					var node = new TreeViewNode { Content = new MailboxFolderNode(part, prefix) };
					// The parent is always present, because prefixes are added shortest first and
					// the root sits under the empty key.
					paths[parentPath].Children.Add(node);
					paths[prefix] = node;
				}
			}
			tv1.ItemTemplateSelector = new tv1DefaultTemplateSelector
			{
				RootTemplate = (DataTemplate)Resources["MailboxRootTemplate"],
				FolderTemplate = (DataTemplate)Resources["FolderTemplate"]
			};
			tv1.Visibility = Visibility.Visible;
			tv1.SelectedNode = rootNode;
		}
	}
}
