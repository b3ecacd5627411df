/*
 * Ways a self-extractor shows its file list; Hidden is the zero default.
 */
namespace PridaRo.Utils;

public enum SfxFileListMode
{
    Hidden,
    Expanded,
    Collapsed,
}
