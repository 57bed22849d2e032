using System.Collections.Generic;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Service.Pda.Enum;

namespace Lanvirex.Application.Pda.LocalBill;

/// <summary>
/// PDA本地开单参数类
/// </summary>
public class PdaLocalBillModelParams
{
    /// <summary>
    /// Erp业务单据Key
    /// </summary>
    public string ErpKey { get; set; }
    
    /// <summary>
    /// 是否自动审核
    /// </summary>
    public bool IsAutoAudit { get; set; }
    
    /// <summary>
    /// 出入库单据取货位方式
    /// 0:不启用,1:按表头仓库排序,2:按明细仓库排序
    /// </summary>
    public Lanvirex.Application.Pda.Enum.FirstStockType FirstStockType { get; set; }

    /// <summary>
    /// 是否扫描超源单Qty（Qty = 单据数量 - Sum(源单数量)）
    /// </summary>
    public bool IsOverSourceQty { get; set; }

    /// <summary>
    /// 是否扫描超源单Item（Item = 单据明细 - 源单明细）
    /// </summary>
    public bool IsOverSourceItem { get; set; }
    
    /// <summary>
    /// 是否扫描条码自动捡货
    /// </summary>
    public bool IsScanBarcodeFindSource { get; set; }

    /// <summary>
    /// 允许编辑自动扣除的可扫描数量
    /// </summary>
    public bool IsDeductShowModifyQty { get; set; }
    
    /// <summary>
    /// 扫描库存条码类型限制出入库操作
    /// </summary>
    public bool IsBarcodeOpTypeInOutLimit { get; set; }
    
    /// <summary>
    /// 是否制单
    /// </summary>
    public bool IsMakeBill { get; set; }

    /// <summary>
    /// 操作类型
    /// </summary>
    public Lanvirex.Core.Enum.BarOpType OpType { get; set; }

    /// <summary>
    /// 列表框小计字段
    /// </summary>
    public List<PdaLocalBillSummaryBillField> SummaryBillFields { get; set; }

    /// <summary>
    /// 操作框小计字段
    /// </summary>
    public List<PdaLocalBillSummaryOperationField> SummaryOperationFields { get; set; }

    /// <summary>
    /// 列表框展示单据明细字段
    /// </summary>
    public List<PdaLocalBillSummaryDetailShowField> SummaryDetailShowFields { get; set; }

    /// <summary>
    /// 扫描条码赋值单据字段列表
    /// </summary>
    public List<PdaLocalBillSummaryBillField> SummaryBillQtyFields { get; set; }

    /// <summary>
    /// 扫描条码完成操作
    /// </summary>
    public List<IPdaLocalBillScanBarcodeOperation> ScanBarcodeOperations { get; set; }

    /// <summary>
    /// FIFO获取数据
    /// </summary>
    public bool IsFifo { get; set; }

    /// <summary>
    /// FIFO提醒方式
    /// </summary>
    public PdaFifoHintType FifoHintType { get; set; }

    /// <summary>
    /// 是否扣减匹配件源单数量
    /// </summary>
    public bool IsDeductMatchSourceQty { get; set; }

    /// <summary>
    /// 多源单
    /// </summary>
    public bool IsMultiSource { get; set; }

    /// <summary>
    /// 提交后是否重新读取源单数据
    /// </summary>
    public bool IsAutoAuditSuccess { get; set; }

    /// <summary>
    /// 是否启用超发
    /// </summary>
    public bool IsOverCharge { get; set; }

    /// <summary>
    /// 盘点时已盘满的行按同号条码的已扫数量合计重算(否则清零)
    /// </summary>
    public bool IsInventoryHaveMatchingSumStock { get; set; }
}
