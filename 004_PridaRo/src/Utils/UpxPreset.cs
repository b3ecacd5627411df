/*
 * UPX presets; Minimal is the zero default.
 */
namespace PridaRo.Utils;

public enum UpxPreset
{
    Minimal,
    Optimal,
    Maximum,
    Custom,
}
