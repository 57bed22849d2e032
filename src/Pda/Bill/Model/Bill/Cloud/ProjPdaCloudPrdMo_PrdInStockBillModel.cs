/*
 * Drives PDA scanning of barcodes against production orders (PRD_MO) to build production in-stock
 * bills (PRD_INSTOCK) in the cloud ERP through rule PRD_MO2INSTOCK. Schema tells the PDA which
 * header and barcode columns to show and which are editable, while BillDataInitialization seeds
 * the header date. As barcodes are scanned, GetSourceMatching decides whether a newly scanned
 * source order may join those already collected. On submit, CreateSubmitTable defines the column
 * layout and SetSubmitRowValue fills a row from the scan header and one summary entry, so the two
 * must name the same columns.
 */
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.Helper;
using Lanvirex.Core.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Furion.FriendlyException;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud
{
    /// <summary>
    /// 标准业务-生产订单转生产入库(本地库存和条码管理-PRD_MO2INSTOCK)
    /// </summary>
    public class ProjPdaCloudPrdMo_PrdInStockBillModel : PdaCloudBillModelBase
    {
        /// <summary>
        /// Key identifies this bill model, and RuleId names the cloud conversion rule from
        /// production order to in-stock bill.
        /// </summary>
        public override string Key => "ProjPRD_MO_PRD_INSTOCK(PRD_MO2INSTOCK)";
        public override string RuleId => "PRD_MO2INSTOCK";
        /// <summary>
        /// 单据类型
        /// </summary>
        public override BarOpType OpType => BarOpType.入库;
        /// <summary>
        /// One Schema instance is built per model and reused. Its list properties are
        /// expression-bodied, though, so each read returns fresh PdaColumn objects.
        /// </summary>
        public override IPdaBillSchema BillSchema { get; } = new Schema();

        public class Schema : IPdaBillSchema
        {
            /// <summary>
            /// Only the date is editable in the header, while orgName is read-only. Both bind to
            /// ScanHead fields through FieldDataKey.
            /// </summary>
            public List<PdaColumn> DestHead => new List<PdaColumn>
                {
                    new PdaColumn{ Fieldname="orgName",Caption="组织",Type="string",Readonly=true,IsShow=true,Lookup=null,FieldDataKey="ScanHead.OrgName"},
                    new PdaColumn{ Fieldname="date",Caption="日期",Type="date",Readonly=false,IsShow=true,Lookup=null,FieldDataKey="ScanHead.Date"},

                };
            /// <summary>
            /// scanQty is the only editable barcode column and binds to BarcodeList.ScanQty. id is
            /// carried but hidden (IsShow false).
            /// </summary>
            public List<PdaColumn> Barcode => new List<PdaColumn>
                {
                    new PdaColumn{Fieldname="id",Caption="条形码内码",Type="string",Readonly=true,IsShow=false,Lookup=null},
                    new PdaColumn{Fieldname="barcode",Caption="条形码",Type="string",Readonly=true,IsShow=true,Lookup=null},
                    new PdaColumn{Fieldname="materialNumber",Caption="物料代码",Type="string",Readonly=true,IsShow=true,Lookup=null},
                    new PdaColumn{Fieldname="materialName",Caption="物料名称",Type="string",Readonly=true,IsShow=true,Lookup=null},
                    new PdaColumn{Fieldname="stockName",Caption="仓库名称",Type="string",Readonly=true,IsShow=true,Lookup=null},
                    new PdaColumn{Fieldname="scanQty",Caption="数量",Type="number",Readonly=false,IsShow=true,Lookup=null,FieldDataKey="BarcodeList.ScanQty"},
                    new PdaColumn{Fieldname="qty",Caption="条码数量",Type="number",Readonly=true,IsShow=true,Lookup=null},
                };
            /// <summary>
            /// 单据关联
            /// </summary>
            public virtual PdaBillLink BillLink => new PdaBillLink
            {
                SourceKey = "PRD_MO",
                SourceTitle = "生产订单",
                DestKey = "PRD_INSTOCK",
                DestTitle = "生产入库单",
                Rob = 1
            };

            /// <summary>
            /// Has no initializer or setter, so it stays null for this schema.
            /// </summary>
            public List<PdaColumn> BillDetail { get; }
        }
        /// <summary>
        /// 构造函数传参不能修改
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <param name="k3CloudInterface"></param>
        public ProjPdaCloudPrdMo_PrdInStockBillModel(System.IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
        {
            
        }


        /// <summary>
        /// 设置云星空提交的某行的数据
        /// </summary>
        /// <param name="billData"></param>
        /// <param name="newRow"></param>
        /// <param name="scanHead"></param>
        /// <param name="summaryInfo"></param>
        public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
        {
            // FDate is a DateTime column, so a missing scan-header date is written as DBNull
            // rather than null.
            newRow["FDate"] = scanHead.Date == null ? DBNull.Value : scanHead.Date.Value;
            newRow["[FENTITY].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;
            newRow["[FENTITY].FStockId.FNumber"] = summaryInfo.Values.StockNumber;
            // The column name keeps the literal {stockLoc} text and must match CreateSubmitTable's
            // column of the same name character for character.
            newRow["[FENTITY].FStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
            // The scanned total goes into the must-receive and the real quantity. For example, two
            // barcodes of 5 and 3 on one summary row give 8.
            newRow["[FENTITY].FMustQty"] = summaryInfo.ScanQty;
            newRow["[FENTITY].FRealQty"] = summaryInfo.ScanQty;
            newRow["[FENTITY].FLot.FNumber"] = summaryInfo.Values.BatchNo;
            // Production and expiry dates follow the same DBNull rule as FDate.
            newRow["[FENTITY].FProduceDate"] = summaryInfo.Values.ProduceDate == null ? DBNull.Value : summaryInfo.Values.ProduceDate.Value;
            newRow["[FENTITY].FExpiryDate"] = summaryInfo.Values.ExpiryDate == null ? DBNull.Value : summaryInfo.Values.ExpiryDate.Value;
            // Serial numbers and linked barcode ids come from inherited helpers that read the same
            // summary entry.
            newRow["[FENTITY].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);
            // These two underscore-wrapped columns tie the row back to the source production order
            // and its entry.
            newRow["[FENTITY]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
            newRow["[FENTITY]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;
            newRow["[FENTITY]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
        }
        /// <summary>
        /// 创建提交用的表结构，具体列名以云星空编辑表为准
        /// </summary>
        /// <returns></returns>
        public override DataTable CreateSubmitTable()
        {
            // Column names must match SetSubmitRowValue exactly, because assigning a DataRow value
            // by a name missing here throws ArgumentException.
            var submitTable = new DataTable();
            // Dates are typed DateTime and quantities decimal. Columns given only a name default
            // to string.
            submitTable.Columns.AddRange(new System.Data.DataColumn[] {
                new System.Data.DataColumn("FDate", typeof(DateTime)),
                new System.Data.DataColumn("[FENTITY].FMaterialId.FNumber"),
                new System.Data.DataColumn("[FENTITY].FStockId.FNumber"),
                new System.Data.DataColumn("[FENTITY].FStockLocId.{stockLoc}.FNumber"),
                new System.Data.DataColumn("[FENTITY].FMustQty", typeof(decimal)),
                new System.Data.DataColumn("[FENTITY].FRealQty", typeof(decimal)),
                new System.Data.DataColumn("[FENTITY].FLot.FNumber"),
                new System.Data.DataColumn("[FENTITY].FProduceDate", typeof(DateTime)),
                new System.Data.DataColumn("[FENTITY].FExpiryDate", typeof(DateTime)),
                new System.Data.DataColumn("[FENTITY].<FSerialSubEntity>.FSerialNo"),
                 new System.Data.DataColumn("[FENTITY]._SourceBillId_"),
                  new System.Data.DataColumn("[FENTITY]._SourceBillEntryId_"),
                  new System.Data.DataColumn("[FENTITY]._RelateData_")
            });
            return submitTable;
        }
        /// <summary>
        /// 在获取完来源单据后，可以在这里进行单据检查，或修改单据数据，修改源单数据
        /// </summary>
        public override void BeforeSetSourceInfo(PdaBillData billData, List<PdaSourceHead> headDics, List<PdaSourceDetail> detailDics)
        {
            
        }


        /// <summary>
        /// 检查本次扫描的来源单据能否与已有的来源单据合并
        /// </summary>
        /// <param name="newHeads">本次扫描的来源单据</param>
        /// <param name="sourceHeads">已有的来源单据</param>
        /// <param name="barcode">条码</param>
        /// <returns>匹配成功返回true</returns>
        public override bool GetSourceMatching(List<PdaSourceHead> newHeads, List<PdaSourceHead> sourceHeads, BarBarcode barcode)
        {
            // First pass: every new head must carry a SourceBillId and must not repeat one already
            // collected, so scanning a barcode from an order already in the bill fails. A null or
            // empty id raises PDA_1027.
            newHeads.ForEach(m =>
            {
                if (string.IsNullOrEmpty(m.SourceBillId))
                {
                    throw Oops.Bah(PdaErrorCode.PDA_1027);
                }
                sourceHeads.ForEach(r =>
                {
                    if (r.SourceBillId.Equals(m.SourceBillId))
                    {
                        // A duplicate raises PDA_1018, for example an existing head 1001 and a new
                        // head 1001.
                        throw Oops.Bah(PdaErrorCode.PDA_1018);
                    }
                });
            });
            // Second pass compares each new head with each existing one on customer, department,
            // workshop and supplier, and one mismatch against any existing head rejects the scan
            // with PDA_1024. With no existing heads nothing is compared and true is returned. The
            // method never returns false.
            newHeads.ForEach(m =>
            {
                sourceHeads.ForEach(r =>
                {
                    if (
                        !PdaHelper.IsEquals(r.CustomerId, m.CustomerId)
                        || !PdaHelper.IsEquals(r.DepartmentId, m.DepartmentId)
                        || !PdaHelper.IsEquals(r.WorkShopId, m.WorkShopId)
                        || !PdaHelper.IsEquals(r.SupplierId, m.SupplierId)
                    )
                    {
                        throw Oops.Bah(PdaErrorCode.PDA_1024);
                    }
                });
            });
            return true;
        }
        
        /// <summary>
        /// 获取用于统计显示的明细数据
        /// </summary>
        /// <param name="scanDetails"></param>
        /// <returns></returns>
        public override List<PdaScanDetail> GetTotalShowDetails(List<PdaScanDetail> scanDetails)
        {
            // Shown details are the scanned details unchanged, with no grouping or totals applied
            // here.
            return scanDetails;
        }

        /// <summary>
        /// 数据初始化
        /// (但凡可能前置影响到界面的数据都需要手动进行初始化)
        /// </summary>
        /// <param name="billData"></param>
        public override void BillDataInitialization(PdaBillData billData)
        {
            // Base initialization runs first. The header date then defaults to today with the time
            // part cleared, so 14:30 on a day becomes 00:00 of that day.
            base.BillDataInitialization(billData);
            
            //设置单据头默认值
            SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
        }

        /// <summary>
        /// 条码扫描前执行
        /// </summary>
        public override void BeforeScanBarcode(long tranId, BarBarcode barcode, PdaScanHead scanHead, List<PdaScanDetail> scanDetails, PdaBillStockInfo stockInfo, List<PdaBarcode> barcodeList)
        {
            // Only delegates to the base implementation.
            base.BeforeScanBarcode(tranId, barcode, scanHead, scanDetails, stockInfo, barcodeList);
        }

        /// <summary>
        /// 汇总列配置
        /// </summary>
        public override List<PdaSummaryOperationField> SummaryOperationFields => new List<PdaSummaryOperationField>
        {
            new PdaSummaryOperationField
            {
                // Material number, source bill and source entry are the summary fields.
                // SetSubmitRowValue reads these same values from summaryInfo.Values to fill the
                // material and source-link columns.
                FieldName = "MaterialNumber"
            },
            new PdaSummaryOperationField
            {
                FieldName = "SourceBillId"
            },
            new PdaSummaryOperationField
            {
                FieldName = "SourceBillEntryId"
            },
        };
    }
}
