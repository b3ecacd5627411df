using System.IO.Compression;
using System.Text;
using MimeKit;
using PridaRo.Utils;

namespace PridaRo.Tests;

public class ImapBackupArchiveTests
{
    [Fact]
    public async Task A_backed_up_message_opens_as_a_mailbox_with_its_attachment()
    {
        var body = new BodyBuilder { TextBody = "See attached." };
        body.Attachments.Add("notes:1.txt", Encoding.UTF8.GetBytes("attached text"));
        var message = new MimeMessage { Subject = "Quarterly report", Body = body.ToMessageBody() };
        message.From.Add(new MailboxAddress("Ann", "ann@example.org"));

        string path = Path.Combine(Path.GetTempPath(), $"imap-{Guid.NewGuid():N}.zip");
        try
        {
            using (var archive = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                ImapBackupService.WriteManifest(archive, "ann@example.org");
                ImapBackupService.WriteMessage(archive, "INBOX/Work", "7", message);
            }

            var manifest = await FirefoxBackupService.TryReadManifestAsync(path);
            Assert.Equal("email", manifest?.DataType);
            Assert.Equal("ann@example.org", manifest?.ProfileName);

            using var read = ZipFile.OpenRead(path);
            using (var eml = read.GetEntry("mail/INBOX/Work/messages/7.eml")!.Open())
                Assert.Equal("Quarterly report", MimeMessage.Load(eml).Subject);
            using var attachment = new StreamReader(read.GetEntry("mail/INBOX/Work/attachments/7/notes_1.txt")!.Open());
            Assert.Equal("attached text", attachment.ReadToEnd());
        }
        finally
        {
            File.Delete(path);
        }
    }
}
