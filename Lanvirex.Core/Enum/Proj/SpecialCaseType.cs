/*
 * Five case names, implicitly numbered 0 to 4 in declaration order.
 */
namespace Lanvirex.Core.Enum.Proj;

public enum SpecialCaseType
{
    IsAllowAllocate,
    IsMustFifo,
    IsOverOut,
    IsExpandBom,
    IsBarcodeKfPeriod,
}
