namespace PridaRo;

/// <summary>
/// The key the archive page sorts its listing by: the status-bar sort menu and the details
/// headers (CorePage.ApplyArchiveSort).
/// </summary>
public enum ArchiveSortMode
{
    Name,
    Date,
    Size,
    PackedSize,
    Ratio,
    Path,
    Attributes,
    Comment,
    Crc,
    FileType,
    HostOs,
    Method
}
