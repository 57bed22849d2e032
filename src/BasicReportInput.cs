using Admin.NET.Core;

namespace Lanvirex.Application;

/// <summary>
/// Page and PageSize come from BasePageInput. Both date bounds are optional and inclusive. They are
/// compared against the stored BillDate, including its time of day.
/// </summary>
public class BasicReportInput : BasePageInput
{
    /// <summary>
    /// 出库开始日期
    /// </summary>
    public DateTime? BillDateBegin { get; set; }
    /// <summary>
    /// 出库截止日期
    /// </summary>
    public DateTime? BillDateEnd { get; set; }


    /// <summary>
    /// 仓库编码
    /// </summary>
    public  string WarehouseNumber { get; set; }
    /// <summary>
    /// 仓库名称
    /// </summary>
    public  string WarehouseName { get; set; }
    /// <summary>
    /// 渠道编码
    /// </summary>
    public string CustomerNumber { get; set; }
    /// <summary>
    /// 渠道名称
    /// </summary>
    public string CustomerName { get; set; }
    /// <summary>
    /// 物料编码
    /// </summary>
    public string MaterialNumber { get; set; }
    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }
 
 
}
