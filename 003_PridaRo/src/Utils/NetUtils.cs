/*
 * Networking helpers: HTTP clients and public IP lookups that honour proxy preferences from
 * PrefUtilsIni, an NTP time query, local address and adapter queries, and a connectivity
 * heuristic. TryCreateProxy is shared by CreateHttpClient and GetPublicIp, so both read the same
 * proxy rules. GetNetworkTimeAsync shuffles timeServers, probes them in turn with
 * DoPingTimeServerAsync, sends one SNTP request to the first that resolves, and turns the reply's
 * transmit timestamp into a UTC DateTime.
 */
using Org.BouncyCastle.Utilities.Encoders;
using System;
using System.Collections.Generic;
using Windows.Networking.Sockets;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using Windows.Networking.Connectivity;

namespace PridaRo.Utils { 
    class NetUtils
    {
        /// <summary>
        /// Builds a new handler and client on every call, and the client disposes the handler.
        /// Without a valid configured proxy the handler keeps its default settings.
        /// </summary>
        public static HttpClient CreateHttpClient()
        {
            PrefUtilsIni prefs = new PrefUtilsIni();
            HttpClientHandler handler = new HttpClientHandler();

            if (prefs.ProxyEnabled && TryCreateProxy(prefs, out WebProxy? proxy))
            {
                handler.UseProxy = true;
                handler.Proxy = proxy;
            }

            return new HttpClient(handler, disposeHandler: true);
        }

        private static bool TryCreateProxy(PrefUtilsIni prefs, out WebProxy? proxy)
        {
            proxy = null;

            string address = prefs.ProxyAddress?.Trim() ?? string.Empty;
            if (string.IsNullOrWhiteSpace(address)
                || prefs.ProxyPort < 1
                || prefs.ProxyPort > 65535)
            {
                return false;
            }

            if (!address.Contains(Uri.SchemeDelimiter))
            {
                address = Uri.UriSchemeHttp + Uri.SchemeDelimiter + address;
            }

            if (!Uri.TryCreate(address, UriKind.Absolute, out Uri? proxyUri))
            {
                return false;
            }

            UriBuilder builder = new UriBuilder(proxyUri)
            {
                Port = prefs.ProxyPort,
            };

            proxy = new WebProxy(builder.Uri);

            // Credentials are attached only for a non-blank user name; a null password becomes an
            // empty one.
            if (!string.IsNullOrWhiteSpace(prefs.ProxyUserName))
            {
                proxy.Credentials = new NetworkCredential(
                    prefs.ProxyUserName,
                    prefs.ProxyPassword ?? string.Empty
                );
            }

            return true;
        }

        /// <summary>
        /// Sends no NTP packet: it only resolves endpoint pairs for the host on UDP port 123, so
        /// true means the name resolved to at least one endpoint. Any exception counts as
        /// unreachable.
        /// </summary>
        static public async Task<bool> DoPingTimeServerAsync(string URL)
        {
            try
            {
                // Test if NTP server is responding
                var endpoints = await DatagramSocket.GetEndpointPairsAsync(new Windows.Networking.HostName(URL), "123");

                if (endpoints.Count >= 1)
                {
                    // NTP is responding
                    return true;
                }
                else
                {
                    // NTP is not responding
                    return false;
                }
            }catch
            {
                return false;
            }
        }
        // Time Servers List
        public static string[] timeServers = {
            "0.pool.ntp.org",
            "1.pool.ntp.org",
            "2.pool.ntp.org",
            "3.pool.ntp.org",
            "0.europe.pool.ntp.org",
            "1.europe.pool.ntp.org",
            "2.europe.pool.ntp.org",
            "3.europe.pool.ntp.org",
            "time-a.nist.gov",
            "time-b.nist.gov",
            "time-c.nist.gov",
            "time-d.nist.gov",
            "utcnist.colorado.edu",
            "utcnist2.colorado.edu",
            "nist1-macon.macon.ga.us",
            "nist-time-server.eoni.com",
            "time.windows.com",
            "0.africa.pool.ntp.org",
            "1.africa.pool.ntp.org",
            "2.africa.pool.ntp.org",
            "3.africa.pool.ntp.org",
            "0.south-america.pool.ntp.org",
            "1.south-america.pool.ntp.org",
            "2.south-america.pool.ntp.org",
            "3.south-america.pool.ntp.org",
            "0.oceania.pool.ntp.org",
            "1.oceania.pool.ntp.org",
            "2.oceania.pool.ntp.org",
            "3.oceania.pool.ntp.org",
            "0.north-america.pool.ntp.org",
            "1.north-america.pool.ntp.org",
            "2.north-america.pool.ntp.org",
            "3.north-america.pool.ntp.org"
};
    

/// <summary>
/// Converting coreversions (from little endian to network big endian).
/// </summary>
/// <param name="x">coreversions (from little endian to network big endian)</param>
private static uint SwapEndianness(ulong x)
        {
            // Reverses the four low bytes and drops the upper 32 bits: 0x12345678 becomes
            // 0x78563412.
            return (uint)(((x & 0x000000ff) << 24) +
                           ((x & 0x0000ff00) << 8) +
                           ((x & 0x00ff0000) >> 8) +
                           ((x & 0xff000000) >> 24));
        }
         
        /// <summary>
        /// Returns the index of the server used together with its time. Item1 of 99 means no server
        /// answered, and Item2 is then the local DateTime.UtcNow.
        /// </summary>
        public static async Task<Tuple<int, DateTime>> GetNetworkTimeAsync()
        {
            // Time servers array randomized
            Random rnd = new Random();
            // Random sort keys shuffle the list, spreading first attempts across servers; they are
            // then probed one at a time in that order.
            var MyRandomArray = timeServers.OrderBy(x => rnd.Next()).ToArray();

            // Get the first reachable server
            string ntpServer = null;
            int idServ = -1;

            int i=0;
            while (i<MyRandomArray.Length)
            {
                if (await DoPingTimeServerAsync(MyRandomArray[i]))
                {
                    // find index in timeServer of the reachable server
                    int idx = Array.FindIndex(timeServers, w => w == MyRandomArray[i]);

                    ntpServer = timeServers[idx];
                    idServ = idx;
                    break;
                }
                i++;
            }

            // No server resolved, so the 99 sentinel is paired with the local clock and no packet
            // is sent.
            if (idServ == -1)
            {
                idServ = 99;
                return new Tuple<int, DateTime>(99, DateTime.UtcNow);
            }

            // NTP Message
            var ntpData = new byte[48];

            // Setting the Leap Indicator, Version Number and Mode values
            ntpData[0] = 0x1B; // LI = 0 (no warning), VN = 3 (IPv4 only), Mode = 3 (Client Mode)
#pragma warning disable CA5399
            using (UdpClient socket = new UdpClient(0)) // 0 = auto assign port
            {
                // Send data to NTP
                await socket.SendAsync(ntpData, ntpData.Length, ntpServer, 123);

                // Get Reply from NTP
#pragma warning restore CA5399

                try
                {
                    // Only a TimeoutException is caught and turned into the 99 result after 30
                    // seconds; other socket errors reach the caller.
                    var receivedResults = await socket.ReceiveAsync().TimeoutAfter(TimeSpan.FromSeconds(30));

                    // The request buffer is replaced by the reply, and the reads below need at
                    // least 48 bytes in it.
                    ntpData = receivedResults.Buffer;
                }
                catch (TimeoutException)
                {
                    idServ = 99;
                    return new Tuple<int, DateTime>(99, DateTime.UtcNow);
                }
               
            }

            // Offset to get to the "Transmit Timestamp" field (time at which the reply 
            // departed the server for the client, in 64-bit timestamp format."
            const byte serverReplyTime = 40;
            

            // On a little-endian machine BitConverter reads the network-order (big-endian) bytes
            // reversed, which SwapEndianness undoes.
            ulong intpart = BitConverter.ToUInt32(ntpData, serverReplyTime);
            ulong fractpart = BitConverter.ToUInt32(ntpData, serverReplyTime + 4);

            intpart = SwapEndianness(intpart);
            fractpart = SwapEndianness(fractpart);
            // Seconds since 1900 become milliseconds, and the 32-bit fraction is scaled by
            // 1000/2^32. A fraction of 0x80000000 adds 2147483648 * 1000 / 4294967296 = 500 ms.
            ulong milliseconds = (intpart * 1000ul) + ((fractpart * 1000ul) / 0x100000000L);

            // UTC timezone
            var netDateTime = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds((long)milliseconds);


            // The DateTime is already of UTC kind, so ToUniversalTime leaves its value unchanged.
            return new Tuple<int, DateTime>(idServ, netDateTime.ToUniversalTime());
        }
        /// <summary>
        /// Tries each service in list order with a synchronous WebClient and returns the first
        /// response that parses as an address. Download and parse failures move on to the next
        /// service. If every one fails the result is 127.0.0.1.
        /// </summary>
        public static IPAddress GetPublicIp()
        {
            var servers = new List<string>
            {
                {"https://ipinfo.io/ip"},
                {"https://ipv4.icanhazip.com"},
                {"https://api.ipify.org"},
                {"https://checkip.amazonaws.com"},
                {"https://wtfismyip.com/text"},
                {"http://icanhazip.com"},
                {"https://ip.example/getip.php"},
            };
            using (WebClient client = new WebClient())
            {
                PrefUtilsIni prefs = new PrefUtilsIni();

                if (prefs.ProxyEnabled && TryCreateProxy(prefs, out WebProxy? proxy))
                {
                    client.Proxy = proxy;
                }

                foreach (var server in servers)
                {
                    try
                    {

                        string response = client.DownloadString(server);

                        return IPAddress.Parse(response);
                    }
                    catch
                    {
                        // try the next server
                    }

                }
            }
            return IPAddress.Parse("127.0.0.1");
        }
        /// <summary>
        /// Uses the adapter of the current internet connection profile and returns that host name's
        /// text form, or null when there is no profile, no adapter or no matching host name.
        /// </summary>
        public static string GetLocalIp()
        {
            var icp = NetworkInformation.GetInternetConnectionProfile();

            if (icp?.NetworkAdapter == null) return null;
            // The first matching host name is taken when the adapter has more than one, e.g. both
            // an IPv4 and an IPv6 address.
            var hostname =
                NetworkInformation.GetHostNames()
                    .FirstOrDefault(
                        hn =>
                            hn.IPInformation?.NetworkAdapter != null
                            && hn.IPInformation.NetworkAdapter.NetworkAdapterId
                            == icp.NetworkAdapter.NetworkAdapterId);

            // the ip address
            return hostname?.CanonicalName;
        }

        /// <summary>
        /// Matches an up, non-loopback interface by comparing address strings exactly. The result
        /// is dash-separated uppercase hex bytes such as "00-1A-2B-3C-4D-5E", null when no
        /// interface holds the address, and an empty string for an adapter with no physical
        /// address.
        /// </summary>
        public static string GetMacAddressForIP(string ipAddress)
        {
            var physicalAddress = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up &&
                            n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(
                    n =>
                        new {PhysicalAddress = n.GetPhysicalAddress(), IPProperties = n.GetIPProperties()})
                .Where(q => q.IPProperties.UnicastAddresses.Any(ua => ua.Address.ToString() == ipAddress))
                .Select(q => q.PhysicalAddress)
                .FirstOrDefault();

            if (physicalAddress == null) return null;

            return string.Join("-", physicalAddress.GetAddressBytes().Select(b => b.ToString("X2")));
        }

        public static string GetComputerName()
        {
            return Environment.MachineName;
        }
        
        /// <summary>
        /// Contacts no host: true means some interface is up, is neither loopback nor tunnel, runs
        /// at 10 Mbit/s or more, and has no "virtual" in its name or description. A 1 Gbit/s
        /// adapter named "Ethernet" qualifies, while one described as "Virtual Ethernet Adapter"
        /// does not. There is no await, so the task is complete when returned.
        /// </summary>
        public static async Task<bool> IsInternetAvailable()
        {

            // Quick exit when the OS reports no network connection at all.
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                return false;
            }

            var interfaces = NetworkInterface.GetAllNetworkInterfaces();

            //speed is in bits per second. 10000000 = 10 MBit/s
            long minSpeed = 10000000;

            foreach (NetworkInterface item in interfaces)
            {
                if (item.OperationalStatus == OperationalStatus.Up &&
                    item.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                    item.NetworkInterfaceType != NetworkInterfaceType.Tunnel &&
                    item.Speed >= minSpeed &&
                    item.Description.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) < 0 &&
                    item.Name.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) < 0 &&
                    !item.Description.Equals("Microsoft Loopback Adapter", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
