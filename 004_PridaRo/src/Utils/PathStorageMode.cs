/*
 * Ways paths are stored; Relative is the zero default.
 */
namespace PridaRo.Utils;

public enum PathStorageMode
{
    Relative,
    None,
    FullWithoutDrive,
}
