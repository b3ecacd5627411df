using System;

namespace PridaRo.Utils;

/// <summary>
/// A file or directory to be placed in a Linux package.
/// </summary>
public sealed class LinuxPackageEntry
{
	public string PackagePath { get; set; }
	public string SourcePath { get; set; }
	public bool IsDirectory { get; set; }
	public long Size { get; set; }
	public DateTime LastWriteTime { get; set; }
	public int Mode { get; set; }
}
