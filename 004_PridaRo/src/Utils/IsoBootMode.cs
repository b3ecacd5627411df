/*
 * Boot targets for an ISO image; Bios is the zero default.
 */
namespace PridaRo.Utils;

public enum IsoBootMode
{
    Bios,
    Uefi,
    BiosAndUefi,
}
