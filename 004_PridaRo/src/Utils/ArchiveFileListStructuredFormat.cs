/*
 * Structured formats an archive file list can be written in; Xml is the zero default.
 */
namespace PridaRo.Utils;

public enum ArchiveFileListStructuredFormat
{
    Xml,
    Json,
    Sql,
}
