using System.ComponentModel;

namespace Lanvirex.Application.Pda.Proj.ProjPackage;

/// <summary>
/// Values 0 to 2 are fixed; each name states where scanning happens and where sorting happens.
/// </summary>
public enum ProjBridanorScanType
{
    /// <summary>
    /// 客户外扫描，工厂内分拣
    /// </summary>
    [Description("客户外_徕木内")]客户外_徕木内 = 0,


    /// <summary>
    /// 工厂外扫描，客户内分拣
    /// </summary>
    [Description("徕木外_客户内")] 徕木外_客户内 = 1,

    /// <summary>
    /// 客户外扫描，客户内二次分拣
    /// </summary>
    [Description("客户外_客户内")] 客户外_客户内 = 2
}
