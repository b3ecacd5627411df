/*
 * Reads and writes extraction logs in a Documents subfolder or a given folder, optionally wrapped
 * in Windows data protection. An encrypted log is an eight-byte ASCII header followed by the
 * protected bytes. SaveAsync writes that envelope and ReadEncryptedAsync checks it before
 * unprotecting.
 */
using System.Buffers.Binary;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Windows.Security.Cryptography;
using Windows.Security.Cryptography.DataProtection;

namespace PridaRo.Utils;

internal static class ExtractionLogStore
{
    internal static async Task<string> ReadEncryptedAsync(string path)
    {
        using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, 65_536, true);
        // The file must be larger than the eight-byte header and at most 64 MiB (67,108,864
        // bytes), so the checked int cast below cannot overflow.
        if (stream.Length <= 8 || stream.Length > 67_108_864) throw new InvalidDataException("Invalid encrypted log size.");
        var data = new byte[checked((int)stream.Length)];
        await stream.ReadExactlyAsync(data);
        if (!data.AsSpan(0, 8).SequenceEqual("ZGXLOG1\n"u8)) throw new InvalidDataException("Unsupported encrypted log format.");
        var protectedBuffer = CryptographicBuffer.CreateFromByteArray(data[8..]);
        // No descriptor is passed because unprotecting reads the protection scope stored in the
        // protected data.
        var unprotected = await new DataProtectionProvider().UnprotectAsync(protectedBuffer);
        CryptographicBuffer.CopyToByteArray(unprotected, out var clear);
        // Strict UTF-8 decoding throws on invalid bytes instead of substituting replacement
        // characters.
        return new UTF8Encoding(false, true).GetString(clear);
    }

    internal static async Task<string> SaveAsync(string archive, string contents, bool encrypted, string? folder = null)
    {
        folder ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ZG_Logs");
        // A millisecond timestamp plus a GUID keeps two saves in the same instant from overwriting
        // each other.
        var path = Path.Combine(folder, $"Extraction_{DateTime.Now:yyyyMMdd_HHmmss_fff}_{Guid.NewGuid():N}" + (encrypted ? ".zglog" : ".log"));
        var data = Encoding.UTF8.GetBytes(contents);
        if (encrypted)
        {
            var buffer = CryptographicBuffer.CreateFromByteArray(data);
            // LOCAL=user scopes the data to the current Windows user on this machine.
            var protectedBuffer = await new DataProtectionProvider("LOCAL=user").ProtectAsync(buffer);
            CryptographicBuffer.CopyToByteArray(protectedBuffer, out data);
            var header = Encoding.ASCII.GetBytes("ZGXLOG1\n");
            var envelope = new byte[header.Length + data.Length];
            header.CopyTo(envelope, 0);
            data.CopyTo(envelope, header.Length);
            data = envelope;
        }
        // The folder is created only now, so a failed encryption leaves nothing on disk.
        Directory.CreateDirectory(folder);
        await File.WriteAllBytesAsync(path, data);
        return path;
    }
}
