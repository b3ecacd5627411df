/*
 * Computes CRC-32 checksums with the Force.Crc32 algorithm and renders them as hex through
 * BouncyCastle's encoder. Overloads take a StorageFile, a file path, an open stream or a string.
 * Letter case differs: the StorageFile and string variants return lowercase hex, while the path
 * and stream variants return uppercase.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Windows.Storage;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Utilities.Encoders;


namespace PridaRo.Utils
{
    class CryptoUtils
    {
        
        public static async Task<String> CRC32Hash(Windows.Storage.StorageFile inFile)
        {
            // Open the file as a Stream to get a value
            using (Stream stream = await inFile.OpenStreamForReadAsync())
            {
                Force.Crc32.Crc32Algorithm crc32 = new Force.Crc32.Crc32Algorithm();
                // Reads the stream to its end inside the using block, which then closes it.
                var computedhash = crc32.ComputeHash(stream);

                String ccc = Org.BouncyCastle.Utilities.Encoders.Hex.ToHexString(computedhash).ToLower();
                return ccc;
            }
        }

        /// <summary>
        /// Contains no await, so the whole file is read on the caller's thread before the already
        /// completed task is returned. The file is opened read-only in FileMode.Open, so a missing
        /// path throws.
        /// </summary>
        public static async Task<String> CRC32Hash(String inFile)
        {

            using (FileStream stream = new System.IO.FileStream(inFile, FileMode.Open, FileAccess.Read))
            {

                Force.Crc32.Crc32Algorithm crc32 = new Force.Crc32.Crc32Algorithm();
                var computedhash = crc32.ComputeHash(stream);

                // The last ToUpper decides the result, so this overload yields uppercase hex.
                String ccc = Org.BouncyCastle.Utilities.Encoders.Hex.ToHexString(computedhash).ToLower().ToUpper(); ;
                return ccc;
            }
        }

        /// <summary>
        /// Hashes from the stream's current position to its end and leaves the stream open; the
        /// caller owns and disposes it.
        /// </summary>
        public static async Task<string> CRC32Hash(System.IO.Stream inStream)
        {
            Force.Crc32.Crc32Algorithm crc32 = new Force.Crc32.Crc32Algorithm();
            var computedhash = crc32.ComputeHash(inStream);

            String ccc = Org.BouncyCastle.Utilities.Encoders.Hex.ToHexString(computedhash).ToLower();

            await Task.Delay(2);

            return ccc.ToUpper();
        }

        public static String CRC32String(String input)
        {
            byte[] data;

            // Encoding.Unicode is UTF-16 little-endian, so the checksum differs from one taken
            // over the UTF-8 bytes of the same text.
            data = System.Text.Encoding.Unicode.GetBytes(input);

            Force.Crc32.Crc32Algorithm crc32 = new Force.Crc32.Crc32Algorithm();
            var computedhash = crc32.ComputeHash(data);

            return Org.BouncyCastle.Utilities.Encoders.Hex.ToHexString(computedhash).ToLower();
        }
    }
}
