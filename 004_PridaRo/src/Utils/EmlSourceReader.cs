/*
 * Reads an .eml file's raw text with every line ending made CRLF, returning an empty string for a
 * blank or missing path.
 */
namespace PridaRo.Utils;

internal static class EmlSourceReader
{
  public static async Task<string> ReadRawAsync(string emlPath)
  {
    if (string.IsNullOrWhiteSpace(emlPath) || !File.Exists(emlPath))
      return string.Empty;

    byte[] bytes = await File.ReadAllBytesAsync(emlPath);
    return NormalizeLineEndings(System.Text.Encoding.Latin1.GetString(bytes));
  }

  /// <summary>
  /// Latin-1 maps each byte to one character, so no byte is lost. Endings are folded to LF and then
  /// expanded, e.g. "a\rb\nc\r\n" becomes "a\r\nb\r\nc\r\n".
  /// </summary>
  private static string NormalizeLineEndings(string text) =>
    text.Replace("\r\n", "\n").Replace('\r', '\n').Replace("\n", "\r\n");
}
