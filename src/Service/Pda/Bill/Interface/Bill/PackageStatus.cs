/*
 * Integer package status constants. Create, New, Enabled, 在库 and 发起 all equal BarPackageStatus.正常
 * as an int, and Submit is 2.
 */
namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

/// <summary>
/// 包装状态(BarPackage.Status 的整数值): 新建的包装为正常(BarPackageStatus.正常), 已提交的包装不再装箱
/// </summary>
public static class PackageStatus
{
    public const int Create = (int)BarPackageStatus.正常;
    public const int New = Create;
    public const int Enabled = Create;
    public const int 在库 = Create;
    public const int 发起 = Create;
    public const int Submit = 2;
}
