using System.Text.Json;
using System.Text.Json.Serialization;
using Windows.Storage;

namespace PridaRo.Code;

/// <summary>
/// The values of an archive signature (dlgCompression signature tab): who signed, when (local
/// DateTime ticks), a message and the picture as base64.
/// </summary>
public sealed class ZgSignParams
{
    public string Name { get; set; }
    public string LastName { get; set; }
    public string Email { get; set; }
    public string Web { get; set; }
    public long DateAndTime { get; set; }
    public string Message { get; set; }
    public string UserPic { get; set; }
}

/// <summary>The short user card written as user.json (version, name, e-mail, job, company, picture).</summary>
public sealed record ZgSignInfo(int Version, string Name, string Email, string Profession, string Company, string Picture);

[JsonSerializable(typeof(ZgSignInfo))]
[JsonSerializable(typeof(ZgSignParams))]
internal sealed partial class ZgSignJsonSerializerContext : JsonSerializerContext
{
}

/// <summary>Writes the signature file (zgsign.json) that goes into the archive.</summary>
public static class ZgSign
{
    public static string ToJson(ZgSignParams sign) =>
        JsonSerializer.Serialize(sign, new ZgSignJsonSerializerContext(new JsonSerializerOptions { WriteIndented = true }).ZgSignParams);

    public static async Task CreateSignJson(ZgSignParams sign, StorageFile file)
    {
        await FileIO.WriteTextAsync(file, ToJson(sign));
    }
}
