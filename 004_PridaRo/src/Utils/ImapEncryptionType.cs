/*
 * Encryption choices for an IMAP connection; Automatic is the zero default.
 */
namespace PridaRo.Utils;

internal enum ImapEncryptionType
{
    Automatic,
    None,
    SslTls,
    StartTls,
    StartTlsWhenAvailable,
}
