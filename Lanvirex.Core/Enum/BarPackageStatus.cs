using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>
/// 包装状态（BarPackage.Status 以整数保存）
/// </summary>
public enum BarPackageStatus
{
    正常 = 0,
    已作废 = 1,
}
