/*
 * Plain data classes for building a Linux package: entries describing each item to pack and where
 * it goes, and the package's control fields.
 */
using System;

namespace PridaRo.Utils;

/// <summary>
/// Describes one packed item. Size and LastWriteTime hold whatever was assigned and are not read
/// from SourcePath.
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

/// <summary>
/// The control fields of a Linux package, as filled in by the compression dialog.
/// </summary>
public sealed class LinuxPackageMetadata
{
	public string PackageName { get; set; }
	public string Version { get; set; }
	public string Release { get; set; }
	public string Architecture { get; set; }
	public string Maintainer { get; set; }
	public string Summary { get; set; }
	public string Description { get; set; }
	public string License { get; set; }
	public string Section { get; set; }
	public string Priority { get; set; }
	public string Homepage { get; set; }
}
