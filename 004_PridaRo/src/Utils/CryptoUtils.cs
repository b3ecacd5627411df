/*
 * Computes digests of files, streams, byte arrays and strings with BouncyCastle and Force.Crc32
 * and returns them as hex text; it also encrypts and decrypts strings with AES and builds a hashed
 * database password string and a hardware ID string. File hashes come by one of two paths: a
 * worker thread streams the file in fixed-size chunks through a digest, or the whole file is read
 * into memory and handed to the byte-array variants. CalcHashByAlgoName maps an integer ID onto
 * one of these methods and chooses the path. Each call creates its own digest, so calls share only
 * the two constant buffer sizes. EncryptString and DecryptString derive the same key and IV, so
 * text encrypted by one can be read by the other only while the account name they read stays the
 * same.
 */
using Force.Crc32;
using System.Security.Cryptography;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.System.Profile;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Utilities.Encoders;

namespace PridaRo.Utils
{
    /// <summary>
    /// Stateless static helpers; every method builds its own digest or cipher objects and releases
    /// them before it returns.
    /// </summary>
    internal class CryptoUtils
    {
        /// <summary>
        /// Buffer size in bytes that GetByteArrayForHashing passes to CopyToAsync when it loads a
        /// whole file into memory.
        /// </summary>
        private const int ArchiveHashBufferSize = 800000;
        /// <summary>
        /// Size in bytes of the chunk buffer that every streaming file hash allocates per call, so
        /// each call holds up to 800000 bytes besides the file data.
        /// </summary>
        private const int buffSize = 800000;

        /// <summary>
        /// Streams a StorageFile through SHA-256 and returns 64 lowercase hex characters, two for
        /// each of the 32 digest bytes.
        /// </summary>
        public static async Task<string> Sha256FileHash(StorageFile inFile)
        {
            string HashEx = string.Empty;
            // Task.Run unwraps the async lambda's task, so this await waits until HashEx is set.
            // The blocking reads and digest work then run on a pool thread rather than the
            // caller's thread.
            await Task.Run(async () =>
            {
                Stream inStream = await inFile.OpenStreamForReadAsync();

                Sha256Digest sha256 = new();
                // Rewinds the stream so the digest always covers the file from its first byte.
                inStream.Seek(0, SeekOrigin.Begin);
                var buffer = new byte[buffSize];
                var bytesRead = 0;
                var totalBytesRead = 0;
                // Read may return fewer bytes than asked for and returns 0 only at end of stream.
                // A 1,000,000-byte file might be read as 800000, then 200000, then 0.
                while ((bytesRead = inStream.Read(buffer, 0, buffSize)) != 0)
                {
                    // Only the bytesRead bytes filled by this read are hashed, so stale buffer
                    // contents from an earlier, larger read never reach the digest.
                    sha256.BlockUpdate(buffer, 0, bytesRead);
                    totalBytesRead += bytesRead;
                }
                var hash = new byte[sha256.GetDigestSize()];
                // DoFinal pads the input, writes the digest into hash and resets the digest
                // object.
                sha256.DoFinal(hash, 0);
                inStream.Dispose();
                // HashEx is captured by the lambda and read by the outer method only after the
                // awaited task completes.
                HashEx = Hex.ToHexString(hash).ToLower();
            });
            return HashEx;
        }

        /// <summary>
        /// Same as the StorageFile overload, but opens the path with FileStream, so the process
        /// needs System.IO read access to that path.
        /// </summary>
        public static async Task<string> Sha256FileHash(string inFile)
        {
            string HashEx = string.Empty;
            await Task.Run(async () =>
            {
                FileStream inStream = new(inFile, FileMode.Open, FileAccess.Read);

                Sha256Digest sha256 = new();
                inStream.Seek(0, SeekOrigin.Begin);
                var buffer = new byte[buffSize];
                var bytesRead = 0;
                var totalBytesRead = 0;
                while ((bytesRead = inStream.Read(buffer, 0, buffSize)) != 0)
                {
                    sha256.BlockUpdate(buffer, 0, bytesRead);
                    totalBytesRead += bytesRead;
                }
                var hash = new byte[sha256.GetDigestSize()];
                sha256.DoFinal(hash, 0);
                inStream.Dispose();
                HashEx = Hex.ToHexString(hash).ToLower();
            });
            return HashEx;
        }

        /// <summary>
        /// Returns the CRC-32 of a StorageFile as 8 lowercase hex characters, one pair for each of
        /// the 4 checksum bytes. The checksum is computed synchronously after the stream opens, and
        /// the using declaration disposes the stream when the method returns.
        /// </summary>
        public static async Task<string> CRC32Hash(StorageFile inFile)
        {
            using Stream inStream = await inFile.OpenStreamForReadAsync();

            Crc32Algorithm crc32 = new();
            // ComputeHash reads from the stream's current position to its end and returns the
            // 4-byte checksum.
            byte[] hash = crc32.ComputeHash(inStream);
            var rawCrc = Hex.ToHexString(hash).ToLower();
            return rawCrc;
        }

        /// <summary>
        /// Path-based CRC-32. Unlike the StorageFile overload, it returns uppercase hex, for
        /// example "1A2B3C4D" rather than "1a2b3c4d".
        /// </summary>
        public static async Task<string> CRC32Hash(string inFile)
        {
            using FileStream inStream = new(inFile, FileMode.Open, FileAccess.Read);

            Crc32Algorithm crc32 = new();
            byte[] hash = crc32.ComputeHash(inStream);
            // The final ToUpper decides the case, so the result is uppercase hex.
            var rawCrc = Hex.ToHexString(hash).ToLower().ToUpper();
            return rawCrc;
        }

        /// <summary>
        /// Hashes a caller-owned stream from its current position without rewinding or disposing
        /// it, so the caller must position and dispose the stream. The result is uppercase hex.
        /// </summary>
        public static async Task<string> CRC32Hash(Stream inStream)
        {
            Crc32Algorithm crc32 = new();
            byte[] hash = crc32.ComputeHash(inStream);
            var rawCrc = Hex.ToHexString(hash).ToLower();
            int delaytime = 2;
            // Waits 2 milliseconds before the result is returned.
            await Task.Delay(delaytime);
            return rawCrc.ToUpper();
        }

        /// <summary>
        /// CRC-32 of a string's text, returned as 8 lowercase hex characters.
        /// </summary>
        public static string CRC32String(string input)
        {
            // Encoding.Unicode is UTF-16 little-endian, so "AB" becomes the four bytes 41 00 42
            // 00. The checksum therefore differs from one over the UTF-8 or ASCII bytes of the
            // same text.
            byte[] buffer = Encoding.Unicode.GetBytes(input);

            Crc32Algorithm crc32 = new();
            byte[] hash = crc32.ComputeHash(buffer);
            var rawCrc = Hex.ToHexString(hash).ToLower();
            return rawCrc;
        }

        /// <summary>
        /// Compares an expected CRC string against the checksum of the file at path cInFile.
        /// </summary>
        public static async Task<bool> CompareCrc32(string cPacked, string cInFile)
        {
            var Crc32InFile = await CRC32Hash(cInFile);

            // CRC32Hash(string) returns uppercase, so both sides are lowercased before the ordinal
            // Equals. That way "1A2B3C4D" matches "1a2b3c4d"; any other difference, including
            // extra whitespace, gives false.
            return cPacked.ToLower().Equals(Crc32InFile.ToLower());
        }

        /// <summary>
        /// Loads the entire file into a byte array for the byte-hash methods. Memory use grows with
        /// file size, and for a short time there are two copies: the MemoryStream buffer and the
        /// array from ToArray.
        /// </summary>
        public static async Task<byte[]> GetByteArrayForHashing(StorageFile inFile)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (Stream inStream = await inFile.OpenStreamForReadAsync())
                {
                    inStream.Seek(0, SeekOrigin.Begin);
                    // Copies from the start to the end of the file, because the stream was rewound
                    // first.
                    await inStream.CopyToAsync(ms, ArchiveHashBufferSize);

                    return ms.ToArray();
                }
            }
        }

        /// <summary>
        /// Streams a StorageFile through MD5 and returns 32 lowercase hex characters for the
        /// 16-byte digest.
        /// </summary>
        public static async Task<string> MD5FileHash(StorageFile inFile)
        {
            string HashEx = string.Empty;
            await Task.Run(async () =>
            {
                Stream inStream = await inFile.OpenStreamForReadAsync();

                MD5Digest md5 = new();
                inStream.Seek(0, SeekOrigin.Begin);
                var buffer = new byte[buffSize];
                var bytesRead = 0;
                var totalBytesRead = 0;
                while ((bytesRead = inStream.Read(buffer, 0, buffSize)) != 0)
                {
                    md5.BlockUpdate(buffer, 0, bytesRead);
                    totalBytesRead += bytesRead;
                }
                var hash = new byte[md5.GetDigestSize()];
                md5.DoFinal(hash, 0);
                inStream.Dispose();
                HashEx = Hex.ToHexString(hash).ToLower();
            });
            return HashEx;
        }

        /// <summary>
        /// Delegates to the path overload, so it relies on inFile.Path being a path that FileStream
        /// can open.
        /// </summary>
        public static async Task<string> Sha1FileHash(StorageFile inFile)
        {
            return await Sha1FileHash(inFile.Path);
        }

        /// <summary>
        /// Streams the file at a path through SHA-1 and returns 40 lowercase hex characters for the
        /// 20-byte digest.
        /// </summary>
        public static async Task<string> Sha1FileHash(string inFile)
        {
            string HashEx = string.Empty;
            // This lambda is synchronous and is passed to Task.Run as an Action; the awaited task
            // completes once HashEx is set.
            await Task.Run(() =>
            {
                using FileStream inStream = new(inFile, FileMode.Open, FileAccess.Read);
                Sha1Digest sha1 = new();
                inStream.Seek(0, SeekOrigin.Begin);
                var buffer = new byte[buffSize];
                var bytesRead = 0;
                var totalBytesRead = 0;
                while ((bytesRead = inStream.Read(buffer, 0, buffSize)) != 0)
                {
                    sha1.BlockUpdate(buffer, 0, bytesRead);
                    totalBytesRead += bytesRead;
                }
                var hash = new byte[sha1.GetDigestSize()];
                sha1.DoFinal(hash, 0);
                inStream.Dispose();
                HashEx = Hex.ToHexString(hash).ToLower();
            });
            return HashEx;
        }

        /// <summary>
        /// Streaming SHA-224 of a StorageFile; 28 digest bytes become 56 hex characters.
        /// </summary>
        public static async Task<string> Sha224FileHash(StorageFile inFile)
        {
            string HashEx = string.Empty;
            await Task.Run(async () =>
            {
                Stream inStream = await inFile.OpenStreamForReadAsync();
                Sha224Digest sha224 = new();
                inStream.Seek(0, SeekOrigin.Begin);
                var buffer = new byte[buffSize];
                var bytesRead = 0;
                var totalBytesRead = 0;
                while ((bytesRead = inStream.Read(buffer, 0, buffSize)) != 0)
                {
                    sha224.BlockUpdate(buffer, 0, bytesRead);
                    totalBytesRead += bytesRead;
                }
                var hash = new byte[sha224.GetDigestSize()];
                sha224.DoFinal(hash, 0);
                inStream.Dispose();
                HashEx = Hex.ToHexString(hash).ToLower();
            });
            return HashEx;
        }

        /// <summary>
        /// Streaming SHA-384 of a StorageFile; 48 digest bytes become 96 hex characters.
        /// </summary>
        public static async Task<string> Sha384FileHash(StorageFile inFile)
        {
            string HashEx = string.Empty;
            await Task.Run(async () =>
            {
                Stream inStream = await inFile.OpenStreamForReadAsync();
                Sha384Digest sha384 = new();
                inStream.Seek(0, SeekOrigin.Begin);
                var buffer = new byte[buffSize];
                var bytesRead = 0;
                var totalBytesRead = 0;
                while ((bytesRead = inStream.Read(buffer, 0, buffSize)) != 0)
                {
                    sha384.BlockUpdate(buffer, 0, bytesRead);
                    totalBytesRead += bytesRead;
                }
                var hash = new byte[sha384.GetDigestSize()];
                sha384.DoFinal(hash, 0);
                inStream.Dispose();
                HashEx = Hex.ToHexString(hash).ToLower();
            });
            return HashEx;
        }

        /// <summary>
        /// Streaming SHA-512 of a StorageFile; 64 digest bytes become 128 hex characters.
        /// </summary>
        public static async Task<string> Sha512FileHash(StorageFile inFile)
        {
            string HashEx = string.Empty;
            await Task.Run(async () =>
            {
                Stream inStream = await inFile.OpenStreamForReadAsync();
                Sha512Digest sha512 = new();
                inStream.Seek(0, SeekOrigin.Begin);
                var buffer = new byte[buffSize];
                var bytesRead = 0;
                var totalBytesRead = 0;
                while ((bytesRead = inStream.Read(buffer, 0, buffSize)) != 0)
                {
                    sha512.BlockUpdate(buffer, 0, bytesRead);
                    totalBytesRead += bytesRead;
                }
                var hash = new byte[sha512.GetDigestSize()];
                sha512.DoFinal(hash, 0);
                inStream.Dispose();
                HashEx = Hex.ToHexString(hash).ToLower();
            });
            return HashEx;
        }

        /// <summary>
        /// Tiger hash of a StorageFile, computed through its Path with the path overload.
        /// </summary>
        public static async Task<string> TigerFileHash(StorageFile inFile)
        {
            return await TigerFileHash(inFile.Path);
        }

        /// <summary>
        /// Streams the file at a path through Tiger and returns 48 hex characters for the 24-byte
        /// digest.
        /// </summary>
        public static async Task<string> TigerFileHash(string inFile)
        {
            string HashEx = string.Empty;
            await Task.Run(async () =>
            {
                FileStream inStream = new(inFile, FileMode.Open, FileAccess.Read);
                TigerDigest tiger = new();
                inStream.Seek(0, SeekOrigin.Begin);
                var buffer = new byte[buffSize];
                var bytesRead = 0;
                var totalBytesRead = 0;
                while ((bytesRead = inStream.Read(buffer, 0, buffSize)) != 0)
                {
                    tiger.BlockUpdate(buffer, 0, bytesRead);
                    totalBytesRead += bytesRead;
                }
                var hash = new byte[tiger.GetDigestSize()];
                tiger.DoFinal(hash, 0);
                inStream.Dispose();
                HashEx = Hex.ToHexString(hash).ToLower();
            });
            return HashEx;
        }

        /// <summary>
        /// Whirlpool hash of a StorageFile, computed through its Path with the path overload.
        /// </summary>
        public static async Task<string> WhirlpoolFileHash(StorageFile inFile)
        {
            return await WhirlpoolFileHash(inFile.Path);
        }

        /// <summary>
        /// Streams the file at a path through Whirlpool and returns 128 hex characters for the
        /// 64-byte digest.
        /// </summary>
        public static async Task<string> WhirlpoolFileHash(string inFile)
        {
            string HashEx = string.Empty;
            await Task.Run(async () =>
            {
                FileStream inStream = new(inFile, FileMode.Open, FileAccess.Read);
                WhirlpoolDigest whirlpool = new();
                inStream.Seek(0, SeekOrigin.Begin);
                var buffer = new byte[buffSize];
                var bytesRead = 0;
                var totalBytesRead = 0;
                while ((bytesRead = inStream.Read(buffer, 0, buffSize)) != 0)
                {
                    whirlpool.BlockUpdate(buffer, 0, bytesRead);
                    totalBytesRead += bytesRead;
                }
                var hash = new byte[whirlpool.GetDigestSize()];
                whirlpool.DoFinal(hash, 0);
                inStream.Dispose();
                HashEx = Hex.ToHexString(hash).ToLower();
            });
            return HashEx;
        }

        /// <summary>
        /// SHA-3 of a StorageFile, with aSize as the output length in bits, computed through its
        /// Path.
        /// </summary>
        public static async Task<string> Sha3FileHash(StorageFile inFile, int aSize)
        {
            return await Sha3FileHash(inFile.Path, aSize);
        }

        /// <summary>
        /// Streams the file at a path through SHA-3 with the output length aSize in bits. With 256,
        /// for example, the result is 32 bytes and 64 hex characters.
        /// </summary>
        public static async Task<string> Sha3FileHash(string inFile, int aSize)
        {
            string HashEx = string.Empty;
            await Task.Run(async () =>
            {
                FileStream inStream = new(inFile, FileMode.Open, FileAccess.Read);
                // aSize sets the digest length, so GetDigestSize below returns aSize / 8 bytes.
                Sha3Digest sha3 = new(aSize);
                inStream.Seek(0, SeekOrigin.Begin);
                var buffer = new byte[buffSize];
                var bytesRead = 0;
                var totalBytesRead = 0;
                while ((bytesRead = inStream.Read(buffer, 0, buffSize)) != 0)
                {
                    sha3.BlockUpdate(buffer, 0, bytesRead);
                    totalBytesRead += bytesRead;
                }
                var hash = new byte[sha3.GetDigestSize()];
                sha3.DoFinal(hash, 0);
                inStream.Dispose();
                HashEx = Hex.ToHexString(hash).ToLower();
            });
            return HashEx;
        }

        /// <summary>
        /// Streaming RIPEMD hash of a StorageFile whose variant is chosen by aSize in bits.
        /// </summary>
        public static async Task<string> RipeMDFileHash(StorageFile inFile, int aSize)
        {
            string HashEx = string.Empty;
            await Task.Run(async () =>
            {
                Stream inStream = await inFile.OpenStreamForReadAsync();
                GeneralDigest mainAlgo = null;

                // Only 128, 160, 256 and 320 select a digest. For any other size mainAlgo stays
                // null and the first call on it throws NullReferenceException, which surfaces
                // through the await.
                switch (aSize)
                {
                    case 128:
                        mainAlgo = new RipeMD128Digest();
                        break;
                    case 160:
                        mainAlgo = new RipeMD160Digest();
                        break;
                    case 256:
                        mainAlgo = new RipeMD256Digest();
                        break;
                    case 320:
                        mainAlgo = new RipeMD320Digest();
                        break;
                    default:
                        break;
                }

                // The rewind and read loop match the other streaming hashes. Only the digest
                // differs, and it is called through its GeneralDigest base type.
                inStream.Seek(0, SeekOrigin.Begin);
                var buffer = new byte[buffSize];
                var bytesRead = 0;
                var totalBytesRead = 0;
                while ((bytesRead = inStream.Read(buffer, 0, buffSize)) != 0)
                {
                    mainAlgo.BlockUpdate(buffer, 0, bytesRead);
                    totalBytesRead += bytesRead;
                }
                var hash = new byte[mainAlgo.GetDigestSize()];
                mainAlgo.DoFinal(hash, 0);
                inStream.Dispose();
                HashEx = Hex.ToHexString(hash).ToLower();
            });
            return HashEx;
        }

        /// <summary>
        /// MD5 of an in-memory byte array as lowercase hex; CalcHashByAlgoName uses it when
        /// UseByteArray is set.
        /// </summary>
        public static string MD5ByteHash(byte[] input)
        {
            MD5Digest md5 = new();
            byte[] hash;
            // The finally block finalizes the digest even if BlockUpdate throws, for example on a
            // null input, but the exception still propagates and the return is not reached.
            try
            {
                md5.BlockUpdate(input, 0, input.Length);
            }
            finally
            {
                hash = new byte[md5.GetDigestSize()];
                md5.DoFinal(hash, 0);
            }
            return Hex.ToHexString(hash).ToLower();
        }

        /// <summary>
        /// SHA-1 of a byte array. The byte-hash methods from here to WhirlpoolByteHash differ only
        /// in the digest they create, and each gives the same hex as its streaming counterpart for
        /// the same bytes.
        /// </summary>
        public static string Sha1ByteHash(byte[] input)
        {
            Sha1Digest sha1 = new();
            byte[] hash;
            try
            {
                sha1.BlockUpdate(input, 0, input.Length);
            }
            finally
            {
                hash = new byte[sha1.GetDigestSize()];
                sha1.DoFinal(hash, 0);
            }
            return Hex.ToHexString(hash).ToLower();
        }

        public static string Sha224ByteHash(byte[] input)
        {
            Sha224Digest sha224 = new();
            byte[] hash;
            try
            {
                sha224.BlockUpdate(input, 0, input.Length);
            }
            finally
            {
                hash = new byte[sha224.GetDigestSize()];
                sha224.DoFinal(hash, 0);
            }
            return Hex.ToHexString(hash).ToLower();
        }

        public static string Sha256ByteHash(byte[] input)
        {
            Sha256Digest sha256 = new();
            byte[] hash;
            try
            {
                sha256.BlockUpdate(input, 0, input.Length);
            }
            finally
            {
                hash = new byte[sha256.GetDigestSize()];
                sha256.DoFinal(hash, 0);
            }
            return Hex.ToHexString(hash).ToLower();
        }

        public static string Sha384ByteHash(byte[] input)
        {
            Sha384Digest sha384 = new();
            byte[] hash;
            try
            {
                sha384.BlockUpdate(input, 0, input.Length);
            }
            finally
            {
                hash = new byte[sha384.GetDigestSize()];
                sha384.DoFinal(hash, 0);
            }
            return Hex.ToHexString(hash).ToLower();
        }

        public static string Sha512ByteHash(byte[] input)
        {
            Sha512Digest sha512 = new();
            byte[] hash;
            try
            {
                sha512.BlockUpdate(input, 0, input.Length);
            }
            finally
            {
                hash = new byte[sha512.GetDigestSize()];
                sha512.DoFinal(hash, 0);
            }
            return Hex.ToHexString(hash).ToLower();
        }

        public static string TigerByteHash(byte[] input)
        {
            TigerDigest tiger = new();
            byte[] hash;
            try
            {
                tiger.BlockUpdate(input, 0, input.Length);
            }
            finally
            {
                hash = new byte[tiger.GetDigestSize()];
                tiger.DoFinal(hash, 0);
            }
            return Hex.ToHexString(hash).ToLower();
        }

        public static string WhirlpoolByteHash(byte[] input)
        {
            WhirlpoolDigest whirlpool = new();
            byte[] hash;
            try
            {
                whirlpool.BlockUpdate(input, 0, input.Length);
            }
            finally
            {
                hash = new byte[whirlpool.GetDigestSize()];
                whirlpool.DoFinal(hash, 0);
            }
            return Hex.ToHexString(hash).ToLower();
        }

        /// <summary>
        /// SHA-3 of a byte array with output length aSize in bits. CalcHashByAlgoName passes 224,
        /// 256 or 512.
        /// </summary>
        public static string Sha3ByteHash(byte[] input, int aSize)
        {
            Sha3Digest sha3 = new(aSize);
            byte[] hash;
            try
            {
                sha3.BlockUpdate(input, 0, input.Length);
            }
            finally
            {
                hash = new byte[sha3.GetDigestSize()];
                sha3.DoFinal(hash, 0);
            }
            return Hex.ToHexString(hash).ToLower();
        }

        /// <summary>
        /// RIPEMD of a byte array whose variant is chosen by aSize, for example 320 gives 40 bytes
        /// and 80 hex characters.
        /// </summary>
        public static string RipeMDByteHash(byte[] input, int aSize)
        {
            GeneralDigest mainAlgo = null;

            // For a size other than 128, 160, 256 or 320, mainAlgo stays null. BlockUpdate throws
            // inside the try, and the call in the finally throws again, so the caller sees a
            // NullReferenceException.
            switch (aSize)
            {
                case 128:
                    mainAlgo = new RipeMD128Digest();
                    break;
                case 160:
                    mainAlgo = new RipeMD160Digest();
                    break;
                case 256:
                    mainAlgo = new RipeMD256Digest();
                    break;
                case 320:
                    mainAlgo = new RipeMD320Digest();
                    break;
                default:
                    break;
            }

            byte[] hash;
            try
            {
                mainAlgo.BlockUpdate(input, 0, input.Length);
            }
            finally
            {
                hash = new byte[mainAlgo.GetDigestSize()];
                mainAlgo.DoFinal(hash, 0);
            }
            return Hex.ToHexString(hash).ToLower();
        }

        /// <summary>
        /// Maps AlgoID to an algorithm and hashes inFile. IDs 0 to 5 are MD5, SHA-1, SHA-224,
        /// SHA-256, SHA-384 and SHA-512, and 6 to 14 are as marked. Any other ID falls to default
        /// and returns an empty string.
        /// </summary>
        public static async Task<string> CalcHashByAlgoName(int AlgoID, StorageFile inFile, bool UseByteArray)
        {
            string computedHash = string.Empty;

            // When UseByteArray is true, the file is read fully into memory once and then hashed
            // by the byte-array methods. Otherwise the streaming methods read it in 800000-byte
            // chunks. Both paths give the same lowercase hex for the same file contents.
            if (UseByteArray)
            {
                var byteArr = await GetByteArrayForHashing(inFile);
                // For example, AlgoID 7 selects SHA-3 with 256 bits and yields 64 hex characters.
                switch (AlgoID)
                {
                    case 0:
                        computedHash = MD5ByteHash(byteArr);
                        break;
                    case 1:
                        computedHash = Sha1ByteHash(byteArr);
                        break;
                    case 2:
                        computedHash = Sha224ByteHash(byteArr);
                        break;
                    case 3:
                        computedHash = Sha256ByteHash(byteArr);
                        break;
                    case 4:
                        computedHash = Sha384ByteHash(byteArr);
                        break;
                    case 5:
                        computedHash = Sha512ByteHash(byteArr);
                        break;
                    case 6: //Sha3_224
                        computedHash = Sha3ByteHash(byteArr, 224);
                        break;
                    case 7: //Sha3_256
                        computedHash = Sha3ByteHash(byteArr, 256);
                        break;
                    case 8: //Sha3_512
                        computedHash = Sha3ByteHash(byteArr, 512);
                        break;
                    case 9: //RIPEMD-128
                        computedHash = RipeMDByteHash(byteArr, 128);
                        break;
                    case 10: //RIPEMD-160
                        computedHash = RipeMDByteHash(byteArr, 160);
                        break;
                    case 11: //RIPEMD-256
                        computedHash = RipeMDByteHash(byteArr, 256);
                        break;
                    case 12: //RIPEMD-320
                        computedHash = RipeMDByteHash(byteArr, 320);
                        break;
                    case 13: //Tiger
                        computedHash = TigerByteHash(byteArr);
                        break;
                    case 14: //Whirlpool
                        computedHash = WhirlpoolByteHash(byteArr);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // IDs 1, 6 to 8, 13 and 14 go through overloads that reopen the file by
                // inFile.Path with FileStream. The others read it through OpenStreamForReadAsync.
                switch (AlgoID)
                {
                    case 0:
                        computedHash = await MD5FileHash(inFile);
                        break;
                    case 1:
                        computedHash = await Sha1FileHash(inFile);
                        break;
                    case 2:
                        computedHash = await Sha224FileHash(inFile);
                        break;
                    case 3:
                        computedHash = await Sha256FileHash(inFile);
                        break;
                    case 4:
                        computedHash = await Sha384FileHash(inFile);
                        break;
                    case 5:
                        computedHash = await Sha512FileHash(inFile);
                        break;
                    case 6: //Sha3_224
                        computedHash = await Sha3FileHash(inFile, 224);
                        break;
                    case 7: //Sha3_256
                        computedHash = await Sha3FileHash(inFile, 256);
                        break;
                    case 8: //Sha3_512
                        computedHash = await Sha3FileHash(inFile, 512);
                        break;
                    case 9: //RIPEMD-128
                        computedHash = await RipeMDFileHash(inFile, 128);
                        break;
                    case 10: //RIPEMD-160
                        computedHash = await RipeMDFileHash(inFile, 160);
                        break;
                    case 11: //RIPEMD-256
                        computedHash = await RipeMDFileHash(inFile, 256);
                        break;
                    case 12: //RIPEMD-320
                        computedHash = await RipeMDFileHash(inFile, 320);
                        break;
                    case 13: //Tiger
                        computedHash = await TigerFileHash(inFile);
                        break;
                    case 14: //Whirlpool
                        computedHash = await WhirlpoolFileHash(inFile);
                        break;
                    default:
                        break;
                }
            }

            return computedHash;
        }

        /// <summary>
        /// Concatenates the account name from UserUtils.GetUserSystemAccountName with
        /// StringUtils.ReverseString applied to the computer name, and returns
        /// UserUtils.GetShake256HaskForString of that combined string.
        /// </summary>
        public static async Task<string> GetHashedPasswordForDb()
        {
            string shak3 = UserUtils.GetShake256HaskForString(await UserUtils.GetUserSystemAccountName() + StringUtils.ReverseString(NetUtils.GetComputerName()));

            return shak3;
        }

        /// <summary>
        /// Encrypts text with AES and returns it as Base64. The key is the UTF-8 bytes of
        /// UserUtils.GetShake256HaskForString of the account name.
        /// </summary>
        public static async Task<string> EncryptString(string plainInput)
        {
            string key = UserUtils.GetShake256HaskForString(await UserUtils.GetUserSystemAccountName());
            // AES uses a 16-byte block, so the IV must be 16 bytes. DecryptString builds the same
            // IV, which is required for decryption to succeed.
            byte[] iv = new byte[16];
            byte[] array;

            using (Aes aes = Aes.Create())
            {
                // AES accepts only 16-, 24- or 32-byte keys, so the key string must encode to one
                // of those lengths in UTF-8, or this assignment throws CryptographicException.
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.IV = iv;

                ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // The writer's using scope ends before ToArray. Disposing the writer flushes
                    // it and closes the CryptoStream, which writes the final padded block. Without
                    // that step the array would miss the last block.
                    using (CryptoStream cryptoStream = new CryptoStream((Stream)memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        using StreamWriter streamWriter = new((Stream)cryptoStream);
                        streamWriter.Write(plainInput);
                    }

                    // MemoryStream.ToArray still works after the CryptoStream has closed the
                    // MemoryStream, so the complete ciphertext is read here.
                    array = memoryStream.ToArray();
                }
            }

            // Base64 keeps the ciphertext as plain text; DecryptString expects exactly this form.
            return Convert.ToBase64String(array);
        }

        /// <summary>
        /// Reverses EncryptString. It builds the same key and IV, decodes the Base64 and reads the
        /// decrypted text.
        /// </summary>
        public static async Task<string> DecryptString(string cipherText)
        {
            string key = UserUtils.GetShake256HaskForString(await UserUtils.GetUserSystemAccountName());
            byte[] iv = new byte[16];
            // FromBase64String throws FormatException if cipherText is not valid Base64.
            byte[] buffer = Convert.FromBase64String(cipherText);

            using (Aes aes = Aes.Create())
            {
                // If the account name differs from the one used when encrypting, the key differs,
                // and decryption usually fails with a CryptographicException on padding.
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.IV = iv;
                ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

                using MemoryStream memoryStream = new MemoryStream(buffer);
                using CryptoStream cryptoStream = new((Stream)memoryStream, decryptor, CryptoStreamMode.Read);
                using StreamReader streamReader = new((Stream)cryptoStream);

                // ReadToEnd pulls every block through the CryptoStream, which strips the padding
                // at the end of the stream. StreamReader then decodes the bytes as text.
                return streamReader.ReadToEnd();
            }
        }

        /// <summary>
        /// Builds an ID string from the app's package-specific hardware token. It returns either
        /// the decimal text of the token bytes or the Base64 of that text's ASCII bytes.
        /// </summary>
        public static async Task<string> GetHardwareId(bool Base64Hash)
        {
            // With a null nonce, the token comes from GetPackageSpecificToken, a
            // Windows.System.Profile API that gives an ID specific to this app package on this
            // device.
            HardwareToken token = HardwareIdentification.GetPackageSpecificToken(null);

            // DataReader copies the token's IBuffer into a managed byte array of the same length.
            IBuffer id = token.Id;
            DataReader dataReader = DataReader.FromBuffer(id);
            byte[] bytes = new byte[id.Length];
            dataReader.ReadBytes(bytes);

            StringBuilder @string = new StringBuilder();
            // Each byte is appended as decimal digits with no separator. The bytes {1, 23, 200}
            // give "123200", so the string length depends on the byte values.
            for (int i = 0; i < bytes.Length; i++)
            {
                @string.Append(bytes[i].ToString());
            }

            if (!Base64Hash)
            {
                return @string.ToString();
            }

            // Base64 of the ASCII digit string: "123200" becomes "MTIzMjAw".
            return Convert.ToBase64String(Encoding.ASCII.GetBytes(@string.ToString()));
        }
    }
}
