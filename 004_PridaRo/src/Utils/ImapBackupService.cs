using System.IO.Compression;
using System.Text;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using MailKit.Security;
using MimeKit;
using Newtonsoft.Json;

namespace PridaRo.Utils;

/// <summary>
/// Backs up an IMAP mailbox into a zip the archive page opens as a mailbox: the backup manifest
/// (DataType "email"), each message as mail/&lt;folder&gt;/messages/&lt;uid&gt;.eml and its attachments
/// under mail/&lt;folder&gt;/attachments/&lt;uid&gt;/.
/// </summary>
internal static class ImapBackupService
{
    /// <summary>
    /// Connects and signs in with the options, then disconnects; throws what the server answered.
    /// </summary>
    public static async Task TestConnectionAsync(ImapBackupOptions options, CancellationToken cancellationToken = default)
    {
        using var client = await ConnectAsync(options, cancellationToken);
        await client.DisconnectAsync(true, cancellationToken);
    }

    public static async Task CreateBackupAsync(ImapBackupOptions options, string archivePath, IProgress<ProfileBackupProgress>? progress = null, CancellationToken cancellationToken = default)
    {
        progress?.Report(new ProfileBackupProgress { CurrentFile = options.UserName });
        using var client = await ConnectAsync(options, cancellationToken);

        var folders = (await client.GetFoldersAsync(client.PersonalNamespaces[0], false, cancellationToken))
            .Where(folder => !folder.Attributes.HasFlag(FolderAttributes.NonExistent) && !folder.Attributes.HasFlag(FolderAttributes.NoSelect))
            .ToList();
        if (!folders.Contains(client.Inbox))
            folders.Insert(0, client.Inbox);

        int total = 0;
        foreach (var folder in folders)
        {
            await folder.OpenAsync(FolderAccess.ReadOnly, cancellationToken);
            total += folder.Count;
            await folder.CloseAsync(false, cancellationToken);
        }

        // Written beside the destination and moved over it at the end, so a failed backup leaves no half archive.
        string temporaryPath = archivePath + ".tmp";
        int processed = 0;
        try
        {
            using (var stream = new FileStream(temporaryPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, false, Encoding.UTF8))
            {
                WriteManifest(archive, options.UserName);
                foreach (var folder in folders)
                {
                    await folder.OpenAsync(FolderAccess.ReadOnly, cancellationToken);
                    string folderPath = folder.FullName.Replace(folder.DirectorySeparator, '/');
                    foreach (var uid in await folder.SearchAsync(SearchQuery.All, cancellationToken))
                    {
                        if (!ProfileBackupControl.ShouldContinue(progress))
                            throw new OperationCanceledException();

                        var message = await folder.GetMessageAsync(uid, cancellationToken);
                        WriteMessage(archive, folderPath, uid.Id.ToString(), message);
                        processed++;
                        progress?.Report(new ProfileBackupProgress
                        {
                            Percentage = total == 0 ? 100 : processed * 100 / total,
                            ProcessedFiles = processed,
                            TotalFiles = total,
                            CurrentFile = $"{folderPath}/{uid.Id}.eml"
                        });
                    }
                    await folder.CloseAsync(false, cancellationToken);
                }
            }
            File.Move(temporaryPath, archivePath, true);
        }
        finally
        {
            if (File.Exists(temporaryPath))
                File.Delete(temporaryPath);
        }

        await client.DisconnectAsync(true, cancellationToken);
        progress?.Report(new ProfileBackupProgress { Percentage = 100, ProcessedFiles = processed, TotalFiles = total, CurrentFile = StringUtils.GetResString("backupProgressCompleted") });
    }

    /// <summary>
    /// The manifest that makes the archive open as a mailbox (for <paramref name="address"/>).
    /// </summary>
    internal static void WriteManifest(ZipArchive archive, string address)
    {
        var manifest = new ElmeNexBackupManifest
        {
            Application = "IMAP",
            DataType = "email",
            ProfileName = address,
            CreatedUtc = DateTime.UtcNow,
            DataPath = "mail"
        };
        var entry = archive.CreateEntry(FirefoxBackupService.ManifestEntryName, CompressionLevel.Optimal);
        using var writer = new StreamWriter(entry.Open(), new UTF8Encoding(false));
        writer.Write(JsonConvert.SerializeObject(manifest, Formatting.Indented));
    }

    /// <summary>
    /// Stores one message (as .eml) and its attachments under its folder, keyed by <paramref name="messageId"/>.
    /// </summary>
    internal static void WriteMessage(ZipArchive archive, string folderPath, string messageId, MimeMessage message)
    {
        string folder = "mail/" + folderPath.Trim('/');
        DateTimeOffset date = message.Date;
        bool hasDate = date.Year >= 1980 && date.Year <= 2107;

        var entry = archive.CreateEntry($"{folder}/messages/{messageId}.eml", CompressionLevel.Optimal);
        if (hasDate)
            entry.LastWriteTime = date;
        using (var output = entry.Open())
            message.WriteTo(output);

        var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        int index = 0;
        foreach (var part in message.Attachments.OfType<MimePart>())
        {
            index++;
            string name = Path.GetFileName(part.FileName ?? string.Empty);
            foreach (char invalid in Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }))
                name = name.Replace(invalid, '_');
            if (string.IsNullOrWhiteSpace(name))
                name = $"attachment-{index}";
            if (!names.Add(name))
                name = $"{index}-{name}";

            var attachment = archive.CreateEntry($"{folder}/attachments/{messageId}/{name}", CompressionLevel.Optimal);
            if (hasDate)
                attachment.LastWriteTime = date;
            using var output = attachment.Open();
            part.Content?.DecodeTo(output);
        }
    }

    private static async Task<ImapClient> ConnectAsync(ImapBackupOptions options, CancellationToken cancellationToken)
    {
        var client = new ImapClient();
        try
        {
            var socketOptions = options.Encryption switch
            {
                ImapEncryptionType.None => SecureSocketOptions.None,
                ImapEncryptionType.SslTls => SecureSocketOptions.SslOnConnect,
                ImapEncryptionType.StartTls => SecureSocketOptions.StartTls,
                ImapEncryptionType.StartTlsWhenAvailable => SecureSocketOptions.StartTlsWhenAvailable,
                _ => SecureSocketOptions.Auto
            };
            await client.ConnectAsync(options.Host, options.Port, socketOptions, cancellationToken);
            if (options.Authentication == ImapAuthenticationType.OAuth2)
                await client.AuthenticateAsync(new SaslMechanismOAuth2(options.UserName, options.Secret), cancellationToken);
            else
                await client.AuthenticateAsync(options.UserName, options.Secret, cancellationToken);
            return client;
        }
        catch
        {
            client.Dispose();
            throw;
        }
    }
}
