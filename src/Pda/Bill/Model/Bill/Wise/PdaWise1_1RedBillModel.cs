/*
 * Defines the PDA job for a red (reversing) purchase receipt, keyed "1_1Red", whose scanned lines
 * are written back with negated quantities and linked to a source bill of type "1". The nested
 * BillSchema describes the head, detail and barcode columns the handheld shows, and BillParams
 * marks the job as outbound. On submit, CreateSubmitTable supplies the column set and
 * SetSubmitRowValue fills one row per scan summary from the scan head, the summary values and
 * EmpId; the two must name the same columns. ValidateSubmitRowBeforeAdd then drops rows whose
 * quantity is zero, and HandleLookupKey sends "1_1" source lookups to this job's own key.
 */
using Lanvirex.Core.Extensions;
using Furion.Localization;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.K3Wise;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core.Enum;
using System;
using System.Collections.Generic;
using System.Data;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Wise
{
    /// <summary>
    /// 外购入库(红)模型
    /// </summary>
    public class PdaWise1_1RedBillModel : PdaWiseBillModelBase
    {
        #region 实现接口成员
        /// <summary>
        /// 作业Key
        /// </summary>
        public override string Key => "1_1Red";
        /// <summary>
        /// 作业配置
        /// </summary>
        public override PdaBillModelConfig Config { get; set; } = new PdaBillModelConfig()
        {
            BillSchema = new BillSchema(),
            BillParams = new BillParams(),
        };
        #endregion
        /// <summary>
        /// Hands the service provider to the base model and does no setup of its own.
        /// </summary>
        public PdaWise1_1RedBillModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
        /// <summary>
        /// 作业参数
        /// </summary>
        class BillParams : PdaWiseBillModelParams
        {
            public BillParams()
            {
                // Marks scans in this job as outbound, because a red receipt takes stock back out.
                OpType = BarOpType.出库;
            }
        }
        /// <summary>
        /// 扫描方案
        /// </summary>
        class BillSchema : IPdaBillSchema
        {
            /// <summary>
            /// 目标单据头
            /// </summary>
            public List<PdaColumn> DestHead
            {
                // Each read builds a new list, so changing a returned column does not carry over
                // to the next read, and captions are looked up through L.Text every time. The date
                // column is bound to ScanHead.Date. Picking a supplier copies three fields of the
                // t_Supplier row into the scan head, pairing each scan field name with a lookup
                // column, for example SupplierId with FItemId.
                get => new List<PdaColumn>()
                {
                    new PdaColumn() { Fieldname = "date", Caption = L.Text["日期"], Type = "date", Readonly = false, IsShow = true, Lookup = null, FieldDataKey = "ScanHead.Date" },
                    new PdaColumn() { Fieldname = "supplierName", Caption = L.Text["供应商"], Type = "lookup", Readonly = false, IsShow = true, Lookup = new PdaLookup{ LookupKey = "t_Supplier", LookupDataKey = "ScanHead.SupplierName", LookupMappings = new List<PdaLookupMapping>{
                        new PdaLookupMapping("SupplierId", "FItemId"),
                        new PdaLookupMapping("SupplierNumber", "FNumber"),
                        new PdaLookupMapping("SupplierName", "FName"),
                    } } },
                };
            }
            /// <summary>
            /// 目标单据体
            /// </summary>
            public List<PdaColumn> BillDetail => new()
            {
                new PdaColumn() {
                    // Picking a material fills the detail's material, unit and management flags
                    // (batch, serial number, shelf life) in one step. Later columns such as
                    // materialName and stockLocName have no lookup or data key of their own and
                    // are read-only, so they only show what other lookups have filled.
                    Fieldname="materialNumber",
                    Caption = L.Text["物料代码"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    Lookup = new PdaLookup {
                        LookupKey = "t_ICItem",
                        LookupDataKey="ScanDetail.MaterialNumber",
                        LookupMappings= new List<PdaLookupMapping>
                    {
                        new PdaLookupMapping("MaterialId", "FItemID"),
                        new PdaLookupMapping("MaterialNumber", "FItemNumber"),
                        new PdaLookupMapping("MaterialName", "FItemName"),
                        new PdaLookupMapping("UnitId", "FUnitId"),
                        new PdaLookupMapping("UnitNumber", "FUnitNumber"),
                        new PdaLookupMapping("UnitName", "FUnitName"),
                        new PdaLookupMapping("IsBatchManage", "FBatchManager"),
                        new PdaLookupMapping("IsSnManage", "FIsSnManage"),
                        new PdaLookupMapping("IsKfPeriod", "FISKFPeriod"),

                    }
                    } },
                new PdaColumn() { Fieldname="materialName", Caption = L.Text["物料名称"], Type="string",Readonly=true,IsShow = true, Lookup = null },

                new PdaColumn() { Fieldname="unitName", Caption =  L.Text["单位"], Type = "lookup", Readonly = false,IsShow = true, Lookup = new PdaLookup{ LookupKey = "t_MeasureUnit", LookupDataKey="ScanDetail.UnitName" ,
                    LookupMappings= new List<PdaLookupMapping>
                    {
                        new PdaLookupMapping("UnitId", "FItemId"),
                        new PdaLookupMapping("UnitNumber", "FNumber"),
                        new PdaLookupMapping("UnitName", "FName"),
                    } } },
                new PdaColumn() { Fieldname="stockName", Caption =  L.Text["仓库名称"], Type = "lookup", Readonly = false,IsShow = true, Lookup = new PdaLookup{ LookupKey = "t_stock",  LookupDataKey="ScanDetail.StockName",
                    LookupMappings= new List<PdaLookupMapping>
                    {
                        new PdaLookupMapping("StockId", "StockId"),
                        new PdaLookupMapping("StockNumber", "StockNumber"),
                        new PdaLookupMapping("StockName", "StockName"),
                        new PdaLookupMapping("StockLocId", "StockLocId"),
                        new PdaLookupMapping("StockLocNumber", "StockLocNumber"),
                        new PdaLookupMapping("StockLocName", "StockLocName"),

                    }
                } },
                new PdaColumn() { Fieldname="stockLocName", Caption =  L.Text["仓位名称"], Type = "string", Readonly=true,IsShow = true, Lookup = null },
                new PdaColumn() { Fieldname="scanQty", Caption =  L.Text["数量"], Type = "number",Readonly = false,IsShow = true, Lookup = null, FieldDataKey="ScanDetail.ScanQty" },
                new PdaColumn() { Fieldname="qty", Caption =  L.Text["源单数量"], Type = "number",Readonly = true,IsShow = true, Lookup = null },
            };
            /// <summary>
            /// 条码表
            /// </summary>
            public List<PdaColumn> Barcode
            {
                // Of these columns only scanQty can be edited, and it writes to
                // BarcodeList.ScanQty. The id column is kept in the row but hidden from the user.
                get => new List<PdaColumn>()
            {
                new PdaColumn() {Fieldname="id", Caption = L.Text["条形码内码"],Type = "string",Readonly = true,IsShow = false,Lookup=null},
                new PdaColumn() {Fieldname="barcode", Caption =  L.Text["条形码"],Type = "string", Readonly = true,IsShow = true, Lookup = null},
                new PdaColumn() {Fieldname="materialNumber", Caption =  L.Text["物料代码"],Type = "string", Readonly = true,IsShow = true, Lookup = null},
                new PdaColumn() {Fieldname="materialName", Caption =  L.Text["物料名称"],Type = "string", Readonly = true,IsShow = true, Lookup = null},
                new PdaColumn() {Fieldname="stockName", Caption =  L.Text["仓库名称"], Type = "string", Readonly = true,IsShow = true, Lookup = null},
                new PdaColumn() {Fieldname="scanQty", Caption =  L.Text["数量"], Type = "number",Readonly = false,IsShow = true, Lookup = null, FieldDataKey="BarcodeList.ScanQty"},
                new PdaColumn() {Fieldname="qty", Caption =L.Text["条码数量"], Type = "number",Readonly = true,IsShow = true, Lookup = null},
            };
            }
            /// <summary>
            /// 单据生成关系设置
            /// </summary>
            public PdaBillLink BillLink => new()
            {
                SourceKey = "1",
                SourceTitle = L.Text["外购入库"],

                DestKey = "1",
                DestTitle = L.Text["外购入库(红)"],
                Rob = -1
            };
        }
        /// <summary>
        /// Fills one submit row for one summary entry: head fields (suffix __0) come from the scan
        /// head and EmpId, and entry fields (suffix __1) come from summaryInfo.Values. Each name
        /// must be a column made by CreateSubmitTable; setting a DataRow column that does not exist
        /// throws ArgumentException.
        /// </summary>
        public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
        {
            // When no date was entered, today's date at midnight is used.
            newRow["FDate__0"] = scanHead.Date ?? DateTime.Now.Date;
            newRow["FFManagerID__0"] = EmpId;
            // These head values are fixed constants written unchanged and do not depend on the
            // scan.
            newRow["FISUpLoad__0"] = 1059;
            newRow["FPOMode__0"] = 36680;
            newRow["FPOStyle__0"] = 252;
            newRow["FSManagerID__0"] = EmpId;
            newRow["FSupplyID__0"] = scanHead.SupplierId;

            // Entry-level constants: the auxiliary property is always 0 and the other two are
            // fixed codes.
            newRow["FAuxPropID__1"] = 0;
            newRow["FChkPassItem__1"] = 1058;
            newRow["FDCSPID__1"] = summaryInfo.Values.StockLocId;
            newRow["FDCStockID__1"] = summaryInfo.Values.StockId;
            newRow["FPlanMode__1"] = 14036;
            newRow["FUnitID__1"] = summaryInfo.Values.UnitId;
            newRow["FItemId__1"] = summaryInfo.Values.MaterialId;
            newRow["FBatchNo__1"] = summaryInfo.Values.BatchNo;
            // DBNull is written explicitly so a missing production date is stored as a database
            // null.
            newRow["FKFDate__1"] = summaryInfo.Values.ProduceDate is not null ? summaryInfo.Values.ProduceDate.Value : DBNull.Value;
            newRow["FKFPeriod__1"] = summaryInfo.Values.ExpPeriod;
            // The quantity is negated for the red bill: a scanned quantity of 5 is submitted as
            // -5.
            newRow["Fauxqty__1"] = -summaryInfo.ScanQty;
            newRow["FSourceInterId__1"] = summaryInfo.Values.SourceBillId;
            // BillLink builds a new object on each read, and its SourceKey is "1", so every row
            // records source type "1".
            newRow["FSourceTranType__1"] = Config.BillSchema.BillLink.SourceKey!;
            newRow["FSourceEntryId__1"] = summaryInfo.Values.SourceBillEntryId;
            newRow["FSourceBillNo__1"] = summaryInfo.Values.SourceBillNo;

        }
        /// <summary>
        /// Builds a fresh table whose column names must match the keys written in
        /// SetSubmitRowValue. Adding a name in one place and not the other makes the row assignment
        /// throw.
        /// </summary>
        public override DataTable CreateSubmitTable()
        {
            return new DataTable
            {
                Columns = {
                // 表头字段
                "FDate__0",                                    //日期
                "FFManagerID__0", "FISUpLoad__0", "FPOMode__0", "FPOStyle__0", "FSManagerID__0",
                "FSupplyID__0",
                    // 物料字段
                "FAuxPropID__1",                                //辅助属性ID
                "FChkPassItem__1",
                "FDCSPID__1","FDCStockID__1","FPlanMode__1",
                "FUnitID__1",
                "FItemId__1",
                "FBatchNo__1",                                 //批号
                "FKFDate__1",                                  //生产日期
                "FKFPeriod__1",                                //有效期
                  "Fauxqty__1",                                 //数量
                     "FSourceInterId__1","FSourceTranType__1", "FSourceEntryId__1", "FSourceBillNo__1"


            }
            };
        }

        /// <summary>
        /// The base initialization runs first, and the default date is set afterward so that
        /// today's date is what the "date" head field holds at the start.
        /// </summary>
        public override void BillDataInitialization(PdaBillData billData)
        {
            base.BillDataInitialization(billData);
            SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
        }

        #region 重写单据关联查询
        /// <summary>
        /// 处理适配的上游单据Key
        /// </summary>
        /// <param name="lookupKey"></param>
        /// <returns></returns>
        protected override string HandleLookupKey(string lookupKey)
        {
            // Only "1_1" is redirected: a lookup for "1_1" becomes "1_1Red", and any other key,
            // for example "21_21", goes to the base mapping unchanged.
            return lookupKey switch
            {
                "1_1" => "1_1Red",
                _ => base.HandleLookupKey(lookupKey),
            };
        }
        /// <summary>
        /// 校验数量
        /// </summary>
        /// <param name="submitRow"></param>
        /// <returns></returns>
        protected override bool ValidateSubmitRowBeforeAdd(DataRow submitRow)
        {
            // Keeps a row only when its quantity is non-zero in either sign, so the negated
            // quantities pass and a quantity of 0 is rejected. The column was added as
            // "Fauxqty__1", and DataTable finds it under this spelling because column names are
            // matched without regard to case when there is no exact match.
            return Math.Abs(Convert.ToDecimal(submitRow["FAuxQty__1"])) > 0;
        }
        #endregion
    }
}
