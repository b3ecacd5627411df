/*
 * Severity given to Notify of a compression interaction; an unset value means Warning.
 */
namespace PridaRo.Utils;

internal enum CompressionNoticeKind
{
    Warning,
    Error,
}
