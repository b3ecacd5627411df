/*
 * File systems for an ISO image; Iso9660 is the zero default.
 */
namespace PridaRo.Utils;

public enum IsoFileSystemKind
{
    Iso9660,
    Udf,
}
