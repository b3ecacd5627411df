/*
 * Holds the settings for an IMAP connection: host, port, user name, secret, and authentication and
 * encryption types. Every property is init-only, so values are fixed once the object is created.
 */
using PridaRo.Models;
using MimeKit;
using SharpCompress.Common;
using SharpCompress.Readers;

namespace PridaRo.Utils
{
    /// <summary>
    /// Immutable IMAP connection options sampled before backup execution.
    /// </summary>
    internal sealed class ImapBackupOptions
    {
        public string Host { get; init; }
        public int Port { get; init; }
        public string UserName { get; init; }
        public string Secret { get; init; }
        public ImapAuthenticationType Authentication { get; init; }
        public ImapEncryptionType Encryption { get; init; }
    }
}
