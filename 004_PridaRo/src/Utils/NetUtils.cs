/*
 * Gathers network helpers: an HttpClient and a WebClient that both take proxy settings from
 * PrefUtilsIni through TryCreateProxy, a simple NTP time query, public and local address lookups,
 * a MAC lookup by IP, and a coarse connectivity test. GetNetworkTimeAsync shuffles timeServers and
 * uses DoPingTimeServerAsync to pick the first name that resolves on port 123. It then sends one
 * 48-byte UDP request and turns the reply's seconds and fraction, through SwapEndianness, into a
 * UTC DateTime. The only shared state is the public timeServers array, whose order defines the
 * server id returned with the time.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Windows.Networking;
using Windows.Networking.Connectivity;
using Windows.Networking.Sockets;


namespace PridaRo.Utils
{
    internal class NetUtils
    {

        /// <summary>
        /// The handler uses the configured proxy only when proxying is on and the settings parse;
        /// otherwise it is left at its defaults. disposeHandler: true ties the handler's lifetime
        /// to the returned client, which the caller must dispose.
        /// </summary>
        public static HttpClient CreateHttpClient()
        {
            var prefs = new PrefUtilsIni();
            var handler = new HttpClientHandler();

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
            var address = prefs.ProxyAddress?.Trim();
            if (string.IsNullOrWhiteSpace(address) || prefs.ProxyPort is < 1 or > 65535)
                return false;

            if (!address.Contains("://"))
                address = "http://" + address;

            if (!Uri.TryCreate(address, UriKind.Absolute, out var uri))
                return false;

            // UriBuilder replaces whatever port the address carried, so ProxyPort always wins.
            var builder = new UriBuilder(uri) { Port = prefs.ProxyPort };
            proxy = new WebProxy(builder.Uri);
            if (!string.IsNullOrWhiteSpace(prefs.ProxyUserName))
                proxy.Credentials = new NetworkCredential(prefs.ProxyUserName, prefs.ProxyPassword ?? string.Empty);
            return true;
        }

		/// <summary>
		/// GetNetworkTimeAsync reports the chosen server by its index in this array, so reordering
		/// or inserting names changes those ids.
		/// </summary>
		public static string[] timeServers = {
			"0.pool.ntp.org", "1.pool.ntp.org", "2.pool.ntp.org", "3.pool.ntp.org",
			"0.europe.pool.ntp.org", "1.europe.pool.ntp.org", "2.europe.pool.ntp.org", "3.europe.pool.ntp.org",
			"time-a.nist.gov", "time-b.nist.gov", "time-c.nist.gov", "time-d.nist.gov",
			"utcnist.colorado.edu", "utcnist2.colorado.edu",
			"nist1-macon.macon.ga.us",
			"nist-time-server.eoni.com",
			"time.windows.com",
			"0.africa.pool.ntp.org", "1.africa.pool.ntp.org", "2.africa.pool.ntp.org", "3.africa.pool.ntp.org",
			"0.south-america.pool.ntp.org", "1.south-america.pool.ntp.org", "2.south-america.pool.ntp.org", "3.south-america.pool.ntp.org",
			"0.oceania.pool.ntp.org", "1.oceania.pool.ntp.org", "2.oceania.pool.ntp.org", "3.oceania.pool.ntp.org",
			"0.north-america.pool.ntp.org", "1.north-america.pool.ntp.org", "2.north-america.pool.ntp.org", "3.north-america.pool.ntp.org"
		};

		/// <summary>
		/// Reports whether the name resolves to at least one endpoint pair for port 123, which only
		/// needs a name lookup and exchanges no time data with the server. Any exception, such as a
		/// failed lookup, yields false.
		/// </summary>
		public static async Task<bool> DoPingTimeServerAsync(string URL)
		{
			bool osi = false;

			try
			{
				var endpoints = await Windows.Networking.Sockets.DatagramSocket.GetEndpointPairsAsync(new Windows.Networking.HostName(URL), "123");
				if (endpoints.Count >= 1)
				{
					osi = true;
				}

			}
			catch
			{
				return osi;
			}
			return osi;
		}

		/// <summary>
		/// Reverses the byte order of the low 32 bits, turning the big-endian field that
		/// BitConverter read in machine order into its numeric value; for example 0x11223344
		/// becomes 0x44332211. Bits above 32 are masked off.
		/// </summary>
		private static uint SwapEndianness(ulong x)
		{
			return (uint)(((x & 0x000000ff) << 24) +
						   ((x & 0x0000ff00) << 8) +
						   ((x & 0x00ff0000) >> 8) +
						   ((x & 0xff000000) >> 24));
		}

		public static async Task<Tuple<int, DateTime>> GetNetworkTimeAsync()
		{
			var rnd = new Random();
			// Random sort keys shuffle the names so requests spread across servers. The loop takes
			// the first name that resolves, trying each name at most once.
			var MyRandomArray = timeServers.OrderBy(x => rnd.Next()).ToArray();
			string ntpServer = null;
			int idServ = -1;
			for (var i = 0; i < MyRandomArray.Length; i++)
			{
				if (await DoPingTimeServerAsync(MyRandomArray[i]) == true)
				{
					// The shuffled name is mapped back to its position in timeServers, and that
					// position becomes the id returned to the caller.
					int index1 = Array.FindIndex(timeServers, w => w == MyRandomArray[i]);
					ntpServer = timeServers[index1];
					idServ = index1;
					break;
				}
			}
			var ntpData = new byte[48];

			if (idServ == -1)  // no network connection
			{
				idServ = 99;
				// Callers can tell this fallback from a real reading only by the id 99, because
				// the time is just the local UTC clock.
				return new Tuple<int, DateTime>(99, DateTime.UtcNow);
			}

			// Only the first byte of the 48-byte request is set; the other 47 stay zero.
			ntpData[0] = 27;

			// Port 0 lets the OS pick a free local port. The socket is disposed after one send and
			// at most one receive.
			using (var socket = new UdpClient(0))
			{
				await socket.SendAsync(ntpData, ntpData.Length, ntpServer, 123);

				try
				{
					// The wait goes through TimeoutAfter with 30 seconds. Only a TimeoutException
					// is turned into the fallback result here, so other receive or send failures
					// propagate to the caller.
					var result = await socket.ReceiveAsync().TimeoutAfter(TimeSpan.FromSeconds(30));
					ntpData = result.Buffer;
				}
				catch (TimeoutException)
				{
					idServ = 99;
					return new Tuple<int, DateTime>(99, DateTime.UtcNow);

				}
			}

			// Reads bytes 40–43 as whole seconds and bytes 44–47 as a 32-bit fraction of a second,
			// both counted from 1900 as the conversion below shows. A reply shorter than 48 bytes
			// makes BitConverter throw.
			var u1 = (ulong)BitConverter.ToUInt32(ntpData, 40);
			var l2 = (ulong)BitConverter.ToUInt32(ntpData, 44);
			ulong u2 = SwapEndianness(u1);
			l2 = SwapEndianness(l2);

			// Converts to milliseconds as seconds × 1000 plus fraction × 1000 / 2^32. For example,
			// u2 = 3,900,000,000 and l2 = 0x80000000 give 3,900,000,000,500 ms.
			ulong dV2 = ((ulong)(u2 * 1000 + (l2 * 1000) / 0x100000000L));

			// The 1900 base is already DateTimeKind.Utc, so the later ToUniversalTime call returns
			// it unchanged.
			var dateTime = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds((long)dV2);

			return new Tuple<int, DateTime>(idServ, dateTime.ToUniversalTime());
		}

		/// <summary>
		/// Tries each service in list order and returns the first response that parses as an IP
		/// address; any download or parse failure moves on to the next service. If every service
		/// fails, the loopback address is returned, so the result is never null.
		/// </summary>
		public static IPAddress GetPublicIp()
		{
			var ipServices = new List<string>()
			{
				"https://ipinfo.io/ip",
				"https://ipv4.icanhazip.com",
				"https://api.ipify.org",
				"https://checkip.amazonaws.com",
				"https://wtfismyip.com/text",
				"http://icanhazip.com",
				"https://ipservice.example/getip.php"
			};

			using var client = new WebClient();

			var prefs = new PrefUtilsIni();
			// Follows the same proxy rule as CreateHttpClient. Without a usable proxy setting, the
			// WebClient keeps its default.
			if (prefs.ProxyEnabled && TryCreateProxy(prefs, out WebProxy? proxy))
				client.Proxy = proxy;

			foreach (var ipService in ipServices)
			{
				try
				{
					return IPAddress.Parse(client.DownloadString(ipService));
				}
				catch
				{
					continue;
				}
			}

			return IPAddress.Parse("127.0.0.1");
		}

		/// <summary>
		/// Returns null when there is no internet profile, or when no host name matches its
		/// adapter; when several match, the first one is used.
		/// </summary>
		public static string GetLocalIp()
		{
			var icp = NetworkInformation.GetInternetConnectionProfile();

			if (icp?.NetworkAdapter == null) return null;
			// Only host names that carry IP information are considered, and a host name matches
			// when its adapter id equals the internet profile adapter's id.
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
		/// Considers only interfaces that are up and not loopback, and takes the first one owning a
		/// unicast address whose text equals ipAddress exactly, so the string must match
		/// IPAddress.ToString formatting. Each byte is written as two uppercase hex digits joined
		/// by hyphens (byte 10 gives "0A"). Returns null when nothing matches.
		/// </summary>
		public static string GetMacAddressForIP(string ipAddress)
		{
			var pAddress = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
				.Where(n => n.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up && n.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback)
				.Select(a => new { PhysicalAddress = a.GetPhysicalAddress(), IPProperties = a.GetIPProperties() })
				.FirstOrDefault(q => q.IPProperties.UnicastAddresses.Any(ua => ua.Address.ToString() == ipAddress))?.PhysicalAddress;

			if (pAddress == null) return null;
			return string.Join("-", pAddress.GetAddressBytes().Select(b => b.ToString("X2")));
		}

		public static string GetComputerName()
		{
			return Environment.MachineName;
		}

		// ==================== INTERNET CHECK ====================
		public static async Task<bool> IsInternetAvailable()
		{
			// Prima verifica rapida
			if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
				return false;

			// Ottieni tutte le interfacce di rete attive
			var interfaces = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
				.Where(ni => ni.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up &&
							 ni.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback &&
							 ni.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Tunnel &&
							 ni.Speed >= 10_000_000 && // Escludi connessioni troppo lente (< 10 Mbps)
							 ni.Description.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) < 0 &&
							 ni.Name.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) < 0 &&
							 !ni.Description.Equals("Microsoft Loopback Adapter", StringComparison.OrdinalIgnoreCase));
		

			// The answer depends only on local adapter state: true when at least one adapter
			// passes every filter above, with no request sent to a remote host.
			bool hasRealInternet = interfaces.Any();
			if (!hasRealInternet)
				return false;
			

			return true;
		}
    }
}
