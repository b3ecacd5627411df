/*
 * Destination folder choices for a self-extractor, held as uint; Editable is zero and so the
 * default.
 */
namespace PridaRo.Utils;

public enum SfxDestinationFolder : uint
{
    Editable,
    Desktop,
    Documents,
    Downloads,
    Pictures,
    Music,
    Videos,
    Favorites,
}
