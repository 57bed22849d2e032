/*
 * Configures the PDA template for the red outsourced processing issue, keyed "28_28Red" and linked
 * from source type "28" to the same type with Rob -1. SetSubmitRowValue negates scanned quantities
 * and requires a purpose id and a supplier on the scan head. It also copies the father-product,
 * ICMO and PPBOM entry values into the columns CreateSubmitTable reserves for them.
 * BillDataInitialization and AfterSetSourceInfo both preset the purpose to a fixed id, number and
 * name, so the default is present whether the bill starts empty or from a source bill.
 */
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.K3Wise;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Core.Enum;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using System.Data;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Wise;

/// <summary>
/// 委外加工出库(红)
/// </summary>
public class PdaWise28_28RedBillModel : PdaWiseBillModelBase
{
    #region 模板配置基类
    /// <summary>
    /// 模板参数
    /// </summary>
    private class BillParams : PdaWiseBillModelParams
    {
        /// <summary>
        /// As in the red requisition, the operation type is inbound while SetSubmitRowValue writes
        /// the quantities as negatives.
        /// </summary>
        public BillParams()
        {
            // 远程操作类型
            OpType = BarOpType.入库;
            // 首笔分录默认仓库   对货主生效  可不配置
            FirstStockType = FirstStockType.Select;
        }
    }
    #endregion

    /// <inheritdoc />
    public override PdaBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };

    /// <summary>
    /// 初始化 <see cref="PdaWise28_28RedBillModel"/> 类的新实例。
    /// </summary>
    public PdaWise28_28RedBillModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <inheritdoc />
    public override string Key { get; } = "28_28Red";

    /// <inheritdoc />
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
    {
        // Every column written in this method must appear in CreateSubmitTable, or the DataRow
        // indexer throws. Both manager fields receive EmpId, and a missing date falls back to
        // today.
        newRow["FFManagerID__0"] = EmpId;
        newRow["FSManagerID__0"] = EmpId;
        newRow["FDate__0"] = scanHead.Date ?? DateTime.Now.Date;
        newRow["FItemId__1"] = summaryInfo.Values.MaterialId;
        newRow["FUnitId__1"] = summaryInfo.Values.UnitId;
        // The scanned quantity is negated, so a scan of 3 becomes -3 here and again in FQty__1.
        newRow["Fauxqty__1"] = -summaryInfo.ScanQty;
        newRow["FDCSPID__1"] = summaryInfo.Values.StockLocId;
        newRow["FSCStockID__1"] = summaryInfo.Values.StockId;
        newRow["FBatchNo__1"] = summaryInfo.Values.BatchNo;
        newRow["FKFDate__1"] = (object)summaryInfo.Values.ProduceDate ?? DBNull.Value;
        newRow["FKFPeriod__1"] = summaryInfo.Values.ExpPeriod;


        // String interpolation turns a null purpose into an empty string, so a missing and an
        // empty FPurposeID both throw. This check and the supplier check below run only after the
        // entry fields above have been written.
        if ($"{scanHead["FPurposeID"]}" == "")
        {
            throw Oops.Bah(L.Text["委外类型不能为空!"]);
        }

        if ((scanHead.SupplierId ?? "") == "")
        {
            throw Oops.Bah(L.Text["加工单位不能为空!"]);
        }

        // The purpose is read from the scan head by field name, the same name that
        // BillDataInitialization fills and the purpose lookup maps into.
        newRow["FPurposeID__0"] = scanHead["FPurposeID"];
        newRow["FSupplyID__0"] = scanHead.SupplierId;

        newRow["FQty__1"] = -summaryInfo.ScanQty;

        // These three values are read from the summary by name rather than through typed
        // properties, and they land in the group CreateSubmitTable marks for barcode issue.
        newRow["FFatherProductID__1"] = summaryInfo.Values["FFatherProductID"];
        newRow["FICMOInterId__1"] = summaryInfo.Values["FIcmoInterId"];
        newRow["FPPBOMEntryId__1"] = summaryInfo.Values["FPPBOMEntryId"];
        newRow["FSourceInterId__1"] = summaryInfo.Values.SourceBillId;
        // The source type comes from BillLink.SourceKey, which is "28".
        newRow["FSourceTranType__1"] = Config.BillSchema.BillLink.SourceKey;
        newRow["FSourceEntryId__1"] = summaryInfo.Values.SourceBillEntryId;
        newRow["FSourceBillNo__1"] = summaryInfo.Values.SourceBillNo;
    }

    /// <inheritdoc />
    public override DataTable CreateSubmitTable()
    {
        // Columns added by name are string typed. Compared with the requisition model, this table
        // has no FDeptID__0 or FReProduceType__1, but it adds purpose, supplier and the three
        // barcode-issue columns.
        var submitTable = new DataTable
        {
            Columns =
            {
                // 单头
                "FFManagerID__0", "FSManagerID__0", "FDate__0",
                // 单体
                "FItemId__1", "FUnitId__1", "Fauxqty__1", "FSCStockID__1", "FDCSPID__1", "FBatchNo__1", "FKFDate__1", "FKFPeriod__1",
                "FPurposeID__0", "FSupplyID__0", "FQty__1",
                // 条码出库特用字段
                "FFatherProductID__1", "FICMOInterId__1", "FPPBOMEntryId__1",
                // 源单信息
                "FSourceInterId__1", "FSourceTranType__1", "FSourceEntryId__1", "FSourceBillNo__1"
            }
        };

        return submitTable;
    }

    /// <inheritdoc />
    public override void BillDataInitialization(PdaBillData billData)
    {
        base.BillDataInitialization(billData);
        // After the base setup, the purpose id, number and name are preset to one fixed entry, so
        // the non-empty check in SetSubmitRowValue passes unless the user clears the field.
        SetScanHeadValue(billData.TranId, "FPurposeID", 14190);
        SetScanHeadValue(billData.TranId, "FPurposeNumber", "WW001");
        SetScanHeadValue(billData.TranId, "FPurposeName", "普通订单");
    }

    /// <inheritdoc />
    public override void AfterSetSourceInfo(PdaBillData billData, DataTable headTable, DataTable detailTable)
    {
        base.AfterSetSourceInfo(billData, headTable, detailTable);
        // These calls run after base.AfterSetSourceInfo, so the preset purpose values are the last
        // ones written once source data has been applied.
        SetScanHeadValue(billData.TranId, "FPurposeID", 14190);
        SetScanHeadValue(billData.TranId, "FPurposeNumber", "WW001");
        SetScanHeadValue(billData.TranId, "FPurposeName", "普通订单");
    }

    #region 内部类 配置架构
    /// <summary>
    /// 模板构架
    /// </summary>
    private class BillSchema : IPdaBillSchema
    {
        /// <inheritdoc />
        public List<PdaColumn> DestHead => new()
        {
            // 委外类别名称
            new()
            {
                // The purpose lookup on t_submessage632 maps FPurposeID, FPurposeNumber and
                // FPurposeName, the same fields preset at initialization. The supplier lookup maps
                // SupplierId, which SetSubmitRowValue requires.
                Fieldname = "fPurposeName", Caption = L.Text["委外类别"], Type = "lookup", Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "t_submessage632", LookupDataKey = "ScanHead.FPurposeName", LookupMappings =
                        [new("FPurposeID", "FItemId"), new("FPurposeNumber", "FNumber"), new("FPurposeName", "FName")]
                }
            },
            // 加工单位名称
            new()
            {
                Fieldname = "supplierName", Caption = L.Text["加工单位"], Type = "lookup", Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "t_Supplier", LookupDataKey = "ScanHead.SupplierName", LookupMappings =
                        [new("SupplierId", "FItemId"), new("SupplierNumber", "FNumber"), new("SupplierName", "FName")]
                }
            }
        };

        /// <inheritdoc />
        public List<PdaColumn> Barcode => new()
        {
            // 条码内码
            new()
            {
                // This barcode grid matches the requisition model: only scanQty is editable and
                // the id column is hidden.
                Fieldname = "id", Caption = L.Text["条形码内码"], Type = "string", Readonly = true, IsShow = false
            },
            // 条形码
            new() { Fieldname = "barcode", Caption = L.Text["条形码"], Type = "string", Readonly = true, IsShow = true },
            // 物料代码
            new()
            {
                Fieldname = "materialNumber", Caption = L.Text["物料代码"], Type = "string", Readonly = true,
                IsShow = true
            },
            // 物料名称
            new()
            {
                Fieldname = "materialName", Caption = L.Text["物料名称"], Type = "string", Readonly = true,
                IsShow = true
            },
            // 仓库名称
            new()
            {
                Fieldname = "stockName", Caption = L.Text["仓库名称"], Type = "string", Readonly = true, IsShow = true
            },
            // 数量
            new()
            {
                Fieldname = "scanQty", Caption = L.Text["数量"], Type = "number", Readonly = false, IsShow = true,
                FieldDataKey = "BarcodeList.ScanQty"
            },
            // 条码数量
            new()
            {
                Fieldname = "qty", Caption = L.Text["条码数量"], Type = "number", Readonly = true, IsShow = true
            }
        };

        /// <inheritdoc />
        public PdaBillLink BillLink => new()
        {
            SourceKey = "28",
            SourceTitle = L.Text["委外加工出库"],
            DestKey = "28",
            DestTitle = L.Text["委外加工出库(红)"],
            Rob = -1
        };

        /// <inheritdoc />
        public List<PdaColumn> BillDetail { get; }
    }
    #endregion
}
