using IniParser;
using IniParser.Model;
using Microsoft.UI.Xaml.Media.Imaging;
using ICSharpCode.SharpZipLib.Zip;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Prng;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Encoders;
using SevenZip;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Pickers;
using FileAttributes = System.IO.FileAttributes;

namespace PridaRo.Utils;

internal static partial class FileUtils {

	/// <summary>
	/// Walks up 1024-based units until the next unit would exceed the size or the suffix list runs
	/// out, then prints the whole count and two truncated decimals. For 1536 the loop stops at
	/// div=1024 with i=1, whole=1 and part=512*100/1024=50, giving "1.50" plus pSuffixes[1]. For
	/// 1034, part is 0, so the decimals are dropped.
	/// </summary>
	private static string FormatSizeBigInteger(BigInteger fileSize, string[] sSuffixes, string[] pSuffixes) {
		// Negative sizes are shown as zero through FormatSize.
		if (fileSize < 0) {
			return FormatSize(0, sSuffixes, pSuffixes);
		}

		var  i   = 0;
		var div = BigInteger.One;
		for (; i < sSuffixes.Length - 1 && fileSize >= div    * 1024; div *= 1024, i++) {
		}

		var  whole = fileSize / div;
		var  part   = (fileSize % div) * 100 / div;
		// pSuffixes is used only when the whole part is exactly one; all other counts use
		// sSuffixes.
		var suff   = whole == BigInteger.One ? pSuffixes[i] : sSuffixes[i];

		return part != BigInteger.Zero
			? string.Format(CultureInfo.CurrentCulture, "{0}.{1:D2} {2}", whole, part, suff)
			: $"{whole} {suff}";
	}

	/// <summary>
	/// Returns the chosen path, or null when the picker yields no file. The picker is tied to the
	/// main window's AppWindow id. Each tuple in tFilters becomes one file-type choice, shown under
	/// Item1 with the extensions in Item2.
	/// </summary>
	public static Task<string> SaveFilePath(
		List<Tuple<string, List<string>>> tFilters,
		PickerLocationId                  idLocation          = PickerLocationId.Downloads,
		string                            suggestedFileName   = null,
		string                            defaultFileExtension = null,
		string                            commitButtonText    = null) {
		var hWnd = OperationEnvironment.Window();

		// Convert PickerLocationId from Windows.Storage to Microsoft.Windows.Storage
		var convertedLocationId = ConvertPickerLocationId(idLocation);

		var fp = new Microsoft.Windows.Storage.Pickers.FileSavePicker(hWnd.AppWindow.Id);
		fp.SuggestedStartLocation = convertedLocationId;
		foreach (var fsp in tFilters) {
			fp.FileTypeChoices.Add(fsp.Item1, fsp.Item2);
		}

		var t = new TaskCompletionSource<string>();

		// Set optional properties
		if (!string.IsNullOrEmpty(suggestedFileName)) {
			fp.SuggestedFileName = suggestedFileName;
		}

		if (!string.IsNullOrEmpty(defaultFileExtension)) {
			fp.DefaultFileExtension = defaultFileExtension;
		}

		if (!string.IsNullOrEmpty(commitButtonText)) {
			fp.CommitButtonText = commitButtonText;
		}

		var pickerTask = fp.PickSaveFileAsync();
		// Waits for the picker on a long-running thread and reports through the
		// TaskCompletionSource. The caller gets a task, and exceptions from the picker surface on
		// that task instead of being thrown here.
		Task.Factory.StartNew(() => {
			                      try {
				                      var result = pickerTask.AsTask().GetAwaiter().GetResult();
				                      // A null picker result gives a null path; the range slice
				                      // keeps the whole string.
				                      var s      = result?.Path[..^0];
				                      t.TrySetResult(s);
			                      }
			                      catch (Exception ex) {
				                      t.TrySetException(ex);
			                      }
		                      }
		                      , TaskCreationOptions.LongRunning);
		return t.Task;
	}

	/// <summary>
	/// Maps each member to the same-named member of the Microsoft.Windows.Storage enum; any other
	/// value falls back to Unspecified.
	/// </summary>
	private static Microsoft.Windows.Storage.Pickers.PickerLocationId ConvertPickerLocationId(PickerLocationId idLocation) {
		switch (idLocation) {
			case PickerLocationId.ComputerFolder:
				return Microsoft.Windows.Storage.Pickers.PickerLocationId.ComputerFolder;
			case PickerLocationId.Desktop:
				return Microsoft.Windows.Storage.Pickers.PickerLocationId.Desktop;
			case PickerLocationId.DocumentsLibrary:
				return Microsoft.Windows.Storage.Pickers.PickerLocationId.DocumentsLibrary;
			case PickerLocationId.Downloads:
				return Microsoft.Windows.Storage.Pickers.PickerLocationId.Downloads;
			case PickerLocationId.MusicLibrary:
				return Microsoft.Windows.Storage.Pickers.PickerLocationId.MusicLibrary;
			case PickerLocationId.Objects3D:
				return Microsoft.Windows.Storage.Pickers.PickerLocationId.Objects3D;
			case PickerLocationId.PicturesLibrary:
				return Microsoft.Windows.Storage.Pickers.PickerLocationId.PicturesLibrary;
			case PickerLocationId.Unspecified:
				return Microsoft.Windows.Storage.Pickers.PickerLocationId.Unspecified;
			case PickerLocationId.VideosLibrary:
				return Microsoft.Windows.Storage.Pickers.PickerLocationId.VideosLibrary;
			default:
				return Microsoft.Windows.Storage.Pickers.PickerLocationId.Unspecified;
		}
	}

	/// <summary>
	/// Uses the packaged app's local folder. When reading ApplicationData.Current throws, it falls
	/// back to the directory of the first command-line argument.
	/// </summary>
	public static string GetZGAppFolder() {
		try {
			return ApplicationData.Current.LocalFolder.Path;
		}
		catch {
			return Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]);
		}
	}

	/// <summary>
	/// Success means the JSON file exists afterwards. The finally block sets the result after both
	/// paths, so a copy left by an earlier download still counts as success when this request
	/// fails.
	/// </summary>
	public static async Task<bool> DownloadDictJson() {
		var isOk2 = false;
		var jsonpath = Path.Combine(GetZGAppFolder(), "dictionaries.json");
		using var client = NetUtils.CreateHttpClient();
		try {
			var url    = "https://api.myownpassphrase.com/dictionaries.php";
			var response = await client.GetAsync(url);
			response.EnsureSuccessStatusCode();
			var not_processed_dt = await response.Content.ReadAsStringAsync();
			// Overwrites any previous copy with the raw response body, unparsed.
			File.WriteAllText(jsonpath, not_processed_dt);
		}
		catch (Exception) {
			isOk2 = false;
		}
		finally {
			isOk2 = File.Exists(jsonpath);
		}

		return isOk2;
	}

	/// <summary>
	/// Percent saved, rounded. For PackSize 30 and OrigSize 100 this gives (1 - 0.3) * 100 = 70.
	/// When the packed size is larger, such as 150 against 100, the negative -50 becomes 50 through
	/// Abs. A zero size on either side gives 0.
	/// </summary>
	public static double GetRatio(ulong PackSize, ulong OrigSize) {
		double r;
		if (OrigSize > 0 && PackSize > 0) {
			r = Math.Abs(Math.Round((1.0 - Convert.ToDouble(PackSize) / Convert.ToDouble(OrigSize)) * 100));
		}
		else {
			r = 0;
		}

		return r;
	}

	/// <summary>
	/// Same formula as the ulong overload; zero or negative sizes give 0.
	/// </summary>
	public static double GetRatio(long PackSize, long OrigSize) {
		double r;
		if (OrigSize > 0 && PackSize > 0) {
			r = Math.Abs(Math.Round((1.0 - Convert.ToDouble(PackSize) / Convert.ToDouble(OrigSize)) * 100));
		}
		else {
			r = 0;
		}

		return r;
	}

	public static void DoObfuscateZip(string fName) {
		ReleaseChannel.RequireFinalFeature();
		if (!ArchiveObfuscation.IsZip(fName)) {
			throw new NotSupportedException("ZIP obfuscation requires a .zip archive.");
		}

		using var zipFile = new ZipFile(fName);
		var existingComment = zipFile.ZipFileComment ?? string.Empty;
		if (existingComment.Contains(ZipObfuscationMarker, StringComparison.Ordinal)) {
			return;
		}

		// The comment change is written to the archive only between BeginUpdate and CommitUpdate.
		zipFile.BeginUpdate();
		// An existing non-blank comment is kept, and the marker goes on its own line after it.
		zipFile.SetComment(string.IsNullOrWhiteSpace(existingComment)
			                   ? ZipObfuscationMarker
			                   : existingComment + Environment.NewLine + ZipObfuscationMarker);
		zipFile.CommitUpdate();
	}

	/// <summary>
	/// For "dir\a.txt" in strict mode, fName + fExt is "dir\a.txt.txt", so the CRC is taken of
	/// "a.txt" and no extension is returned. In non-strict mode the CRC is taken of the full
	/// "dir\a.txt" and ".txt" is appended.
	/// </summary>
	public static string ObfuscateFileName(string fName, bool IsStrict = false) {
		ReleaseChannel.RequireFinalFeature();
		var fExt = Path.GetExtension(fName);

		return IsStrict
			       ? CryptoUtils.CRC32String(Path.GetFileNameWithoutExtension(fName + fExt))
			       : CryptoUtils.CRC32String(fName) + fExt;
	}

	/// <summary>
	/// Replaces each path segment with its CRC string, so the depth of the path is kept.
	/// </summary>
	public static string ObfuscatePath(string fPath) {
		ReleaseChannel.RequireFinalFeature();
		var aParts = fPath.Split(Path.DirectorySeparatorChar);
		for (var i = 0; i < aParts.Length; i++) {
			// Empty segments, which come from leading or doubled separators, stay empty, and
			// Path.Combine leaves zero-length parts out of the result.
			if (aParts[i].Length == 0) {
				continue;
			}

			var crcString = CryptoUtils.CRC32String(aParts[i]);
			aParts[i] = crcString;
		}

		return Path.Combine(aParts);
	}

	public static async Task<StorageFile> WriteObfuscatedFilesList(Dictionary<string, string> ObFiles, string ArcName) {
		var spath = Path.Combine(GetZGAppData(), "history.txt");
		StorageFile outputtxt = null;
		using (TextWriter writer = File.CreateText(spath)) {
			await writer.WriteLineAsync("ElmeNex Obfuscated File - Do not remove this list or rename it");
			await writer.WriteLineAsync("");
			await writer.WriteLineAsync($"Archive: {ArcName}");
			await writer.WriteLineAsync("");
			await writer.WriteLineAsync("Folders");
			await writer.WriteLineAsync("");
			foreach (var (key, value) in ObFiles) {
				if (value.EndsWith('\\')) {
					await writer.WriteLineAsync($"{value[..^1]}:{key}");
				}
			}

			await writer.WriteLineAsync("");
			await writer.WriteLineAsync("Files");
			await writer.WriteLineAsync("");
			foreach (var (key, value) in ObFiles) {
				if (!value.EndsWith('\\')) {
					await writer.WriteLineAsync(value + ":" + key);
				}
			}
		}

		// The StorageFile is fetched only after the writer is disposed, so the text is flushed
		// before the caller gets the file.
		outputtxt = await StorageFile.GetFileFromPathAsync(spath);
		return outputtxt;
	}

	/// <summary>
	/// Accepts either an extension or a path. Any text not starting with '.' is reduced to its
	/// extension first, so "pkg.DEB" passes through ToLower and matches, while a name with no
	/// extension gives "" and returns false.
	/// </summary>
	public static bool Is7zType(string ext) {
		if (!ext.StartsWith('.')) {
			ext = Path.GetExtension(ext);
		}

		if (ext.ToLower().Equals(".7z") || ext.ToLower().Equals(".deb") || ext.ToLower().Equals(".cpio")
		    || ext.ToLower().Equals(".rpm") || ext.ToLower().Equals(".hfs")) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Creates the folder on each call, so callers always get an existing directory.
	/// </summary>
	private static string GetZGTemporaryAppData() {
		var path = Path.Combine(Path.GetTempPath(), "PridaRoAlpha");
		Directory.CreateDirectory(path);
		return path;
	}

	public static string GetZGTempFolder() {
		var tempPath = GetZGTemporaryAppData();
		if (!Directory.Exists(tempPath)) {
			Directory.CreateDirectory(tempPath);
		}

		return tempPath;
	}

	/// <summary>
	/// Session folders live under the "s" subfolder of the shared temp root.
	/// </summary>
	public static string GetZGTempSessionFolder() {
		var tempSessions = Path.Combine(GetZGTempFolder(), "s");
		if (!Directory.Exists(tempSessions)) {
			Directory.CreateDirectory(tempSessions);
		}

		return tempSessions;
	}

	/// <summary>
	/// The folder name is also returned through PageGuid. Two calls in the same second produce the
	/// same name, and the existing folder is then reused.
	/// </summary>
	public static string CreateSessionFolder(out string PageGuid) {
		PageGuid = GetShortHexadecimalDateTime();
		var sessionPath = Path.Combine(GetZGTempSessionFolder(), PageGuid);
		if (!Directory.Exists(sessionPath)) {
			Directory.CreateDirectory(sessionPath);
		}

		return sessionPath;
	}

	public static string GetShortHexadecimalDateTime() {
		var now     = DateTime.Now;
		var dateStr = now.ToString("yyMMddHHmmss");
		// string.GetHashCode is randomized per process in .NET Core, so the same timestamp can map
		// to a different name after a restart. The hex text is uppercase and has no padding.
		var val     = (uint)dateStr.GetHashCode();
		var hex     = val.ToString("X");
		return hex;
	}

	/// <summary>
	/// Each entry pairs a resource-string label with its extensions. The RAR group gains ".sqx"
	/// only when the release channel supports it, and the last group lists every filter in
	/// OpenFileFilters.
	/// </summary>
	public static List<Tuple<string, List<string>>> GetOpenArchiveFileTypeChoices() {
		var tChoices =
			new List<Tuple<string, List<string>>> {
				new(StringUtils.GetResString("pickerArchivesZip7z"),
				    new List<string> {
					    ".zip", ".7z"
				    }),
				new(StringUtils.GetResString(ReleaseChannel.SupportsSqx ? "pickerArchivesRarSqx" : "pickerArchivesRar"),
				    ReleaseChannel.SupportsSqx
					    ? new List<string> { ".rar", ".sqx" }
					    : new List<string> { ".rar"       }),
				new(StringUtils.GetResString("pickerOfficeDocuments"),
				    new List<string> {
					    ".docx", ".xlsx", ".pptx", ".odt", ".ods", ".odp", ".odg", ".otg", ".otp", ".odm", ".odf",
					    ".odb",  ".ots",  ".ott",  ".oxt"
				    }),
				new(StringUtils.GetResString("pickerSoftwarePackages"),
				    new List<string> {
					    ".exe", ".xpi", ".crx", ".apk", ".msi", ".cab", ".deb", ".rpm"
				    }),
				new(StringUtils.GetResString("pickerUnixArchives"),
				    new List<string> {
					    ".bz2", ".z", ".gz", ".xz", ".cpio", ".tar", ".tgz", ".taz", ".tbz", ".tbz2", ".txz"
				    }),
				new(StringUtils.GetResString("pickerLegacyArchives"),
				    new List<string> {
					    ".lzh", ".lha", ".cbz"
				    }),
				new(StringUtils.GetResString("pickerDiskImages"),
				    new List<string> {
					    ".dmg", ".iso", ".vhd", ".vhdx", ".vdi", ".xva", ".vmdk", ".vfd", ".wim"
				    }),
				new(StringUtils.GetResString("pickerAllSupportedArchives"),
				    OpenFileFilters.ToList())
			};

		return tChoices;
	}

	/// <summary>
	/// Expects the extension with its dot and compares it case-insensitively.
	/// </summary>
	public static bool NeedDescent(string ext) {
		if (ext.ToLower() == ".bz2" || ext.ToLower() == ".rpm" || ext.ToLower() == ".zstd" || ext.ToLower() == ".z"
		    || ext.ToLower() == ".gz") {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Copies, recursively, every file that does not yet exist at the destination, keeping relative
	/// paths and never overwriting existing files. Any exception stops the copy silently, so part
	/// of the files may already have been copied.
	/// </summary>
	private static void CopyMissingAppDataFiles(string sourcePath, string destinationPath) {
		try {
			if (string.IsNullOrWhiteSpace(sourcePath)
			    || string.IsNullOrWhiteSpace(destinationPath)
			    || !Directory.Exists(sourcePath)) {
				return;
			}

			Directory.CreateDirectory(destinationPath);
			foreach (var sourceFile in Directory.EnumerateFiles(sourcePath, "*", SearchOption.AllDirectories)) {
				var relativePath      = Path.GetRelativePath(sourcePath, sourceFile);
				var destinationFile = Path.Combine(destinationPath, relativePath);
				if (File.Exists(destinationFile)) {
					continue;
				}

				var destinationDirectory = Path.GetDirectoryName(destinationFile);
				if (!string.IsNullOrWhiteSpace(destinationDirectory)) {
					Directory.CreateDirectory(destinationDirectory);
				}

				File.Copy(sourceFile, destinationFile);
			}
		}
		catch {
			// Keep launch resilient if legacy data cannot be copied automatically.
		}
	}

	public static string GetZGHistoryFile() {
		return Path.Combine(GetZGAppData(), "history.txt");
	}

	/// <summary>
	/// Returns the number of bytes removed. A size is added only after its delete succeeds, so
	/// locked files and folders are left in place and not counted.
	/// </summary>
	public static long ClearZgCache() {
		var tempPath = GetZGTempFolder();
		long totalDeleted = 0;

		// 1. Immediate deletion of files in the main directory
		foreach (var file in Directory.GetFiles(tempPath)) {
			try {
				if (File.Exists(file)) {
					var fileInfo = new FileInfo(file);
					var fileSize = fileInfo.Length;

					File.Delete(file);
					totalDeleted += fileSize;
				}
			}
			catch { }
		}

		// 2. Measure each subdirectory, then delete the entire directory
		foreach (var directory in Directory.GetDirectories(tempPath)) {
			try {
				// Measured before deletion, since the size can no longer be read afterwards.
				var directorySize = GetDirectorySize(directory);

				// Read-only files or folders would make the recursive delete fail, so their
				// attributes are reset first.
				ClearDirectoryAttributes(directory);
				Directory.Delete(directory, true);
				totalDeleted += directorySize;
			}
			catch { }
		}
		return totalDeleted;
	}

	/// <summary>
	/// Resets attributes to Normal on every file, then on every subfolder with the longest paths
	/// first, then on the root. A failure on one item is ignored and the loop moves on.
	/// </summary>
	private static void ClearDirectoryAttributes(string folderPath) {
		try {
			foreach (var file in Directory.EnumerateFiles(folderPath, "*", SearchOption.AllDirectories)) {
				try {
					File.SetAttributes(file, FileAttributes.Normal);
				}
				catch { }
			}

			foreach (var dir in Directory.EnumerateDirectories(folderPath, "*", SearchOption.AllDirectories)
			                             .OrderByDescending(path => path.Length)) {
				try {
					File.SetAttributes(dir, FileAttributes.Normal);
				}
				catch { }
			}

			File.SetAttributes(folderPath, FileAttributes.Normal);
		}
		catch { }
	}

	/// <summary>
	/// True when the temp root holds any file, or a subfolder that has any entry. Empty subfolders
	/// alone do not count.
	/// </summary>
	public static bool HasZgCacheEntries() {
		var tempPath = GetZGTempFolder();
		try {
			foreach (var file in Directory.GetFiles(tempPath)) {
				try {
					if (File.Exists(file)) {
						return true;
					}
				}
				catch { }
			}

			foreach (var directory in Directory.GetDirectories(tempPath)) {
				try {
					if (Directory.Exists(directory) && Directory.EnumerateFileSystemEntries(directory).Any()) {
						return true;
					}
				}
				catch { }
			}
		}
		catch { }

		return false;
	}

	/// <summary>
	/// Sums file lengths recursively. Any exception ends the walk and returns the sum gathered so
	/// far.
	/// </summary>
	private static long GetDirectorySize(string folderPath) {
		long size = 0;
		try {
			foreach (var file in Directory.GetFiles(folderPath, "*", SearchOption.AllDirectories)) {
				if (File.Exists(file)) {
					var fileInfo = new FileInfo(file);
					size += fileInfo.Length;
				}
			}
		}
		catch { }

		return size;
	}

	public static FolderInfo CountFoldersInZip(string fArchiveFile, Dictionary<string, string> dObfuscated = null) {
		var r = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		// Open the ZIP file
		using (FileStream fs = File.OpenRead(fArchiveFile)) {
			using var zip = new ZipFile(fs);

			var directories = zip.Cast<ZipEntry>()
			                     .Where(entry => entry.IsDirectory)
			                     .Select(entry => entry.Name).Distinct();
			foreach (var zeDir in directories) {
				if (string.IsNullOrEmpty(zeDir)) {
					continue;
				}

				var curPath = zeDir.Replace('/', '\\');
				if (dObfuscated != null) {
					dObfuscated.TryGetValue(curPath, out curPath);
				}

				if (curPath == "") {
					continue;
				}

				curPath = curPath.TrimEnd(Path.DirectorySeparatorChar);
				r.Add(curPath);
			}

			foreach (ZipEntry entry in zip) {
				if (!entry.IsFile) {
					continue;
				}

				var entryPath = entry.Name.Replace('/', '\\');
				if (dObfuscated != null) {
					dObfuscated.TryGetValue(entryPath, out entryPath);
				}

				var dirPath = Path.GetDirectoryName(entryPath);
				if (string.IsNullOrEmpty(dirPath)) {
					continue;
				}

				// Split the directory path into its parts (folders)
				var directories2 = dirPath.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);

				// Build the cumulative folder path
				var currentFolderPath = "";
				foreach (var folder in directories2) {
					currentFolderPath = Path.Combine(currentFolderPath, folder);
					if (!string.IsNullOrEmpty(currentFolderPath)) {
						r.Add(currentFolderPath);
					}
				}
			}

			var allFolders = r.Where(s => !string.IsNullOrEmpty(s)).ToArray();

			// The count covers only non-empty paths, while the list is the full set.
			FolderInfo folderInfo = new() {
				                              nFoldersCount = Convert.ToInt64(allFolders.Count()),
				                              nFoldersList  = r.ToArray()
			                              };
			return folderInfo;

		}
	}

	public static FolderInfo CountFoldersInSevenZip(string fArchiveFile) {
		var r = new HashSet<string>();
		using (var zip = new SevenZipExtractor(fArchiveFile)) {

			var directories = zip.ArchiveFileData.Where(entry => entry.IsDirectory).Select(entry => entry.FileName)
			                     .Distinct();
			foreach (var zeDir in directories) {
				if (string.IsNullOrEmpty(zeDir)) {
					continue;
				}

				var curPath = zeDir.Replace('/', '\\');
				// Trailing separators are removed so that "x\" and the "x" derived from a file
				// path become one entry.
				curPath = Path.TrimEndingDirectorySeparator(curPath);
				r.Add(curPath);
			}

			foreach (var entry in zip.ArchiveFileData) {
				if (entry.IsDirectory) {
					continue;
				}

				var dirPath = Path.GetDirectoryName(entry.FileName);
				if (string.IsNullOrEmpty(dirPath)) {
					continue;
				}

				var directories2 = dirPath.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);

				var currentFolderPath = "";
				foreach (var folder in directories2) {
					currentFolderPath = Path.Combine(currentFolderPath, folder);
					r.Add(currentFolderPath);
				}
			}
		}

		FolderInfo folderInfo = new() {
			                              nFoldersCount = Convert.ToInt64(r.Count()),
			                              nFoldersList  = r.ToArray()
		                              };
		return folderInfo;
	}

	public static bool IsValidPath(string path, bool allowRelativePaths = false) {
		var isValid = true;

		try {
			Path.GetFullPath(path);

			// With allowRelativePaths set, relative and rooted paths both pass. Otherwise the root must
			// contain more than separators, so "C:\x" passes but "\x" does not. Anything
			// GetFullPath rejects is invalid.
			if (allowRelativePaths) {
				isValid = true;
			}
			else {
				var root = Path.GetPathRoot(path);
				isValid = !string.IsNullOrEmpty(root.Trim('\\', '/'));
			}
		}
		catch (Exception) {
			isValid = false;
		}

		return isValid;
	}

	/// <summary>
	/// Creates an empty history file only when none exists. The stream is disposed at once so the
	/// file is not left locked.
	/// </summary>
	public static async void PrepareHistoryFile() {
		var historyFile = Path.Combine(GetZGAppData(), "history.txt");
		if (!File.Exists(historyFile)) {
			File.Create(historyFile).Dispose();
		}
	}

	/// <summary>
	/// Encrypts or decrypts the history file in place with Twofish in CFB8 mode. The two branches
	/// differ only in the direction passed to Init. The key is the lowercase hex of the first 16
	/// bytes of a SHAKE-256 hash of the hardware id, which gives 32 ASCII characters and so a
	/// 32-byte key. The IV comes from a fresh SHA3-seeded random generator on each call.
	/// </summary>
	public static async void HistoryEncryption(bool status) {
		if (status == true) {
			var cipherName =  "Twofish/CFB8";
			var hwId  =  await CryptoUtils.GetHardwareId(true);
			var hwIdKeyBytes = Encoding.UTF8.GetBytes(hwId);
			var digest = new ShakeDigest(256);
			digest.Reset();
			digest.BlockUpdate(hwIdKeyBytes, 0, hwIdKeyBytes.Length);
			var hash = new byte[digest.GetDigestSize()];
			digest.DoFinal(hash, 0);
			var hexKeyString = Hex.ToHexString(hash, 0, 16).ToLower();
			var keyBytes     = Encoding.UTF8.GetBytes(hexKeyString);

			var preRandomizer = new DigestRandomGenerator(new Sha3Digest());
			var iv = new byte[8];
			preRandomizer.NextBytes(iv);
			var ivOk = Encoding.ASCII.GetBytes(Encoding.UTF8.GetString(iv));

			var cipher = CipherUtilities.GetCipher(cipherName);
			var parameters = new ParametersWithIV(new KeyParameter(keyBytes), ivOk);
			cipher.Init(true, parameters);

			using var inStream = new FileStream(GetZGHistoryFile(), FileMode.OpenOrCreate,
			                                    FileAccess.ReadWrite);
			var                mStream = new MemoryStream();
			await inStream.CopyToAsync(mStream);
			mStream.Seek(0, SeekOrigin.Begin);
			// CFB8 works one byte at a time, so the output has the same length as the file. That
			// is why writing it back from position 0 replaces every old byte without truncating
			// the file.
			var encrypted = cipher.ProcessBytes(mStream.ToArray());
			inStream.Seek(0, SeekOrigin.Begin);
			var encStream = new MemoryStream(encrypted);
			await encStream.CopyToAsync(inStream);
			await inStream.FlushAsync();

		}
		else {
			var cipherName =  "Twofish/CFB8";
			var hwId  =  await CryptoUtils.GetHardwareId(true);
			var hwIdKeyBytes = Encoding.UTF8.GetBytes(hwId);
			var digest = new ShakeDigest(256);
			digest.Reset();
			digest.BlockUpdate(hwIdKeyBytes, 0, hwIdKeyBytes.Length);
			var hash = new byte[digest.GetDigestSize()];
			digest.DoFinal(hash, 0);
			var hexKeyString = Hex.ToHexString(hash, 0, 16).ToLower();
			var keyBytes     = Encoding.UTF8.GetBytes(hexKeyString);

			var preRandomizer = new DigestRandomGenerator(new Sha3Digest());
			var iv = new byte[8];
			preRandomizer.NextBytes(iv);
			var ivOk = Encoding.ASCII.GetBytes(Encoding.UTF8.GetString(iv));

			var cipher = CipherUtilities.GetCipher(cipherName);
			var parameters = new ParametersWithIV(new KeyParameter(keyBytes), ivOk);
			cipher.Init(false, parameters);

			using var inStream = new FileStream(GetZGHistoryFile(), FileMode.OpenOrCreate,
			                                    FileAccess.ReadWrite);
			var                mStream = new MemoryStream();
			await               inStream.CopyToAsync(mStream);
			mStream.Seek(0,     SeekOrigin.Begin);
			var encrypted =      cipher.ProcessBytes(mStream.ToArray());
			inStream.Seek(0, SeekOrigin.Begin);
			var encStream = new MemoryStream(encrypted);
			await encStream.CopyToAsync(inStream);
			await inStream.FlushAsync();

		}
	}

	/// <summary>
	/// Keys are file paths and values are the expected CRC strings. The method returns how many
	/// files match, ignoring letter case, not how many fail.
	/// </summary>
	public static async Task<long> Crc32CheckFiles(Dictionary<string, string> dFiles) {
		long fCheckedOk = 0;
		foreach (var kv in dFiles) {
			var dCrc32 = kv.Value;
			var fCrc32 = await CryptoUtils.CRC32Hash(kv.Key);
			if (dCrc32.Equals(fCrc32, StringComparison.CurrentCultureIgnoreCase)) {
				fCheckedOk++;
			}
		}

		return fCheckedOk;
	}

	/// <summary>
	/// Returns the names of keys in the FILES section whose value contains searchValue as a
	/// substring. It returns null when that section is missing and an empty list when nothing
	/// matches.
	/// </summary>
	public static List<string> IniRetrieveKeyByValue(string iniPath, string searchValue, bool ignoreCase = true) {
		var parser = new FileIniDataParser();

		// Parse INI file
		var data    = parser.ReadFile(iniPath);
		var section = data["FILES"];
		if (section == null) {
			return null;
		}

		var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;

		var matches = section.Where(kv => kv.Value.Contains(searchValue, comparison)).Select(kv => kv.KeyName)
		                     .ToList();

		return matches;
	}

	/// <summary>
	/// Jumbo reuses the extra-large lookup with its flag set. An mIconSize value not handled by the
	/// switch returns null.
	/// </summary>
	public static BitmapImage GetFileIcon(string mFile, mIconSize mSize) {
		BitmapImage retIcon = null;
		switch (mSize) {
			case mIconSize.mSmall:
				retIcon = ShellUtils.GetFileIconSmall(mFile);
				break;
			case mIconSize.mLarge:
				retIcon = ShellUtils.GetFileIconNormal(mFile);
				break;
			case mIconSize.mXLarge:
				retIcon = ShellUtils.GetFileIconXlarge(mFile);
				break;
			case mIconSize.mJumbo:
				retIcon = ShellUtils.GetFileIconXlarge(mFile, true);
				break;
		}

		return retIcon;
	}

	/// <summary>
	/// Copies the shell icon into a new MemoryStream. The position is reset to 0 so callers read
	/// from the start, and an unhandled size returns an empty stream.
	/// </summary>
	public static async Task<Stream> GetFileIconStream(string mFile, mIconSize mSize) {
		var oStream = new MemoryStream();
		switch (mSize) {
			case mIconSize.mSmall:
				await ShellUtils.GetFileIconNormalStream(mFile, true).CopyToAsync(oStream);
				break;
			case mIconSize.mLarge:
				await ShellUtils.GetFileIconNormalStream(mFile).CopyToAsync(oStream);
				break;
			case mIconSize.mXLarge:
				await ShellUtils.GetFileIconXlargeStream(mFile).CopyToAsync(oStream);
				break;
			case mIconSize.mJumbo:
				await ShellUtils.GetFileIconXlargeStream(mFile, true).CopyToAsync(oStream);
				break;
		}

		oStream.Position = 0;
		return oStream;
	}
}
