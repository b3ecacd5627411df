namespace PridaRo.Utils;

/// <summary>
/// The outer compression of a tar archive, in the order of dlgCompression's
/// cbTarExternalCompression items (the index is the value).
/// </summary>
public enum TarExternalCompressionKind
{
    None,
    GZip,
    BZip2,
    Z,
    Xz,
}
