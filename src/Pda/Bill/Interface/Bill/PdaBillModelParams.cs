/*
 * Business parameters of a bill model. A new instance audits after save and finds the source from
 * scanned barcodes by default. It uses MaterialId as its only match field and 25 merge fields
 * covering material, unit, batch, dates, aux property, stock, location and source bill. The
 * quantity field list and ScanBarcodeOperations start empty, and the scan steps sit in list order.
 * The initializers give each instance its own lists.
 */
using Lanvirex.Application.Pda.Bill.Interface.Basic;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Service.Pda.Enum;

namespace Lanvirex.Application.Pda.Bill.Interface.Bill;

/// <summary>
/// 单据模型的业务参数
/// </summary>
public class PdaBillModelParams
{
    /// <summary>Erp 类型(K3Cloud, K3Wise)</summary>
    public string ErpKey { get; set; }

    /// <summary>保存后自动审核</summary>
    public bool IsAutoAudit { get; set; } = true;

    /// <summary>条码操作类型</summary>
    public BarOpType OpType { get; set; }

    /// <summary>仓库的取法</summary>
    public FirstStockType FirstStockType { get; set; }

    /// <summary>允许超出源单数量</summary>
    public bool IsOverSourceQty { get; set; }

    /// <summary>允许源单以外的物料</summary>
    public bool IsOverSourceItem { get; set; }

    /// <summary>扫描来自源单的条码时自动带出源单</summary>
    public bool IsScanBarcodeFindSource { get; set; } = true;

    /// <summary>分盘条码扫描时先确认数量</summary>
    public bool IsDeductShowModifyQty { get; set; }

    /// <summary>检查条码在库状态(入库单不在库, 出库单在库)</summary>
    public bool IsBarcodeOpTypeInOutLimit { get; set; }

    /// <summary>制单(不扫描条码, 直接按源单数量提交)</summary>
    public bool IsMakeBill { get; set; }

    /// <summary>先进先出检查</summary>
    public bool IsFifo { get; set; }

    /// <summary>
    /// This class sets no default, so it starts at the enum's zero value, separately from IsFifo.
    /// </summary>
    public PdaFifoHintType FifoHintType { get; set; }

    /// <summary>条码与明细匹配的字段</summary>
    public List<PdaSummaryOperationField> SummaryOperationFields { get; set; } = new()
    {
        new() { FieldName = "MaterialId" },
    };

    /// <summary>提交时合并为一行的字段</summary>
    public List<PdaSummaryBillField> SummaryBillFields { get; set; } = new[]
    {
        "MaterialId", "MaterialNumber", "MaterialName", "MaterialSpec", "UnitId", "UnitNumber", "UnitName",
        "BatchNo", "ProduceDate", "ExpiryDate", "ExpPeriod", "AuxPropId", "AuxPropNumber", "AuxPropName",
        "StockId", "StockNumber", "StockName", "StockLocId", "StockLocNumber", "StockLocName",
        "SourceBillKey", "SourceBillId", "SourceBillNo", "SourceBillEntryId", "SourceBillEntrySeq"
    }.Select(r => new PdaSummaryBillField { FieldName = r }).ToList();

    /// <summary>提交时按行累加的数量字段</summary>
    public List<PdaSummaryBillField> SummaryBillQtyFields { get; set; } = new();

    /// <summary>扫码业务, 按顺序执行</summary>
    public List<IPdaScanBarcodeOperation> ScanBarcodeOperations { get; set; } = new();
}
