/*
 * Defines the PDA job for a red (reversing) sales delivery, keyed "21_21Red". It submits negated
 * quantities linked to source bill type "21" and treats the scans as inbound. After source data is
 * loaded, AfterSetSourceInfo fills the head with a default sales business type and the customer
 * from the source head. SetSubmitRowValue then copies these into each submit row and refuses to
 * submit without them. CreateSubmitTable supplies the matching columns, ValidateSubmitRowBeforeAdd
 * drops rows with a quantity of zero, and HandleLookupKey sends "21_21" lookups to this job's key.
 */
using Lanvirex.Core.Extensions;
using Furion.FriendlyException;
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
    /// 销售出库(红)模型
    /// </summary>
    public class PdaWise21_21RedBillModel : PdaWiseBillModelBase
    {
        #region 实现接口成员
        /// <summary>
        /// 作业Key
        /// </summary>
        public override string Key => "21_21Red";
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
        public PdaWise21_21RedBillModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
        /// <summary>
        /// 作业参数
        /// </summary>
        class BillParams : PdaWiseBillModelParams
        {
            public BillParams()
            {
                // Marks scans as inbound, because a red delivery brings goods back into stock. The
                // first stock is chosen by selection.
                OpType = BarOpType.入库;

                FirstStockType = Pda.Enum.FirstStockType.Select;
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
                // Each read builds a new list with captions resolved at that moment. Both lookups
                // write into the scan head: the customer from t_Organization and the business type
                // from t_submessage106, whose id lands in FMarketingStyle, the key
                // SetSubmitRowValue later checks.
                get => new List<PdaColumn>()
                {
                    new PdaColumn() { Fieldname = "date", Caption = L.Text["日期"], Type = "date", Readonly = false, IsShow = true, Lookup = null, FieldDataKey = "ScanHead.Date" },
                    new PdaColumn() { Fieldname = "customerName", Caption = L.Text["购货单位"], Type = "lookup", Readonly = false, IsShow = true, Lookup = new PdaLookup{ LookupKey = "t_Organization", LookupDataKey = "ScanHead.CustomerName", LookupMappings = new List<PdaLookupMapping>{
                        new PdaLookupMapping("CustomerId", "FItemId"),
                        new PdaLookupMapping("CustomerNumber", "FNumber"),
                        new PdaLookupMapping("CustomerName", "FName"),
                    } } },
                    new PdaColumn() { Fieldname = "fMarketingStyleName", Caption = L.Text["销售业务类型"], Type = "lookup", Readonly = false, IsShow = true, Lookup = new PdaLookup{ LookupKey = "t_submessage106", LookupDataKey = "ScanHead.FMarketingStyleName", LookupMappings = new List<PdaLookupMapping>{
                        new PdaLookupMapping("FMarketingStyle", "FItemId"),
                        new PdaLookupMapping("FMarketingStyleNumber", "FNumber"),
                        new PdaLookupMapping("FMarketingStyleName", "FName"),
                    } } },
                };
            }
            /// <summary>
            /// 目标单据体
            /// </summary>
            public List<PdaColumn> BillDetail { get; }
            /// <summary>
            /// 条码表
            /// </summary>
            public List<PdaColumn> Barcode
            {
                // Unlike the purchase variant, this barcode list has no id column. Only scanQty is
                // editable, bound to BarcodeList.ScanQty.
                get => new List<PdaColumn>()
                {
                    new PdaColumn() {Fieldname="barcode", Caption =  L.Text["条形码"],Type = "string", Readonly = true,IsShow = true, Lookup = null},
                    new PdaColumn() {Fieldname="materialNumber", Caption =  L.Text["物料代码"],Type = "string", Readonly = true,IsShow = true, Lookup = null},
                    new PdaColumn() {Fieldname="materialName", Caption = L.Text["物料名称"],Type = "string", Readonly = true,IsShow = true, Lookup = null},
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
                SourceKey = "21",
                SourceTitle = L.Text["销售出库"],

                DestKey = "21",
                DestTitle = L.Text["销售出库(红)"],
                Rob = -1
            };
        }
        /// <summary>
        /// Writes one submit row per summary entry, negating the scanned quantity. The two checks
        /// come after the detail fields are set, so a missing business type or customer aborts
        /// through Oops.Bah before the head fields are filled.
        /// </summary>
        public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
        {
            // Both managers take the same EmpId.
            newRow["FFManagerID__0"] = EmpId;
            newRow["FSManagerID__0"] = EmpId;
            // A null date falls back to today's date at midnight.
            newRow["FDate__0"] = scanHead.Date ?? DateTime.Now.Date;
            newRow["FItemId__1"] = summaryInfo.Values.MaterialId;
            newRow["FUnitId__1"] = summaryInfo.Values.UnitId;
            // Red bill: a scanned quantity of 3 is submitted as -3.
            newRow["Fauxqty__1"] = -summaryInfo.ScanQty;
            newRow["FDCSPID__1"] = summaryInfo.Values.StockLocId;
            newRow["FDCStockID__1"] = summaryInfo.Values.StockId;
            newRow["FSourceInterId__1"] = summaryInfo.Values.SourceBillId;
            newRow["FSourceTranType__1"] = Config.BillSchema.BillLink.SourceKey!;
            newRow["FSourceEntryId__1"] = summaryInfo.Values.SourceBillEntryId;
            newRow["FSourceBillNo__1"] = summaryInfo.Values.SourceBillNo;
            newRow["FBatchNo__1"] = summaryInfo.Values.BatchNo;
            // A missing production date is written as DBNull so it is stored as a database null.
            newRow["FKFDate__1"] = summaryInfo.Values.ProduceDate is not null ? summaryInfo.Values.ProduceDate.Value : DBNull.Value;
            newRow["FKFPeriod__1"] = summaryInfo.Values.ExpPeriod;
            // The value is formatted through string interpolation, so a null and an empty string
            // both become "" and both throw.
            if ($"{scanHead["FMarketingStyle"]}" == "") throw Oops.Bah(L.Text["销售业务类型不能为空!"]);
            // A null CustomerId is turned into "" by the ?? operator, so null and empty both raise
            // the same error.
            if ((scanHead.CustomerId ?? "") == "") throw Oops.Bah(L.Text["购货单位不能为空!"]);
            newRow["FMarketingStyle__0"] = scanHead["FMarketingStyle"];
            newRow["FSupplyId__0"] = scanHead.CustomerId;
        }
        /// <summary>
        /// Builds a fresh table; every name written in SetSubmitRowValue must appear here,
        /// including the two head fields added at the end, or the row assignment throws.
        /// </summary>
        public override DataTable CreateSubmitTable()
        {
            return new DataTable
            {
                Columns = {
                // 表头字段
                "FFManagerID__0","FSManagerID__0","FDate__0",

                    // 物料字段
                "FItemId__1",
                "FUnitId__1",
                  "Fauxqty__1",
"FDCStockID__1", "FDCSPID__1",

                  "FSourceInterId__1","FSourceTranType__1", "FSourceEntryId__1", "FSourceBillNo__1",

                   "FBatchNo__1",                                 //批号
                "FKFDate__1",                                  //生产日期
                "FKFPeriod__1",                                //有效期


                  "FMarketingStyle__0",
                      "FSupplyId__0"



            }
            };
        }
        /// <summary>
        /// Runs the base initialization first, then sets the head date to today so that this value
        /// is what the date field holds.
        /// </summary>
        public override void BillDataInitialization(PdaBillData billData)
        {
            base.BillDataInitialization(billData);
            SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
        }
        /// <summary>
        /// Runs after the source bill is loaded. The base handling comes first, so these head
        /// values are written after anything it sets under the same keys.
        /// </summary>
        public override void AfterSetSourceInfo(PdaBillData billData, DataTable headTable, DataTable detailTable)
        {
            base.AfterSetSourceInfo(billData, headTable, detailTable);


            // Sets the business type to a fixed default id, number and name, so the required
            // FMarketingStyle check passes unless the user clears it.
            SetScanHeadValue(billData.TranId, "FMarketingStyle", "12530");
            SetScanHeadValue(billData.TranId, "FMarketingStyleNumber", "XSLX01");
            SetScanHeadValue(billData.TranId, "FMarketingStyleName", "销售出库类型");

            // Copies the customer from the first row of the source head table; headTable must have
            // at least one row.
            SetScanHeadValue(billData.TranId, "CustomerId", headTable.Rows[0]["CustomerId"]);
            SetScanHeadValue(billData.TranId, "CustomerNumber", headTable.Rows[0]["CustomerNumber"]);
            SetScanHeadValue(billData.TranId, "CustomerName", headTable.Rows[0]["CustomerName"]);

        }
        #region 重写单据关联查询
        /// <summary>
        /// 处理适配的上游单据Key
        /// </summary>
        /// <param name="lookupKey"></param>
        /// <returns></returns>
        protected override string HandleLookupKey(string lookupKey)
        {
            // Only "21_21" is redirected, to "21_21Red"; every other key goes to the base mapping.
            return lookupKey switch
            {
                "21_21" => "21_21Red",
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
            // quantities pass and 0 is rejected. "FAuxQty__1" finds the "Fauxqty__1" column
            // because DataTable matches column names without regard to case when there is no exact
            // match.
            return Math.Abs(Convert.ToDecimal(submitRow["FAuxQty__1"])) > 0;
        }
        #endregion
    }
}
