/*
 * Packs the selected files into a zip and writes a custom header: a signature, the file count, the
 * version, a timestamp, a time-server index, the type and algorithm bytes, an attempt counter, two
 * flag bytes and author and mail fields. It then appends the zip, encrypted in CFB8 mode under a
 * key derived from the passphrase. Each header reader reopens the file at a fixed offset, and
 * cz4GetFileStart walks the two variable-length text fields to find where the ciphertext begins,
 * which cz4DoDecrypt and cz4EraseArchive both depend on. The timestamp comes from an NTP query to
 * a shuffled list of public time servers, with the local clock as a fallback. Both encryption and
 * decryption report progress through the static UpdateProgress event.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Prng;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Encoders;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Windows.Globalization;
using Windows.Networking;
using Windows.Networking.Sockets;
using Windows.Security.Cryptography.Core;
using Windows.Storage;
using Windows.Storage.Streams;

namespace PridaRo.Utils
{
    class czip4
    {
        //Global vars ==============================================================
        private static readonly byte[] ZipSig = { (byte)0x50, (byte)0x4b, (byte)0x03, (byte)0x04 };
        /// <summary>
        /// The position of each host in this array is what gets stored in header byte 18, so
        /// reordering or inserting entries changes how timestamps in existing archives are
        /// attributed.
        /// </summary>
        public static string[] timeServers = { "0.pool.ntp.org", "1.pool.ntp.org", "2.pool.ntp.org", "3.pool.ntp.org", "0.europe.pool.ntp.org", "1.europe.pool.ntp.org",
                                               "2.europe.pool.ntp.org", "3.europe.pool.ntp.org", "time-a.nist.gov", "time-b.nist.gov",  "time-c.nist.gov", "time-d.nist.gov",
                                               "utcnist.colorado.edu", "utcnist2.colorado.edu", "nist1-macon.macon.ga.us", "nist-time-server.eoni.com", "time.windows.com",
                                               "0.africa.pool.ntp.org", "1.africa.pool.ntp.org", "2.africa.pool.ntp.org", "3.africa.pool.ntp.org", "0.south-america.pool.ntp.org","1.south-america.pool.ntp.org",
                                               "2.south-america.pool.ntp.org","3.south-america.pool.ntp.org","0.oceania.pool.ntp.org","1.oceania.pool.ntp.org","2.oceania.pool.ntp.org","3.oceania.pool.ntp.org",
                                               "0.north-america.pool.ntp.org","1.north-america.pool.ntp.org","2.north-america.pool.ntp.org","3.north-america.pool.ntp.org" };

        /// <summary>
        /// Algorithm identifiers stored in header byte 20 and matched by the switch blocks in
        /// cz4DoEncrypt and cz4DoDecrypt; any other value falls back to AES.
        /// </summary>
        public const int czBF = 224;
        /// <summary>
        /// Besides naming Twofish, this value 25 is used as the offset just past the author-length
        /// byte at 24, so changing it shifts the mail-field lookups.
        /// </summary>
        public const int czTF = 25;
        public const int czAES = 46;
        /// <summary>
        /// Archive-type values; cz4DoEncrypt writes whatever FileType it receives to offset 19, and
        /// cz4GetArcType reads it back.
        /// </summary>
        public const int czftStandard = 226;
        public const int czftSelfLock = 170;
        public const int czftSelfErase = 31;
        /// <summary>
        /// Progress payload. One instance is created per encrypt or decrypt run and is changed in
        /// place before each event, so a handler that keeps the reference will see later values.
        /// </summary>
        public class ProgressArgs : EventArgs
        {
            public string CurrFile;
            public double CurrProgress;
            /// <summary>
            /// In encryption, 1 marks the start, 2 each encrypted chunk and 3 the end; in
            /// decryption, 1 covers the decrypt loop and 2 follows the header-byte restore.
            /// </summary>
            public int PhaseNumber;
            public bool IsEncrypting = true;
            public bool DoUnzip = true;
        }
        /// <summary>
        /// Invoked without a null check throughout, so a handler must be subscribed before
        /// cz4DoEncrypt or cz4DoDecrypt is called, or the first invocation throws
        /// NullReferenceException.
        /// </summary>
        public static event EventHandler<ProgressArgs> UpdateProgress;
        //End Global vars ==========================================================

        public static async Task<bool> DoPingTimeServerAsync(string URL)
        {
            try
            {
                // Only resolves the host name to endpoint pairs for UDP port 123, and no NTP
                // request is sent here; any resolution error counts as unreachable.
                var endpointPairs =
                    await DatagramSocket.GetEndpointPairsAsync(new HostName(URL), "123");
                if (endpointPairs.Count < 1)
                    return false;
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Reverses the byte order of the low 32 bits and ignores the upper half, for example
        /// 0x11223344 becomes 0x44332211. This turns the big-endian NTP fields into the order
        /// BitConverter reads on a little-endian host.
        /// </summary>
        private static uint SwapEndianness(ulong x)
        {
            return (uint)(((x & 0x000000ff) << 24) +
                           ((x & 0x0000ff00) << 8) +
                           ((x & 0x00ff0000) >> 8) +
                           ((x & 0xff000000) >> 24));
        }
        /// <summary>
        /// Returns the index into timeServers of the server that answered and its UTC time, or 99
        /// with the local DateTime.UtcNow when no server resolves or the reply does not arrive.
        /// </summary>
        public static async Task<Tuple<int,DateTime>> GetNetworkTimeAsync()
        {
            string ntpServer = null;
            Random rnd = new Random();
            // The list is shuffled by random sort keys so that load and failures spread across
            // servers; the first host that resolves is used.
            string[] MyRandomArray = timeServers.OrderBy(x => rnd.Next()).ToArray();
            int idServ = -1;
            for (int i = 0; i < MyRandomArray.Length; i++)
            {
                if (await (DoPingTimeServerAsync(MyRandomArray[i])))
                {
                    // Maps the shuffled entry back to its position in the unshuffled array,
                    // because that position is what the header stores.
                    int k = Array.FindIndex(timeServers, w => w == MyRandomArray[i]);
                    ntpServer = timeServers[k];
                    idServ = k;
                    break;
                }
            }
            if (idServ == -1)
            {
                idServ = 99;
                return new Tuple<int, DateTime>(99, DateTime.UtcNow);
            }
            // This 48-byte NTP request buffer is reused to hold the reply.
            var ipEndPoint = new byte[48];
            //LeapIndicator = 0 (no warning)
            //VersionNum = 3 (IPv4 only)
            //Mode = 3 (Client Mode)
            ipEndPoint[0] = 0x1B;
            using (UdpClient socket = new UdpClient(0))
            {
                await socket.SendAsync(ipEndPoint, ipEndPoint.Length, ntpServer, 123);
                try
                {
                    // A TimeoutException from the ten-second wait makes the method return the
                    // local-clock fallback with index 99.
                    ipEndPoint = (await (socket.ReceiveAsync()).TimeoutAfter(TimeSpan.FromSeconds(10))).Buffer;
                }
                catch (TimeoutException)
                {
                    idServ = 99;
                    return new Tuple<int, DateTime>(99, DateTime.UtcNow);
                }
            }


            //Offset to get to the "Transmit Timestamp" field (time at which the reply
            //departed the server for the client, in 64-bit timestamp format."
            const byte serverReplyTime = 40;

            var intPart = BitConverter.ToUInt32(ipEndPoint, serverReplyTime);
            var fractPart = BitConverter.ToUInt32(ipEndPoint, serverReplyTime + 4);
            var tmpInt = intPart;

            intPart = SwapEndianness(tmpInt);
            fractPart = SwapEndianness(fractPart);

            // Whole seconds since 1900 are scaled to milliseconds and the 32-bit fraction is
            // scaled by 1000/2^32; for example, a fractPart of 0x80000000 adds 500 ms. Both
            // products are computed as ulong, so they cannot overflow.
            var milliseconds = (intPart * 1000ul) + ((fractPart * 1000ul) / 0x100000000L);

            //**UTC** time
            var networkDateTime = (new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).AddMilliseconds(Convert.ToDouble(milliseconds));

            return new Tuple<int, DateTime>(idServ, networkDateTime.ToUniversalTime());
        }
        /// <summary>
        /// Builds an archive base name as "czipx_" plus the network time in yyyyMMdd_HHmmss form,
        /// and passes the server index and timestamp on so the caller can supply them to
        /// cz4DoEncrypt.
        /// </summary>
        public static async Task<Tuple<string, int, DateTime>> cz4InitArcNameAsync()
        {
            Tuple<int, DateTime> networkTime = await GetNetworkTimeAsync();
            int idserv = networkTime.Item1;
            DateTime tstamp = networkTime.Item2;
            return new Tuple<string, int, DateTime>("czipx_" + tstamp.ToString("yyyyMMdd_HHmmss"), idserv, tstamp);
        }
        /// <summary>
        /// Reads the first four bytes as ASCII and compares them with the signature written by
        /// cz4DoEncrypt. A file shorter than four bytes leaves zero bytes in the buffer and yields
        /// false.
        /// </summary>
        public static async Task<bool> cz4IsCzipArc(StorageFile FileName)
        {
            using (Stream czipfile = await FileName.OpenStreamForReadAsync())
            {
                byte[] cZSign = new byte[4];
                czipfile.Position = 0;
                czipfile.Read(cZSign, 0, 4);

                return Encoding.ASCII.GetString(cZSign).Equals("CZPX", StringComparison.CurrentCulture);
            }
        }
        /// <summary>
        /// Reads the Int32 at offset 4, which BinaryWriter stored little-endian: the number of
        /// selected files or of entries in a selected zip.
        /// </summary>
        public static async Task<int> cz4GetFileCount(StorageFile FileName)
        {
            using (Stream inStream = await FileName.OpenStreamForReadAsync())
            {
                byte[] fCount = new byte[4];
                inStream.Position = 4;
                await inStream.ReadAsync(fCount, 0, 4);
                return BitConverter.ToInt32(fCount, 0);
            }
        }
        /// <summary>
        /// Combines the major and minor bytes at offsets 8 and 9 as major*10+minor, so the 4 and 0
        /// that cz4DoEncrypt writes give 40.
        /// </summary>
        public static async Task<int> cz4GetCzipVersion(StorageFile FileName)
        {
            int Version = 0;
            using (Stream inStream = await FileName.OpenStreamForReadAsync())
            {
                int nMajor = 0, nMinor = 0;
                inStream.Position = 8;
                nMajor = inStream.ReadByte();
                nMinor = inStream.ReadByte();
                Version = (nMajor * 10 + nMinor);
            }
            return Version;
        }
        /// <summary>
        /// Reads the 64-bit Windows file time at offset 10, which cz4DoEncrypt stored from
        /// ToFileTimeUtc.
        /// </summary>
        public static async Task<DateTime> cz4GetDateTime(StorageFile FileName)
        {
            using (Stream inStream = await FileName.OpenStreamForReadAsync())
            {
                var reader = new BinaryReader(inStream);
                reader.BaseStream.Position = 10;
                long lDT = reader.ReadInt64();
                return DateTime.FromFileTimeUtc(lDT);
            }
        }
        /// <summary>
        /// Returns header byte 18, an index into timeServers or 99 when the local clock was used.
        /// </summary>
        public static async Task<int> cz4GetTimeServer(StorageFile FileName)
        {
            int TimeServer = 99;
            using (Stream inStream = await FileName.OpenStreamForReadAsync())
            {
                TimeServer = 0;
                inStream.Position = 18;
                TimeServer = inStream.ReadByte();
            }
            return TimeServer;
        }
        public static async Task<int> cz4GetArcType(StorageFile FileName)
        {
            using (Stream inStream = await FileName.OpenStreamForReadAsync())
            {
                inStream.Position = 19;
                return inStream.ReadByte();
            }
        }
        public static async Task<int> cz4GetEncAlgorithm(StorageFile FileName)
        {
            using (Stream inStream = await FileName.OpenStreamForReadAsync())
            {
                inStream.Position = 20;
                return inStream.ReadByte();
            }
        }
        /// <summary>
        /// Byte 21 starts at 3 when an archive is created and is rewritten in place by
        /// cz4UpdateChances.
        /// </summary>
        public static async Task<int> cz4GetChances(StorageFile FileName)
        {
            using (Stream inStream = await FileName.OpenStreamForReadAsync())
            {
                inStream.Position = 21;
                return inStream.ReadByte();
            }
        }
        /// <summary>
        /// cz4DoEncrypt writes 0 here when the archive is not shareable and the day of the month (1
        /// to 31) otherwise.
        /// </summary>
        public static async Task<bool> cz4IsNotShareable(StorageFile FileName)
        {
            using (Stream inStream = await FileName.OpenStreamForReadAsync())
            {
                inStream.Position = 22;
                return inStream.ReadByte() == 0;
            }
        }
        /// <summary>
        /// cz4DoEncrypt writes 32 for one-time decryption and otherwise the day of the month plus
        /// 14.
        /// </summary>
        public static async Task<bool> cz4OneTimeDecryption(StorageFile FileName)
        {
            using (Stream inStream = await FileName.OpenStreamForReadAsync())
            {
                inStream.Position = 23;
                return inStream.ReadByte() == 32;
            }
        }
        /// <summary>
        /// Returns the offset of the first ciphertext byte by skipping the author-length byte at
        /// 24, the author bytes, the mail-length byte, the mail bytes and the 0xFF marker. Example:
        /// with a 10-byte author and a 20-byte mail, the mail length sits at 35, the marker at 56,
        /// and 57 is returned.
        /// </summary>
        public static async Task<int> cz4GetFileStart(StorageFile FileName)
        {
            using (Stream inStream = await FileName.OpenStreamForReadAsync())
            {
                inStream.Position = 24;
                int AuthLen = (int)inStream.ReadByte();
                // The author bytes occupy 25 through 24+AuthLen, so the mail-length byte sits at
                // 25+AuthLen.
                inStream.Position = (long)czip4.czTF + AuthLen;
                int MailLen = inStream.ReadByte();
                // After the ReadByte the position is one past the mail-length byte; a length byte
                // of 255 is answered with the offset one past that.
                if (MailLen == 255)
                {
                    return (int)inStream.Position + 1;
                }
                else
                {
                    // Skips MailLen mail bytes plus the single 0xFF marker; with an empty mail
                    // this is 1 byte, because the length byte 0 is followed directly by the
                    // marker.
                    inStream.Position = inStream.Position + 1 + MailLen;
                    return (int)inStream.Position;
                }
            }
        }
        /// <summary>
        /// Author text is stored as UTF-16 with a one-byte byte-count, so a stored length of 0
        /// yields null rather than an empty string.
        /// </summary>
        public static async Task<string> cz4GetAuthorName(StorageFile FileName)
        {
            using (Stream inStream = await FileName.OpenStreamForReadAsync())
            {
                BinaryReader reader = new BinaryReader(inStream);
                reader.BaseStream.Position = 24;
                byte AuthLen = reader.ReadByte();
                if (AuthLen != 0)
                {
                    byte[] bAuth = reader.ReadBytes(AuthLen);
                    return Encoding.Unicode.GetString(bAuth);
                }
                else
                {
                    return null;
                }
            }
        }
        public static async Task<string> cz4GetAuthorMail(StorageFile FileName)
        {
            using (Stream inStream = await FileName.OpenStreamForReadAsync())
            {
                BinaryReader reader = new BinaryReader(inStream);
                reader.BaseStream.Position = 24;
                byte AuthLen = reader.ReadByte();
                if (AuthLen != 0)
                {
                    // The mail-length byte follows the AuthLen author bytes that start at 25.
                    reader.BaseStream.Position = czip4.czTF + AuthLen;
                    var MailLen = reader.ReadByte();
                    if (MailLen != 0)
                    {
                        byte[] bMail = reader.ReadBytes(MailLen);
                        return Encoding.Unicode.GetString(bMail);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    // With no author bytes, the mail-length byte immediately follows the
                    // author-length byte.
                    reader.BaseStream.Position = 25;
                    var MailLen = reader.ReadByte();
                    if (MailLen != 0)
                    {
                        byte[] bMail = reader.ReadBytes(MailLen);

                        return Encoding.Unicode.GetString(bMail);

                    }
                    else
                    {
                        return null;
                    }
                }
            }
        }
        /// <summary>
        /// Zips the inputs if needed, writes the header, appends the zip's first bytesPad bytes to
        /// a temporary copy of it, and streams that copy through the cipher into outFile after the
        /// header. Returns true unless the encryption loop throws.
        /// </summary>
        public static async Task<bool> cz4DoEncrypt(
                    Object sender,
                    string PassPhrase,
                    IList<StorageFile> SelFiles,
                    StorageFile outFile,
                    int FileType,
                    int EncType,
                    string AuthorName,
                    string AuthorMail,
                    DateTime TimeStamp,
                    int TimeServer,
                    bool IsNotShareable,
                    bool OneTimeDecryption
            )
        {
            int fCount = 0;
            bool status = false;
            ProgressArgs args = new ProgressArgs();
            args.CurrFile = outFile.DisplayName;
            args.CurrProgress = 0;
            args.PhaseNumber = 1;
            args.IsEncrypting = true;
            // Phase 1 is raised before any work, with the output file's display name.
            UpdateProgress(sender, args);


            StorageFile inFile = null;
            bool tmpZip = false;
            // A single selected .zip is encrypted as it is, and its entry count becomes the header
            // file count; the extension test ignores case.
            if (SelFiles.Count == 1 && Path.GetExtension(SelFiles.First().Path).Equals(".zip",StringComparison.CurrentCultureIgnoreCase))
            {
                inFile = SelFiles.First();
                using (Stream tmpZipFile = await inFile.OpenStreamForReadAsync())
                {
                    using (ZipArchive inZip = new ZipArchive(tmpZipFile, ZipArchiveMode.Read))
                    {
                        fCount = inZip.Entries.Count;
                    }
                }
            }
            // ---- Sec. A0 - Zip files ------------------------------------
            else
            {
                // Multiple files, or a single non-zip file, are zipped into the app's temporary
                // folder, one entry per file named by the file's own name.
                await Task.Run(async () => {
                    string tmpFile = Path.GetTempFileName();
                    fCount = SelFiles.Count;
                    // Only the file name from Path.GetTempFileName is reused; the zip itself is
                    // created in ApplicationData's temporary folder.
                    var tmpfile = await ApplicationData.Current.TemporaryFolder.CreateFileAsync(Path.GetFileName(tmpFile), CreationCollisionOption.ReplaceExisting);
                    inFile = tmpfile;
                    using (Stream outStream = await inFile.OpenStreamForWriteAsync())
                    {
                        using (ZipArchive inZip = new ZipArchive(outStream, ZipArchiveMode.Create))
                        {
                            foreach (StorageFile s in SelFiles)
                            {
                                Stream inStream = await s.OpenStreamForReadAsync();
                                var inZipEntry = inZip.CreateEntry(s.Name);
                                using (var outStreamZip = inZipEntry.Open())
                                {
                                    await inStream.CopyToAsync(outStreamZip, 8 * 1024 * 1024);
                                    outStreamZip.Flush();
                                }
                            }
                        }
                    }
                    // Marks the zip as temporary so that it is deleted once encryption ends.
                    tmpZip = true;
                });


            }

            // ---- End of file write --------------------------------------
            //------ File Header Creation -------------------------------------

            string aName = AuthorName;
            string aMail = AuthorMail;
            // Header layout: 0 "CZPX", 4 Int32 count, 8 major, 9 minor, 10 Int64 file time, 18
            // server, 19 type, 20 algorithm, 21 attempts, 22 shareable, 23 one-time, 24 author
            // length, then author, mail length, mail and a 0xFF marker. The readers above rely on
            // these offsets.
            using (Stream outStream = await outFile.OpenStreamForWriteAsync())
            {
                // Truncates any earlier content, because OpenStreamForWriteAsync does not shorten
                // an existing file.
                outStream.SetLength(0);
                var outWriter = new BinaryWriter(outStream);
                outWriter.Seek(0, SeekOrigin.Begin);
                outWriter.Write(System.Text.Encoding.UTF8.GetBytes("CZPX"));    //Signature
                outWriter.Write(fCount);                                        //File Count
                outWriter.Write((byte)4);                                       //Version Major = 4
                outWriter.Write((byte)0);                                       //Version Minor = 0.0
                outWriter.Write(TimeStamp.ToFileTimeUtc());
                outWriter.Write((byte)TimeServer);
                outWriter.Write((byte)FileType);
                outWriter.Write((byte)EncType);
                // Initial attempt counter, later read by cz4GetChances and overwritten by
                // cz4UpdateChances.
                outWriter.Write((byte)3);   //3 tentativi
                if (IsNotShareable)
                {
                    outWriter.Write((byte)0);
                }
                else
                {
                    int Expire = DateTime.Today.Day;
                    outWriter.Write((byte)Expire);
                }
                if (OneTimeDecryption)
                {
                    outWriter.Write((byte)32);
                }
                else
                {
                    int Expire = DateTime.Today.Day + 14;
                    outWriter.Write((byte)Expire);
                }
                // ---------- Author and E-Mail header -----------------
                if (aName != "")
                {
                    var ABytes = Encoding.Unicode.GetBytes(aName);
                    // Each length is stored in a single byte, so it counts UTF-16 bytes, which is
                    // two per character for most text.
                    outWriter.Write((byte)ABytes.Length);
                    outWriter.Write(ABytes);
                }
                else
                    outWriter.Write((byte)0);

                if (aMail != "")
                {
                    var MBytes = Encoding.Unicode.GetBytes(aMail);
                    outWriter.Write((byte)MBytes.Length);
                    outWriter.Write(MBytes);
                }
                else
                    outWriter.Write((byte)0);
                // End-of-header marker; cz4GetFileStart skips over it to reach the ciphertext.
                outWriter.Write((byte)0xFF);
                //------ End File Header Creation -------------------------------------

                // -------------------- SHA3 Encoding -----------------
                byte[] KeyByte = System.Text.Encoding.UTF8.GetBytes(PassPhrase);

                // SHAKE256 of the UTF-8 passphrase; cz4DoDecrypt repeats these same steps, so any
                // change here must be mirrored there.
                KeccakDigest sha3 = new ShakeDigest(256); //256bit key		
                sha3.Reset();
                sha3.BlockUpdate(KeyByte, 0, KeyByte.Length);
                var hash = new byte[sha3.GetDigestSize()];
                sha3.DoFinal(hash, 0);
                // The first 16 hash bytes become 32 lowercase hex characters, and their 32 UTF-8
                // bytes form the 256-bit cipher key.
                var digest256 = Hex.ToHexString(hash, 0, 16).ToLower();
                byte[] SHA3_256 = Encoding.UTF8.GetBytes(digest256);
                //---------------------- Twofish encoding -----------------------

                string Alg = "";
                int bytesPad = 8;
                // bytesPad equals the cipher block size: 16 for Twofish and AES, 8 for Blowfish.
                // It sets how many leading bytes are duplicated at the end of the data.
                switch (EncType)
                {
                    case czTF:
                        Alg = "Twofish/CFB8";
                        bytesPad = 16;
                        break;
                    case czAES:
                        Alg = "AES/CFB8";
                        bytesPad = 16;
                        break;
                    case czBF:
                        Alg = "BlowFish/CFB8";
                        bytesPad = 8;
                        break;
                    default:
                        Alg = "AES/CFB8";
                        bytesPad = 16;
                        break;
                };

                // The IV is freshly random and is not stored in the archive.
                DigestRandomGenerator generator = new DigestRandomGenerator(new Sha3Digest());
                byte[] Salt = new byte[8];
                generator.NextBytes(Salt);
                byte[] SaltTk = System.Text.Encoding.ASCII.GetBytes(Encoding.UTF8.GetString(Salt)); //---

                IBufferedCipher cipher = CipherUtilities.GetCipher(Alg);
                var keyParam = new KeyParameter(SHA3_256);
                var cipherParams = new ParametersWithIV(keyParam, SaltTk);
                cipher.Init(true, cipherParams);

                string fileName = Path.GetTempFileName();
                // Buffer for the first bytesPad bytes of the zip.
                byte[] HeadBuff = new byte[bytesPad];
                using (Stream inStream = await inFile.OpenStreamForReadAsync())
                {
                    using (FileStream tmpStream = new FileStream(fileName, FileMode.OpenOrCreate))
                    {
                        try
                        {
                            inStream.Position = 0;
                            // The leading bytes are captured, the whole zip is copied, and then
                            // the same bytes are appended after it. cz4DoDecrypt decrypts under
                            // its own random IV, so in CFB8 only the first block-size bytes
                            // decrypt wrongly, and it restores them from this trailing copy.
                            inStream.Read(HeadBuff, 0, bytesPad);
                            inStream.Position = 0;
                            inStream.CopyTo(tmpStream);
                            tmpStream.Position = tmpStream.Length;
                            tmpStream.Write(HeadBuff, 0, bytesPad);
                        }
                        catch (Exception ep) 
                        { 
                            inStream.Dispose(); 
                        }
                        finally 
                        { 
                            inStream.Dispose(); 
                            tmpStream.Position = 0; 
                        }

                        // The chunk size grows with the temporary copy's length; see AutoBuffer.
                        int buffSize = AutoBuffer(tmpStream.Length);
                        byte[] input = new byte[buffSize]; // set according to physical memory

                        status = true;
                        // Encryption runs on a worker thread, and outWriter keeps writing at the
                        // position just past the header.
                        await Task.Run(async () =>
                        {
                            int bytesRead;
                            long nBytes = 0;
                            long teBytes = 0;
                            try
                            {
                                while ((bytesRead = tmpStream.Read(input, 0, buffSize)) != 0)
                                {
                                    // CFB8 is a stream mode, so each call returns as many bytes as
                                    // it was given.
                                    byte[] data = cipher.ProcessBytes(input, 0, bytesRead);
                                    if (data != null)
                                    {
                                        nBytes += (long)data.Length;
                                        outWriter.Write(data, 0, data.Length);
                                        teBytes = tmpStream.Length;
                                        // Progress is the number of ciphertext bytes written as a
                                        // share of the temporary copy, for example 3 MB of 12 MB
                                        // gives 25.
                                        double rProg = ((double)nBytes / teBytes) * 100;
                                        args.CurrFile = outFile.DisplayName;
                                        args.CurrProgress = Math.Round(rProg);
                                        args.PhaseNumber = 2;
                                        args.IsEncrypting = true;
                                        UpdateProgress(sender, args);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                // Any failure while reading, encrypting or writing marks the
                                // result false.
                                if (tmpZip)
                                    await inFile.DeleteAsync(StorageDeleteOption.PermanentDelete);
                                status = false;
                            }
                            finally
                            {
                                // Phase 3 is raised whether the loop succeeded or failed.
                                args.CurrFile = outFile.DisplayName;
                                args.PhaseNumber = 3;
                                args.IsEncrypting = true;
                                UpdateProgress(sender, args);
                                if (tmpZip)
                                    await inFile.DeleteAsync(StorageDeleteOption.PermanentDelete);
                            }
                        });
                    }
                }
                // Removes the temporary copy of the zip after its stream has been closed.
                File.Delete(fileName);

            }
            return status;
        }

        /// <summary>
        /// Decrypts the payload after the header into outFile and then copies the trailing
        /// duplicate of the leading bytes back to the start. With DoVerify set, it succeeds only if
        /// the result starts with a zip signature.
        /// </summary>
        public static async Task<bool> cz4DoDecrypt(
                Object sender, string PassPhrase, 
                StorageFile inFile, StorageFile outFile, 
                bool DoVerify)
        {
            int bytesRead;
            int bytesPad = 8;
            var EncType = await cz4GetEncAlgorithm(inFile);
            string Alg = "";
            byte[] PadBytes=null;
            // This selection must match the one in cz4DoEncrypt, because the algorithm byte at
            // offset 20 decides the cipher and bytesPad.
            switch (EncType)
            {
                case czTF:
                    Alg = "Twofish/CFB8";
                    bytesPad = 16;
                    break;
                case czAES:
                    Alg = "AES/CFB8";
                    bytesPad = 16;
                    break;
                case czBF:
                    Alg = "BlowFish/CFB8";
                    bytesPad = 8;
                    break;
                default:
                    Alg = "AES/CFB8";
                    bytesPad = 16;
                    break;
            };
            // ------------------- Setting encoding ------------------
            byte[] KeyByte = System.Text.Encoding.UTF8.GetBytes(PassPhrase);
            KeccakDigest sha3 = new ShakeDigest(256); //256bit key
            sha3.Reset();
            sha3.BlockUpdate(KeyByte, 0, KeyByte.Length);
            var hash = new byte[sha3.GetDigestSize()];
            sha3.DoFinal(hash, 0);
            var digest256 = Hex.ToHexString(hash, 0, 16).ToLower();
            byte[] SHA3_256 = Encoding.UTF8.GetBytes(digest256);
            //---------------------- Twofish Encoding ---------------------

            DigestRandomGenerator generator = new DigestRandomGenerator(new Sha3Digest());
            byte[] Salt = new byte[8];
            // A new random IV, independent of the one used for encryption; see the restore step
            // after the decrypt loop.
            generator.NextBytes(Salt);
            byte[] SaltTk = System.Text.Encoding.ASCII.GetBytes(Encoding.UTF8.GetString(Salt)); //---

            IBufferedCipher cipher = CipherUtilities.GetCipher(Alg);
            var keyParam = new KeyParameter(SHA3_256);
            var cipherParams = new ParametersWithIV(keyParam, SaltTk);
            cipher.Init(false, cipherParams);

            //Decode begin -------------------------------------
            Stream inStream = await inFile.OpenStreamForReadAsync();
            using (inStream)
            {
                // cz4GetFileStart opens its own stream; this stream is then placed at the first
                // ciphertext byte.
                var fStart = await cz4GetFileStart(inFile);
                // Starting bytesRead at fStart, which is at least 27, makes the while condition
                // true on the first pass.
                bytesRead = fStart;
                inStream.Seek(bytesRead, SeekOrigin.Begin);
                bool status = true;
                int buffSize = 1024 * 1024;
                byte[] input = new byte[buffSize];
                ProgressArgs args = new ProgressArgs();
                args.CurrProgress = 0;
                args.PhaseNumber = 1;
                args.IsEncrypting = false;
                //------------------- SaveTemp File for Verify and Copy --------------
                Stream outStream = await outFile.OpenStreamForWriteAsync();
                using (outStream)
                {
                    await Task.Run(() =>
                    {
                        long nBytes = 0, tBytes = 0;
                        // The loop ends when Read returns 0, and also when it throws, because an
                        // exception is turned into a read of 0 bytes.
                        while ((bytesRead) != 0)
                        {
                            try
                            { bytesRead = inStream.Read(input, 0, buffSize); }
                            catch (Exception)
                            { bytesRead = 0; }
                            if (bytesRead > 0)
                            {
                                // Writing bytesRead bytes matches dataDec's length, because CFB8
                                // outputs one byte for each input byte.
                                byte[] dataDec = cipher.ProcessBytes(input, 0, bytesRead);
                                if (dataDec != null)
                                {
                                    nBytes += dataDec.Length;
                                    outStream.Write(dataDec, 0, bytesRead);
                                    tBytes = inStream.Length;
                                    // The total includes the header, so the percentage stays
                                    // slightly below 100 before rounding; for example, 1,000,000
                                    // of 1,000,057 bytes rounds to 100.
                                    var perc = (double)nBytes / tBytes;
                                    double rPerc = perc * 100;
                                    args.CurrProgress = Math.Round(rPerc);
                                    UpdateProgress(sender, args);
                                }
                            }
                        }

                    });
                    await Task.Delay(600);
                    using (var WT = await outFile.OpenStreamForReadAsync())
                    {
                        // The last bytesPad decrypted bytes are the plaintext copy of the zip's
                        // first bytes that cz4DoEncrypt appended. Writing them at position 0
                        // replaces the leading bytes that decrypted under a different IV.
                        long OFFpos = WT.Length - bytesPad;
                        WT.Seek(OFFpos, SeekOrigin.Begin);
                        PadBytes = new byte[bytesPad];
                        WT.Read(PadBytes, 0, bytesPad);
                        outStream.Position = 0;
                        outStream.Write(PadBytes, 0, bytesPad);
                    }
                }
                // Phase 2 is raised after the leading bytes are restored and before verification.
                args.PhaseNumber = 2;
                await Task.Run(() =>
                {
                    UpdateProgress(sender, args);
                });
                using (Stream WT = await outFile.OpenStreamForReadAsync())
                {
                    WT.Position = 0;
                    status = true;

                    // Without verification the result is true even for a wrong passphrase. With
                    // it, a wrong key produces bytes that do not begin with the zip signature, so
                    // the result is false.
                    if (DoVerify)
                    {
                        byte[] MSG = new byte[4];
                        WT.Read(MSG, 0, 4);
                        if (ByteArrayCompare(ZipSig, MSG))
                            status = true;
                        else
                            status = false;
                    }
                    else
                        status = true;
                }
                return status;
            }
        }
        /// <summary>
        /// Chooses a read chunk size from the input length: at most 1 MiB gives 512 KiB, up to 500
        /// MiB gives 1 MiB, up to 1 GiB gives 4 MiB, and larger gives 8 MiB. For example, a 700 MB
        /// input gets 4194304. The ranges cover every long, so the initial 1 is always replaced.
        /// </summary>
        public static int AutoBuffer(long inSize)
        {
            int buffer = 0x1;
            if (inSize <= 1048576)
            {
                buffer = 512 * 1024;
            }
            else if (inSize > 1048576 && inSize <= 524288000) // 500 Mb
            {
                buffer = 1048576;
            }
            else if (inSize > 524288000 && inSize <= 1024 * 1024 * 1024) //1Gb
            {
                buffer = 4194304;
            }
            else if (inSize > 1073741824) // > 1Gb
            {
                buffer = 8388608;
            }
            return buffer;
        }
        /// <summary>
        /// Equal only when both the lengths and every byte match; byte arrays convert implicitly to
        /// spans.
        /// </summary>
        private static bool ByteArrayCompare(ReadOnlySpan<byte> a1, ReadOnlySpan<byte> a2)
        {
            return a1.SequenceEqual(a2);
        }
        /// <summary>
        /// Overwrites only the attempt byte at offset 21; the value is cast to a byte, so for
        /// example 256 is stored as 0.
        /// </summary>
        public static async Task cz4UpdateChances(StorageFile FileName, int Chances)
        {

            using (Stream inStream = await FileName.OpenStreamForWriteAsync())
            {
                inStream.Position = 21;
                inStream.WriteByte((byte)Chances);
            }
        }
        /// <summary>
        /// Overwrites the payload from cz4GetFileStart to the end, with seven passes of random
        /// bytes when DoSecure is set or one pass of zeros otherwise, and leaves the header
        /// unchanged.
        /// </summary>
        public static async Task cz4EraseArchive(StorageFile FileName, bool DoSecure)
        {
            int off = await cz4GetFileStart(FileName);
            Stream Victim = await FileName.OpenStreamForWriteAsync();
            byte[] cleanbuff = new byte[512];
            long vicLen = Victim.Length;
            // The loops write whole 512-byte blocks until this count is reached, so they can run
            // past the end; for example, a length of 1057 with a start of 57 gives 1001, and 1024
            // bytes are written.
            long lenVicToErase = Victim.Length - off + 1;
            if (DoSecure)
            {
                Random rnd = new Random();
                int i = 1;
                do
                {
                    Victim.Position = off;
                    long teBytes = 0;
                    while (teBytes < lenVicToErase)
                    {
                        rnd.NextBytes(cleanbuff);
                        Victim.Write(cleanbuff, 0, cleanbuff.Length);
                        teBytes += cleanbuff.Length;
                    }
                    i++;
                } while (i <= 7);
                // Restores the original length, which drops the bytes written past the end by the
                // last whole block.
                Victim.SetLength(vicLen);
                Victim.Flush();
                Victim.Dispose();
            }
            else
            {
                // A new byte array is already zero-filled, so Array.Clear does not change the
                // content.
                Victim.Position = off;
                Array.Clear(cleanbuff, 0, cleanbuff.Length);
                long teBytes = 0;
                while (teBytes < lenVicToErase)
                {
                    Victim.Write(cleanbuff, 0, cleanbuff.Length);
                    teBytes += cleanbuff.Length;
                }
                Victim.SetLength(vicLen);
                Victim.Flush();
                Victim.Dispose();
            }
        }
        /// <summary>
        /// PermanentDelete removes the file without moving it to the Recycle Bin.
        /// </summary>
        internal static async Task DeleteOutFile(StorageFile delFile)
        {
            await delFile.DeleteAsync(StorageDeleteOption.PermanentDelete);
        }

    }
}
