/*
 * Sign-in methods for an IMAP account; Password is the zero default.
 */
namespace PridaRo.Utils;

internal enum ImapAuthenticationType
{
    Password,
    OAuth2,
}
