/*
 * Four stock bill kinds, numbered implicitly from zero in declaration order.
 */
namespace Lanvirex.Application.ExternalSystem.Dto;

public enum StkBillEnum
{
    PRDPickMtrl,
    PrdFeedMtrl,
    PrdReturnMtrl,
    PrdFeedMtrlAudit,
}
