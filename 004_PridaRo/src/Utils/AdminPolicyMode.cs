/*
 * Admin policy states; an uninitialised value is Unlocked, the first and zero member.
 */
namespace PridaRo.Utils;

public enum AdminPolicyMode
{
    Unlocked,
    Locked,
    Enforced,
}
