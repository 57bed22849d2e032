namespace Lanvirex.Application;

/// <summary>
/// Paged query filter for inspection plans; paging fields come from BasePageInput. Status,
/// DataSource, DocumentStatus and the DateBegin/DateEnd pair are nullable, so a caller can leave
/// each unset, and the dates bound a range from either end alone. The text fields are plain strings
/// matched against warehouse, category, material, supplier, version and creator. MaterialIsNull is
/// a string rather than a bool, so its accepted values are whatever the query side compares it
/// against.
/// </summary>
public class QmInspectPlanInput : BasePageInput
{
    /// <summary>
    ///编码
    /// </summary>
    public string BillNo { get; set; }
    /// <summary>
    /// 仓库编码
    /// </summary>
    public string WarehouseNumber { get; set; }

    /// <summary>
    /// 仓库名称
    /// </summary>
    public string WarehouseName { get; set; }

    /// <summary>
    /// 检验物料类别编码
    /// </summary>
    public string InspectMaterialCategoryNumber { get; set; }

    /// <summary>
    /// 检验物料类别
    /// </summary>
    public string InspectMaterialCategoryName { get; set; }

    /// <summary>
    /// 创建日期开始
    /// </summary>
    public DateTime? DateBegin { get; set; }
    /// <summary>
    /// 创建日期结束
    /// </summary>
    public DateTime? DateEnd { get; set; }

    /// <summary>
    /// 业务状态
    /// </summary>
    public QmInspectPlanStatus? Status { get; set; }

    /// <summary>
    /// 标准
    /// </summary>
    public string Standard { get; set; }

    /// <summary>
    /// 数据来源
    /// </summary>

    public QmInspectPlanDataSource? DataSource { get; set; }

    /// <summary>
    /// 物料编码
    /// </summary>
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }

    /// <summary>
    /// 检验依据
    /// </summary>
    public string InspectionBasis { get; set; }

    /// <summary>
    /// 供应商编码
    /// </summary>
    public string SupplierNumber { get; set; }

    /// <summary>
    /// 供应商名称
    /// </summary>
    public string SupplierName  { get; set; }

    /// <summary>
    /// 版本号
    /// </summary>
    public string VersionNumber { get; set; }
    /// <summary>
    ///描述
    /// </summary>
    public string? Memo { get; set; }
    /// <summary>
    ///创建人
    /// </summary>
    public string CreateUserName { get; set; }
    /// <summary>
    ///单据状态
    /// </summary>
    public DocumentStatus? DocumentStatus { get; set; }
    /// <summary>
    ///是否物料为空
    /// </summary>
    public string MaterialIsNull { get; set; }

}
