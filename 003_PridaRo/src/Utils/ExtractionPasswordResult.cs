/*
 * Holds the answer to an archive password prompt: cancel, skip, or password.
 */
namespace PridaRo.Utils;

internal sealed record ExtractionPasswordResult(bool Cancel, bool Skip, string? Password, bool ApplyToAll);
