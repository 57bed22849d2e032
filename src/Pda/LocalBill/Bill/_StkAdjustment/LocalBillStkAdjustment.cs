/*
 * Model types whose property names link parameters read through nameof: an adjustment bill with a
 * single entry, that entry with batch-replace and auxiliary quantity, a scan detail extended with
 * department, employee, project and auxiliary fields, and a calculated barcode with auxiliary ids.
 */
namespace Lanvirex.Application.Pda.LocalBill.Bill._StkAdjustment;

/// <summary>
/// 库存调整单在链接参数中的字段(按 nameof 取字段名): 分录 Entries 为一行分录
/// </summary>
public class LocalBillStkAdjustment : StkAdjustment
{
    /// <summary>
    /// new hides the base Entries with one entry object, so a path such as Entries.AuxQty resolves
    /// to a property of that entry.
    /// </summary>
    public new LocalBillStkAdjustmentEntry Entries { get; set; }

    public string AssetCategory { get; set; }
}

/// <summary>
/// 库存调整单分录在链接参数中的字段
/// </summary>
public class LocalBillStkAdjustmentEntry : StkAdjustmentEntry
{
    public bool IsAllowBatchNoReplace { get; set; }

    public decimal AuxQty { get; set; }
}

/// <summary>
/// 扫描数据(单据头和明细)在链接参数中的字段
/// </summary>
public class BillBaseDataScan : PdaLocalBillScanDetail
{
    public string DepartmentId { get; set; }
    public string DepartmentNumber { get; set; }
    public string DepartmentName { get; set; }
    public string EmployeeId { get; set; }
    public string ProjectName { get; set; }
    public string ContractProjectName { get; set; }
    public string OutTypeNumber { get; set; }
    public string ExpenseName { get; set; }
    public string AssetCategoryName { get; set; }
    public string AuxUnitId { get; set; }
    public decimal AuxQty { get; set; }
    public bool IsAllowBatchNoReplace { get; set; }
}

/// <summary>
/// 扫描的条码在链接参数中的字段
/// </summary>
public class InventoryBarcode : PdaLocalBillCalcBarcode
{
    public long? AuxUnitId { get; set; }
    public long? AuxPropValueId { get; set; }
}
