/*
 * Implicit values 0 to 4 run from N through 合格 in declaration order.
 */
namespace Lanvirex.Core.Enum;

public enum BOMVerificationStatus
{
    N,
    Completed,
    Verifying,
    Pending,
    合格,
}
