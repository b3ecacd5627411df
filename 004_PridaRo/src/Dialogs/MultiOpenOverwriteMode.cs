/*
 * Choices for handling files that already exist when several are opened; OverwriteAlways, being
 * zero, is the default value.
 */
namespace PridaRo.Dialogs;

public enum MultiOpenOverwriteMode
{
    OverwriteAlways,
    OverwriteIfNewer,
    KeepBoth,
}
