/*
 * Turns a parcel of selected files and folders into a flat plan of ISO paths, each with a source
 * path and size, plus the directories to create. CreateBuildPlan adds loose files first and then
 * walks each distinct folder. Every path passes through ToIsoPath, so it uses forward slashes with
 * no leading or trailing slash. A case-insensitive map of claimed ISO paths shared by AddFile
 * keeps the first source and reports later ones as "path: first | second".
 * NormalizeVolumeIdentifier is independent and produces the disc label.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DiscUtils.Fat;
using DiscUtils.Iso9660;
using DiscUtils.Udf;
using DiscUtils.Streams;
using Windows.Storage;
using FileAttributes = System.IO.FileAttributes;

namespace PridaRo.Utils;

/// <summary>
/// Settings for one ISO job. CreateBuildPlan reads the file and folder selections plus the
/// path-storage, subfolder, hidden/system and root-placement options.
/// </summary>
public class IsoCreationParcel
{
	public StorageFile IsoFile { get; set; }
	public string IsoPath { get; set; }
	public List<StorageFile> Files { get; set; } = new();
	public List<StorageFolder> Folders { get; set; } = new();
	public List<string> FolderPaths { get; set; } = new();
	public ulong TotalSize { get; set; }
	public int TotalFiles { get; set; }
	public int TotalFolders { get; set; }
	public string SessionFolder { get; set; }
	public string PageGuid { get; set; }
	/// <summary>
	/// Matches the fallback that NormalizeVolumeIdentifier uses when a label ends up empty.
	/// </summary>
	public string VolumeIdentifier { get; set; } = "ELMENEX_ISO";
	public IsoFileSystemKind FileSystemKind { get; set; }
	public bool UseJoliet { get; set; } = true;
	public bool IncludeSubfolders { get; set; } = true;
	public bool IncludeEmptyFolders { get; set; } = true;
	public ComprEnums.zipPathStorage PathStorage { get; set; }
	public bool UseDragDropPathPolicy { get; set; }
	public bool IncludeHiddenSystem { get; set; }
	public bool StoreFolderContentsAtRoot { get; set; }
	public IsoBootOptions BootOptions { get; set; }
	public bool DoObfuscation { get; set; }
	public bool DoStrictObfuscation { get; set; }
	public bool ExportObfuscatedNames { get; set; }
	public bool DeleteOriginalFiles { get; set; }
	public bool QuitElmeNex { get; set; }
	public bool ShutdownSystem { get; set; }
	public bool LogCompression { get; set; }
	public bool ExportListFiles { get; set; }
}

public sealed class IsoBuildEntry
{
	public string IsoPath { get; set; }
	public string SourcePath { get; set; }
	public long Size { get; set; }
}

/// <summary>
/// Files is unique by ISO path, and Directories holds each path once, both compared
/// case-insensitively.
/// </summary>
public sealed class IsoBuildPlan
{
	public List<IsoBuildEntry> Files { get; } = new();
	public List<string> Directories { get; } = new();
}

/// <summary>
/// Stages source paths into a virtual ISO tree.
/// </summary>
public static class IsoCreationHelper
{
	public static string NormalizeVolumeIdentifier(string value)
	{
		string result = string.IsNullOrWhiteSpace(value) ? "ELMENEX_ISO" : value.Trim();
		// For example, " my disc.v2 " is trimmed, upper-cased to "MY DISC.V2" and becomes
		// "MY_DISC_V2". Runs of underscores then collapse to one, edge underscores are dropped, an
		// empty result reverts to the default, and the label is cut to 32 characters.
		result = new string(result.ToUpperInvariant().Select(ch => InvalidIsoLabelCharacters.Contains(ch) ? '_' : ch).ToArray());
		while (result.Contains("__", StringComparison.Ordinal))
			result = result.Replace("__", "_", StringComparison.Ordinal);
		result = result.Trim('_');
		if (string.IsNullOrWhiteSpace(result)) result = "ELMENEX_ISO";
		return result.Length > 32 ? result.Substring(0, 32) : result;
	}

	public static IsoBuildPlan CreateBuildPlan(IsoCreationParcel parcel, out List<string> duplicateEntries)
	{
		var plan = new IsoBuildPlan();
		// Keyed by normalized ISO path and holding the first source that claimed it. A later
		// claimant is reported rather than added.
		var usedPaths = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		duplicateEntries = new List<string>();

		// Loose files go in before folder contents, so they keep any contested path.
		foreach (StorageFile file in parcel.Files)
		{
			var mode = ArchivePathStorageHelper.GetDragDropFilePathMode(parcel.PathStorage, parcel.UseDragDropPathPolicy);
			AddFile(plan, usedPaths, duplicateEntries, file.Path, GetSingleFileIsoPath(file.Path, mode), parcel.IncludeHiddenSystem);
		}

		// A folder given both by path and as a StorageFolder is walked only once.
		foreach (string folderPath in parcel.FolderPaths.Concat(parcel.Folders.Select(folder => folder.Path)).Distinct(StringComparer.OrdinalIgnoreCase))
			AddFolder(plan, usedPaths, duplicateEntries, folderPath, parcel);

		return plan;
	}

	private static void AddFolder(IsoBuildPlan plan, Dictionary<string, string> usedPaths, List<string> duplicateEntries, string folderPath, IsoCreationParcel parcel)
	{
		SearchOption searchOption = parcel.IncludeSubfolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
		// Stored paths are measured from the folder's parent. When contents go at root, they are
		// measured from the folder itself.
		string baseFolder = Directory.GetParent(folderPath)?.FullName ?? Path.GetDirectoryName(folderPath);
		// A copied folder either becomes its own root entry or has only its
		// contents surfaced at ISO root. In the latter case the selected folder
		// must not also create itself as an extra child directory.
		if (parcel.StoreFolderContentsAtRoot) baseFolder = folderPath;

		if (!parcel.StoreFolderContentsAtRoot && parcel.PathStorage != ComprEnums.zipPathStorage.NoPath)
		{
			string rootRelative = ArchivePathStorageHelper.GetStoredPath(folderPath, baseFolder, parcel.PathStorage);
			string rootIsoPath = ToIsoPath(rootRelative);
			AddDirectory(plan, rootIsoPath);
		}

		foreach (string directory in Directory.EnumerateDirectories(folderPath, "*", searchOption))
		{
			if (!parcel.IncludeHiddenSystem && HasHiddenOrSystemInPath(directory, folderPath)) continue;
			if (parcel.PathStorage != ComprEnums.zipPathStorage.NoPath)
			{
				string relative = ArchivePathStorageHelper.GetStoredPath(directory, baseFolder, parcel.PathStorage);
				string isoPath = ToIsoPath(relative);
				AddDirectory(plan, isoPath);
			}
		}

		foreach (string file in Directory.EnumerateFiles(folderPath, "*", searchOption))
		{
			if (!parcel.IncludeHiddenSystem && HasHiddenOrSystemInPath(file, folderPath)) continue;
			// With NoPath only the file name is kept, so same-named files from different
			// subfolders collide and all but the first end up in duplicateEntries.
			string relative = parcel.PathStorage == ComprEnums.zipPathStorage.NoPath
				? Path.GetFileName(file)
				: ArchivePathStorageHelper.GetStoredPath(file, baseFolder, parcel.PathStorage);
			AddFile(plan, usedPaths, duplicateEntries, file, relative, parcel.IncludeHiddenSystem);
		}
	}

	private static void AddDirectory(IsoBuildPlan plan, string isoPath)
	{
		// Normalizing again matters because AddFile passes Path.GetDirectoryName output, which
		// uses backslashes on Windows.
		isoPath = ToIsoPath(isoPath);
		if (string.IsNullOrWhiteSpace(isoPath)) return;
		if (!plan.Directories.Contains(isoPath, StringComparer.OrdinalIgnoreCase))
			plan.Directories.Add(isoPath);
	}

	private static void AddFile(IsoBuildPlan plan, Dictionary<string, string> usedPaths, List<string> duplicateEntries, string sourcePath, string isoPath, bool includeHiddenSystem)
	{
		// The item's own attribute is checked here; folder walks also test its parent directories
		// first.
		if (!includeHiddenSystem && HasHiddenOrSystemAttribute(sourcePath)) return;

		isoPath = ToIsoPath(isoPath);
		if (string.IsNullOrWhiteSpace(isoPath)) return;
		if (usedPaths.TryGetValue(isoPath, out string existingSource))
		{
			duplicateEntries.Add($"{isoPath}: {existingSource} | {sourcePath}");
			return;
		}

		usedPaths.Add(isoPath, sourcePath);
		// The size is read from disk now, when the plan is built.
		plan.Files.Add(new IsoBuildEntry
		{
			IsoPath = isoPath,
			SourcePath = sourcePath,
			Size = new FileInfo(sourcePath).Length
		});

		// Only the immediate parent is added here, so "a/b/c.txt" adds "a/b".
		string directory = Path.GetDirectoryName(isoPath);
		if (!string.IsNullOrWhiteSpace(directory)) AddDirectory(plan, directory);
	}

	private static string GetSingleFileIsoPath(string filePath, ComprEnums.zipPathStorage pathStorage)
	{
		string relativeBase = ArchivePathStorageHelper.GetSingleFileRelativeBaseFolder(filePath, pathStorage);
		return ArchivePathStorageHelper.GetStoredPath(filePath, relativeBase, pathStorage);
	}

	private static string ToIsoPath(string path)
	{
		// For example, "\a\b\" becomes "a/b", and null becomes empty, which callers skip.
		return (path ?? string.Empty).Replace('\\', '/').Trim('/');
	}

	private static bool HasHiddenOrSystemAttribute(string path)
	{
		FileAttributes attrs = File.GetAttributes(path);
		return attrs.HasFlag(FileAttributes.Hidden) || attrs.HasFlag(FileAttributes.System);
	}

	private static bool HasHiddenOrSystemInPath(string path, string stopAtFolder)
	{
		string current = path;
		string stopFull = Path.GetFullPath(stopAtFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
		// Climbs from the item up to the selected folder and tests each level, including that
		// folder itself. As a result, a hidden selected folder excludes everything under it, and
		// the walk also stops at the drive root.
		while (!string.IsNullOrWhiteSpace(current))
		{
			if (HasHiddenOrSystemAttribute(current)) return true;
			string currentFull = Path.GetFullPath(current).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			if (currentFull.Equals(stopFull, StringComparison.OrdinalIgnoreCase)) break;
			current = Directory.GetParent(current)?.FullName;
		}
		return false;
	}

	// Characters replaced with '_' in volume labels.
	private static readonly char[] InvalidIsoLabelCharacters = Path.GetInvalidFileNameChars()
		.Concat(new[] { ' ', '.', ',', ';', ':', '+', '=', '[', ']', '"', '\'', '/', '\\' })
		.Distinct()
		.ToArray();
}
