/*
 * Ways a suspicious-file marker can match a file; an unset value means ExactName, the zero member.
 */
namespace PridaRo.Models;

public enum SuspiciousFileMarkerMatchType
{
    ExactName,
    Extension,
    Wildcard,
    BuiltInRule,
}
