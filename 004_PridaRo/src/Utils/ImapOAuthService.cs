using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace PridaRo.Utils;

/// <summary>
/// Interactive OAuth 2.0 sign-in for IMAP (authorization code with PKCE and a loopback redirect):
/// the browser shows the provider's sign-in, the code comes back to a local listener and is exchanged
/// for an access token.
/// </summary>
internal static class ImapOAuthService
{
    public static async Task<string> AcquireAccessTokenAsync(ImapOAuthSettings settings, CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrWhiteSpace(settings.ClientId) || string.IsNullOrWhiteSpace(settings.AuthorizationEndpoint) ||
            string.IsNullOrWhiteSpace(settings.TokenEndpoint))
            throw new InvalidOperationException(StringUtils.GetResString("imapBackupOAuthIncomplete"));

        string host = string.IsNullOrWhiteSpace(settings.LoopbackHost) ? "localhost" : settings.LoopbackHost;
        string redirectUri = $"http://{host}:{GetFreePort()}/";
        string verifier = Base64Url(RandomNumberGenerator.GetBytes(32));
        string challenge = Base64Url(SHA256.HashData(Encoding.ASCII.GetBytes(verifier)));
        string state = Base64Url(RandomNumberGenerator.GetBytes(16));

        var query = new StringBuilder()
            .Append("client_id=").Append(Uri.EscapeDataString(settings.ClientId))
            .Append("&response_type=code")
            .Append("&redirect_uri=").Append(Uri.EscapeDataString(redirectUri))
            .Append("&scope=").Append(Uri.EscapeDataString(settings.Scopes ?? string.Empty))
            .Append("&state=").Append(state)
            .Append("&code_challenge=").Append(challenge)
            .Append("&code_challenge_method=S256");
        if (!string.IsNullOrWhiteSpace(settings.ExtraAuthorizationParameters))
            query.Append('&').Append(settings.ExtraAuthorizationParameters.TrimStart('&', '?'));
        string separator = settings.AuthorizationEndpoint.Contains('?') ? "&" : "?";

        using var listener = new HttpListener();
        listener.Prefixes.Add(redirectUri);
        listener.Start();
        Process.Start(new ProcessStartInfo(settings.AuthorizationEndpoint + separator + query) { UseShellExecute = true });

        var context = await listener.GetContextAsync().WaitAsync(TimeSpan.FromMinutes(5), cancellationToken);
        string code = context.Request.QueryString["code"];
        string error = context.Request.QueryString["error"];
        bool stateMatches = context.Request.QueryString["state"] == state;
        byte[] page = Encoding.UTF8.GetBytes("<html><body>" + WebUtility.HtmlEncode(
            StringUtils.GetResString(code != null && stateMatches ? "imapBackupOAuthBrowserDone" : "imapBackupOAuthBrowserFailed")) + "</body></html>");
        context.Response.ContentType = "text/html; charset=utf-8";
        await context.Response.OutputStream.WriteAsync(page, cancellationToken);
        context.Response.Close();

        if (!stateMatches || string.IsNullOrEmpty(code))
            throw new InvalidOperationException(error ?? StringUtils.GetResString("imapBackupOAuthBrowserFailed"));

        var form = new Dictionary<string, string>
        {
            ["grant_type"] = "authorization_code",
            ["code"] = code,
            ["redirect_uri"] = redirectUri,
            ["client_id"] = settings.ClientId,
            ["code_verifier"] = verifier
        };
        if (!string.IsNullOrEmpty(settings.ClientSecret))
            form["client_secret"] = settings.ClientSecret;

        using var http = new HttpClient();
        using var response = await http.PostAsync(settings.TokenEndpoint, new FormUrlEncodedContent(form), cancellationToken);
        var json = JObject.Parse(await response.Content.ReadAsStringAsync(cancellationToken));
        string token = (string)json["access_token"];
        if (!response.IsSuccessStatusCode || string.IsNullOrEmpty(token))
            throw new InvalidOperationException((string)json["error_description"] ?? (string)json["error"] ?? response.ReasonPhrase);
        return token;
    }

    private static int GetFreePort()
    {
        var socket = new TcpListener(IPAddress.Loopback, 0);
        socket.Start();
        int port = ((IPEndPoint)socket.LocalEndpoint).Port;
        socket.Stop();
        return port;
    }

    private static string Base64Url(byte[] data) =>
        Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
}
