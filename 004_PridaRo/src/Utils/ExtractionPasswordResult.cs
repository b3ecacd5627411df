/*
 * Immutable record bundling cancel and skip flags, a password and an apply-to-all flag.
 */
using Microsoft.UI.Xaml;

namespace PridaRo.Utils
{
    internal sealed record ExtractionPasswordResult(
        bool Cancel,
        bool Skip,
        string Password,
        bool ApplyToAll);
}
