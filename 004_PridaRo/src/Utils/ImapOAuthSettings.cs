namespace PridaRo.Utils;

/// <summary>
/// An OAuth 2.0 provider for IMAP sign-in: the app's client registration and the provider's endpoints.
/// </summary>
internal sealed class ImapOAuthSettings
{
    public string ClientId { get; init; }
    public string ClientSecret { get; init; }
    public string AuthorizationEndpoint { get; init; }
    public string TokenEndpoint { get; init; }
    /// <summary>Space-separated scopes.</summary>
    public string Scopes { get; init; }
    /// <summary>Extra query parameters for the authorization request ("a=b&amp;c=d").</summary>
    public string ExtraAuthorizationParameters { get; init; }
    /// <summary>Host of the loopback redirect URI the provider sends the code back to.</summary>
    public string LoopbackHost { get; init; } = "localhost";
}
