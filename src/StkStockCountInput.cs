using Admin.NET.Core;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application;

/// <summary>
/// Paged filter for stock counts; paging fields come from BasePageInput. The string filters may
/// arrive null. PushFlag is nullable, so a request can leave the push state unset instead of being
/// forced to the enum's default value.
/// </summary>
public class StkStockCountInput : BasePageInput
{
    /// <summary>
    /// 单据编号
    /// </summary>
    public string BillNo { get; set; }

    /// <summary>
    /// 名称
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 仓库编码
    /// </summary>
    public string WarehouseNumber { get; set; }

    /// <summary>
    /// 仓库名称
    /// </summary>
    public string WarehouseName { get; set; }

    /// <summary>
    /// ES单据编号
    /// </summary>
    public string EsBillNo { get; set; }

    /// <summary>
    /// 推送ES标识
    /// </summary>
    public PushFlag? PushFlag { get; set; }
}
