/*
 * Defines the PDA template for the red production requisition, keyed "24_24Red", which links a
 * source bill of type "24" to a destination of the same type with Rob set to -1. CreateSubmitTable
 * builds the flat head-and-entry table. SetSubmitRowValue fills one row per summarized scan with
 * negated quantities, and ValidateSubmitRowBeforeAdd drops rows whose quantity is zero.
 * BillDataInitialization presets the scan head date, and HandleLookupKey sends lookups for "24_24"
 * to this model's key. The nested BillSchema describes the head, barcode and detail columns shown
 * on the device, and BillParams sets the operation type.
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
/// 生产领料单(红)
/// </summary>
public class PdaWise24_24RedBillModel : PdaWiseBillModelBase
{
    #region 模板配置基类
    /// <summary>
    /// 模板参数
    /// </summary>
    private class BillParams : PdaWiseBillModelParams
    {
        /// <summary>
        /// The red bill uses the inbound operation type, while SetSubmitRowValue writes its
        /// quantities as negatives; FirstStockType.Select governs the default stock of the first
        /// entry.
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
    /// 初始化 <see cref="PdaWise24_24RedBillModel"/> 类的新实例。
    /// </summary>
    public PdaWise24_24RedBillModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <inheritdoc />
    public override string Key { get; } = "24_24Red";

    /// <inheritdoc />
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
    {
        // Every column written here must also be created in CreateSubmitTable, because the DataRow
        // indexer throws on an unknown column name. Both manager fields take the same EmpId.
        newRow["FFManagerID__0"] = EmpId;
        newRow["FSManagerID__0"] = EmpId;
        // A missing scan-head date falls back to today's date with the time part set to midnight.
        newRow["FDate__0"] = scanHead.Date ?? DateTime.Now.Date;
        newRow["FItemId__1"] = summaryInfo.Values.MaterialId;
        newRow["FUnitId__1"] = summaryInfo.Values.UnitId;
        // The scanned quantity is negated for the red bill, so a scan of 5 is written as -5, and
        // FQty__1 below receives the same value.
        newRow["Fauxqty__1"] = -summaryInfo.ScanQty;
        newRow["FDCSPID__1"] = summaryInfo.Values.StockLocId;
        newRow["FSCStockID__1"] = summaryInfo.Values.StockId;
        newRow["FBatchNo__1"] = summaryInfo.Values.BatchNo;
        // The object cast lets ?? combine the nullable produce date with DBNull.Value, so a
        // missing date is stored as a database null.
        newRow["FKFDate__1"] = (object)summaryInfo.Values.ProduceDate ?? DBNull.Value;
        newRow["FKFPeriod__1"] = summaryInfo.Values.ExpPeriod;

        newRow["FQty__1"] = -summaryInfo.ScanQty;
        // Null and empty department ids are treated alike through ?? "", and either one throws.
        // That ends SetSubmitRowValue before the department and source columns are written.
        if ((scanHead.DepartmentId ?? "") == "")
        {
            throw Oops.Bah(L.Text["领料部门不能为空!"]);
        }

        newRow["FDeptID__0"] = scanHead.DepartmentId;
        newRow["FSourceInterId__1"] = summaryInfo.Values.SourceBillId;
        // The source transaction type is read from the schema link's SourceKey, "24". BillLink
        // builds a new object on each read, so this value always follows BillSchema.
        newRow["FSourceTranType__1"] = Config.BillSchema.BillLink.SourceKey;
        newRow["FSourceEntryId__1"] = summaryInfo.Values.SourceBillEntryId;
        newRow["FSourceBillNo__1"] = summaryInfo.Values.SourceBillNo;
        // Every row gets the same constant 1059 here, whatever was scanned.
        newRow["FReProduceType__1"] = 1059;
    }

    /// <inheritdoc />
    public override DataTable CreateSubmitTable()
    {
        // Columns are added by name only, which gives each one the string data type. The order
        // does not have to match the write order in SetSubmitRowValue, but every name written
        // there must be listed here.
        var submitTable = new DataTable
        {
            Columns =
            {
                // 单头
                "FFManagerID__0", "FSManagerID__0", "FDate__0",
                // 单体
                "FItemId__1", "FUnitId__1", "Fauxqty__1", "FSCStockID__1", "FDCSPID__1", "FBatchNo__1", "FKFDate__1", "FKFPeriod__1",
                "FDeptID__0", "FQty__1",
                // 源单信息
                "FSourceInterId__1", "FSourceTranType__1", "FSourceEntryId__1", "FSourceBillNo__1",
                "FReProduceType__1"
            }
        };

        return submitTable;
    }

    /// <inheritdoc />
    public override void BillDataInitialization(PdaBillData billData)
    {
        // The base initialization runs first, and then the scan head's date field is set to
        // today's date.
        base.BillDataInitialization(billData);
        //单头数据
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
    }

    /// <summary>
    /// A lookup requested with the key "24_24" is rerouted to this model's "24_24Red" key. Every
    /// other key goes through the base handling unchanged.
    /// </summary>
    protected override string HandleLookupKey(string lookupKey)
    {
        if (lookupKey == "24_24")
        {
            return "24_24Red";
        }
        return base.HandleLookupKey(lookupKey);
    }

    /// <inheritdoc />
    protected override bool ValidateSubmitRowBeforeAdd(DataRow submitRow)
    {
        // A row is kept only if its quantity is non-zero. Because quantities are negated, the
        // absolute value is compared, so -5 passes and 0 is dropped. The name FAuxQty__1 resolves
        // to the Fauxqty__1 column because DataColumnCollection falls back to a case-insensitive
        // match.
        return Math.Abs(Convert.ToDecimal(submitRow["FAuxQty__1"])) > 0;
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
            // 日期
            new()
            {
                // The head offers an editable date bound to ScanHead.Date and a department lookup
                // on t_Department. The department lookup's mappings include DepartmentId, the
                // field that SetSubmitRowValue checks before submitting.
                Fieldname = "date", Caption = L.Text["日期"], Type = "date", Readonly = false, IsShow = true,
                FieldDataKey = "ScanHead.Date"
            },
            // 领料部门
            new()
            {
                Fieldname = "departmentName", Caption = L.Text["领料部门"], Type = "lookup", Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup { LookupKey = "t_Department", LookupDataKey = "ScanHead.DepartmentName",
                LookupMappings = [new("DepartmentId", "FItemId"), new("DepartmentNumber", "FNumber"), new("DepartmentName", "FName")] }
            }
        };

        /// <inheritdoc />
        public List<PdaColumn> Barcode => new()
        {
            // 条码内码
            new()
            {
                // Each schema property is expression-bodied, so every read builds a new list. In
                // this barcode grid only scanQty is editable, bound to BarcodeList.ScanQty, and
                // the id column stays hidden.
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
            SourceKey = "24", SourceTitle = L.Text["生产领料单"], DestKey = "24", DestTitle = L.Text["生产领料单(红)"], Rob = -1
        };

        /// <inheritdoc />
        public List<PdaColumn> BillDetail => new()
        {
            // 物料代码
            new()
            {
                // Detail entries choose material, unit and stock through lookups, and each mapping
                // pairs a scan field with a column of that lookup. The material lookup also
                // carries the IsBatchManage, IsSnManage and IsKfPeriod flags.
                Fieldname = "materialNumber", Caption = L.Text["物料代码"], Type = "lookup", Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "t_ICItem", LookupDataKey = "ScanDetail.MaterialNumber",
                    LookupMappings =
                    [
                        new PdaLookupMapping("MaterialId", "FItemID"), new("MaterialNumber", "FItemNumber"),
                        new("MaterialName", "FItemName"), new("UnitId", "FUnitId"), new("UnitNumber", "FUnitNumber"),
                        new("UnitName", "FUnitName"), new("IsBatchManage", "FBatchManager"),
                        new("IsSnManage", "FIsSnManage"), new("IsKfPeriod", "FISKFPeriod")
                    ]
                }
            },
            // 物料名称
            new()
            {
                Fieldname = "materialName", Caption = L.Text["物料名称"], Type = "string", Readonly = true,
                IsShow = true
            },
            // 单位
            new()
            {
                Fieldname = "unitName", Caption = L.Text["单位"], Type = "lookup", Readonly = false, IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "t_MeasureUnit", LookupDataKey = "ScanDetail.UnitName",
                    LookupMappings =
                    [
                        new PdaLookupMapping("UnitId", "FItemId"), new("UnitNumber", "FNumber"),
                        new("UnitName", "FName")
                    ]
                }
            },
            // 仓库名称
            new()
            {
                Fieldname = "stockName", Caption = L.Text["仓库名称"], Type = "lookup", Readonly = false, IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "t_stock", LookupDataKey = "ScanDetail.StockName",
                    LookupMappings =
                    [
                        new PdaLookupMapping("StockId", "StockId"), new("StockNumber", "StockNumber"),
                        new("StockName", "StockName"), new("StockLocId", "StockLocId"),
                        new("StockLocNumber", "StockLocNumber"),
                        new("StockLocName", "StockLocName")
                    ]
                }
            },
            // 仓位名称
            new()
            {
                Fieldname = "stockLocName", Caption = L.Text["仓位名称"], Type = "string", Readonly = true,
                IsShow = true
            },
            // 数量
            new()
            {
                Fieldname = "scanQty", Caption = L.Text["数量"], Type = "number", Readonly = false, IsShow = true,
                FieldDataKey = "ScanDetail.ScanQty"
            },
            // 源单数量
            new()
            {
                Fieldname = "qty", Caption = L.Text["源单数量"], Type = "number", Readonly = true, IsShow = true
            }
        };
    }
    #endregion
}
