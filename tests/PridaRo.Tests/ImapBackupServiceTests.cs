using System.Diagnostics;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using MimeKit;
using PridaRo.Utils;

namespace PridaRo.Tests;

// Backs up a mailbox served by a local Dovecot (Debian's dovecot-imapd; .ci/run installs it), started here on localhost.
public class ImapBackupServiceTests
{
    [Fact]
    public async Task A_mailbox_backup_holds_every_folder_and_opens_as_a_mailbox()
    {
        string dir = Directory.CreateTempSubdirectory("imap-").FullName;
        // Dovecot's auth process runs as its own user and reads the users file from here.
        File.SetUnixFileMode(dir, (UnixFileMode)0b111_101_101);
        string maildir = Path.Combine(dir, "home", "ann", "Maildir");
        foreach (string folder in new[] { "", ".Work" })
            foreach (string sub in new[] { "cur", "new", "tmp" })
                Directory.CreateDirectory(Path.Combine(maildir, folder, sub));
        File.WriteAllText(Path.Combine(maildir, "new", "1.eml"), "From: ann@example.org\r\nSubject: Hello\r\n\r\nHi\r\n");
        File.WriteAllText(Path.Combine(maildir, ".Work", "new", "1.eml"), "From: ann@example.org\r\nSubject: Report\r\n\r\nQ3\r\n");
        // Mail is read as Dovecot's own user, which also writes its index files beside the mail.
        foreach (string folder in Directory.GetDirectories(Path.Combine(dir, "home"), "*", SearchOption.AllDirectories).Append(Path.Combine(dir, "home")))
            File.SetUnixFileMode(folder, (UnixFileMode)0b111_111_111);
        File.WriteAllText(Path.Combine(dir, "users"), "ann:{PLAIN}secret\n");
        int port = FreePort();
        File.WriteAllText(Path.Combine(dir, "dovecot.conf"), $$"""
            base_dir = {{dir}}/run
            state_dir = {{dir}}/state
            log_path = {{dir}}/dovecot.log
            listen = localhost
            protocols = imap
            ssl = no
            first_valid_uid = 1
            disable_plaintext_auth = no
            passdb {
              driver = passwd-file
              args = scheme=PLAIN {{dir}}/users
            }
            userdb {
              driver = static
              args = uid=dovecot gid=dovecot home={{dir}}/home/%u
            }
            mail_location = maildir:~/Maildir
            service imap-login {
              inet_listener imap {
                port = {{port}}
              }
              inet_listener imaps {
                port = 0
              }
            }
            """);

        using var dovecot = Process.Start("/usr/sbin/dovecot", $"-F -c {dir}/dovecot.conf")!;
        try
        {
            string zip = Path.Combine(dir, "backup.zip");
            var options = new ImapBackupOptions
            {
                Host = "localhost", Port = port, UserName = "ann", Secret = "secret",
                Authentication = ImapAuthenticationType.Password, Encryption = ImapEncryptionType.None
            };
            await WaitForPortAsync(port);
            await ImapBackupService.TestConnectionAsync(options);
            await ImapBackupService.CreateBackupAsync(options, zip);

            Assert.Equal("email", (await FirefoxBackupService.TryReadManifestAsync(zip))?.DataType);
            using var archive = ZipFile.OpenRead(zip);
            using (var inbox = archive.GetEntry("mail/INBOX/messages/1.eml")!.Open())
                Assert.Equal("Hello", MimeMessage.Load(inbox).Subject);
            using (var work = archive.GetEntry("mail/Work/messages/1.eml")!.Open())
                Assert.Equal("Report", MimeMessage.Load(work).Subject);
        }
        finally
        {
            dovecot.Kill(entireProcessTree: true);
            dovecot.WaitForExit();
            Directory.Delete(dir, true);
        }
    }

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static async Task WaitForPortAsync(int port)
    {
        for (int i = 0; i < 50; i++)
        {
            try
            {
                using var client = new TcpClient();
                await client.ConnectAsync("localhost", port);
                return;
            }
            catch (SocketException)
            {
                await Task.Delay(100);
            }
        }
    }
}
