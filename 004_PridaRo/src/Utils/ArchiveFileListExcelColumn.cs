/*
 * Describes one spreadsheet column: its title, a width defaulting to 18, a per-entry value
 * selector and a cell kind.
 */
using System;

namespace PridaRo.Utils;

internal sealed class ArchiveFileListExcelColumn
{
    public string Title { get; set; }
    public double Width { get; set; } = 18;
    public Func<ArchiveFileListPdfEntry, object?> ValueSelector { get; set; }
    public ArchiveFileListExcelCellKind CellKind { get; set; }
}
