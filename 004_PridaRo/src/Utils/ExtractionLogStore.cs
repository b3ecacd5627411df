/*
 * Saves extraction logs either as plain UTF-8 or encrypted with Windows data protection for the
 * current user, and reads the encrypted form back. An encrypted file is an 8-byte ASCII marker
 * followed by the protected bytes; ReadEncryptedAsync checks that marker before asking Windows to
 * decrypt.
 */
using System.Text;

using Windows.Security.Cryptography;
using Windows.Security.Cryptography.DataProtection;
using Windows.Storage.Streams;

namespace PridaRo.Utils;

/// <summary>Provides one Windows-user protected private log format.</summary>
internal static class ExtractionLogStore
{
  internal static async Task<string> ReadEncryptedAsync(string path)
  {
    using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, 65536, true);
    // At least one byte must follow the 8-byte marker, and the 64 MiB cap keeps the whole file
    // within one byte array.
    if (stream.Length <= 8 || stream.Length > 67_108_864)
      throw new InvalidDataException("Invalid encrypted log size.");
    byte[] file = new byte[(int)stream.Length];
    await stream.ReadExactlyAsync(file);
    if (!file.AsSpan(0, 8).SequenceEqual("ZGXLOG1\n"u8))
      throw new InvalidDataException("Unsupported encrypted log format.");
    // The provider is created without a descriptor, because decryption reads the protection scope
    // stored in the blob itself.
    IBuffer buffer = await new DataProtectionProvider().UnprotectAsync(CryptographicBuffer.CreateFromByteArray(file[8..]));
    CryptographicBuffer.CopyToByteArray(buffer, out var plain);
    // This decoder throws on invalid UTF-8 instead of substituting replacement characters.
    return new UTF8Encoding(false, true).GetString(plain);
  }

  internal static async Task<string> SaveAsync(string archive, string contents, bool encrypted, string? folder = null)
  {
    // When no folder is given, logs go to ZG_Logs under the user's Documents folder, which is
    // created on demand.
    folder ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ZG_Logs");
    // Local time to the millisecond plus a GUID keeps names distinct even across rapid saves.
    string file = Path.Combine(folder,
      $"Extraction_{DateTime.Now:yyyyMMdd_HHmmss_fff}_{Guid.NewGuid():N}" + (encrypted ? ".zglog" : ".log"));
    byte[] bytes = Encoding.UTF8.GetBytes(contents);
    if (encrypted)
    {
      // LOCAL=user ties the protected data to the current Windows user, so only that user can read
      // it back.
      IBuffer buffer = await new DataProtectionProvider("LOCAL=user").ProtectAsync(CryptographicBuffer.CreateFromByteArray(bytes));
      CryptographicBuffer.CopyToByteArray(buffer, out bytes);
      byte[] magic = Encoding.ASCII.GetBytes("ZGXLOG1\n");
      byte[] final = new byte[magic.Length + bytes.Length];
      magic.CopyTo(final, 0);
      bytes.CopyTo(final, magic.Length);
      bytes = final;
    }
    Directory.CreateDirectory(folder);
    await File.WriteAllBytesAsync(file, bytes);
    return file;
  }
}
