/*
 * Kinds of cell in a spreadsheet file list of an archive; Text, being zero, is the default.
 */
namespace PridaRo.Utils;

internal enum ArchiveFileListExcelCellKind
{
    Text,
    Number,
    Date,
    Time,
}
