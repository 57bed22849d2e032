/*
 * Configures how a PDA scanning session pushes a sales outbound bill (SAL_OUTSTOCK) down into a
 * sales return bill (SAL_RETURNSTOCK) under the rule OutStock-SalReturnStock. Config bundles two
 * private nested types: a schema describing the header fields, barcode grid and bill link shown on
 * the device, and parameters that set the operation type to 入库 and name the rule.
 * BillDataInitialization presets the scan head with today's date and the user's first
 * organization. CreateSubmitTable builds the submit column layout and SetSubmitRowValue fills one
 * row from the scan head plus one summary, so column names in those two methods must match
 * exactly.
 */
using Furion.Localization;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core.Enum;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud
{
    [BillModel(Order: 1)]
    public class PdaCloudSalOutStock_SalReturnStockBillModel : PdaCloudBillModelBase
    {
        /// <summary>
        /// Each model instance builds its own config, and because the schema and params classes are
        /// private, other code can reach them only through Config.
        /// </summary>
        public override PdaBillModelConfig Config { get; set; } = new PdaBillModelConfig()
        {
            BillSchema = new BillSchema(),
            BillParams = new BillParams()
        };
        public PdaCloudSalOutStock_SalReturnStockBillModel(
            IServiceProvider serviceProvider,
            K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
        {
        }

        /// <summary>
        /// Fixed settings for this bill pair; the rule id set here is also the text in parentheses
        /// at the end of Key, so the two must change together.
        /// </summary>
        private class BillParams : PdaCloudBillModelParams
        {
            public BillParams()
            {
                OpType = BarOpType.入库;
                RuleId = "OutStock-SalReturnStock";
            }
        }

        /// <summary>
        /// Every member here is expression-bodied, so each read builds new lists and re-reads the
        /// localized captions; edits made to a returned list are not kept.
        /// </summary>
        private class BillSchema : IPdaBillSchema
        {
            /// <summary>
            /// Header of the return bill. Only date binds through FieldDataKey; the lookup columns
            /// carry mappings instead, and customerName has neither, so it is display-only. The
            /// mapped names ReturnReasonNumber and DepartmentNumber are what SetSubmitRowValue
            /// later reads from the scan head.
            /// </summary>
            public List<PdaColumn> DestHead => new List<PdaColumn>()
            {
                new PdaColumn
                {
                    // Each PdaLookupMapping pairs a scan-head name with a field of the
                    // ORG_Organizations record, for example OrgNumber with FNumber; these are the
                    // same org keys BillDataInitialization presets.
                    Fieldname = "orgName",
                    Caption = L.Text["组织"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    Lookup = new PdaLookup()
                    {
                        LookupKey = "ORG_Organizations",
                        LookupDataKey = "ScanHead.OrgName",
                        LookupMappings = new List<PdaLookupMapping>(){
                            new PdaLookupMapping("OrgId","FID"),
                            new PdaLookupMapping("OrgNumber","FNumber"),
                            new PdaLookupMapping("OrgName","FName")
                        }
                    }
                },
                new PdaColumn
                {
                    Fieldname = "date",
                    Caption = L.Text["日期"],
                    Type = "date",
                    Readonly = false,
                    IsShow = true,
                    Lookup = null,
                    FieldDataKey = "ScanHead.Date"
                },
                new PdaColumn
                {
                    Fieldname = "customerName",
                    Caption = L.Text["退货客户"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                },
                new PdaColumn
                {
                    Fieldname = "returnReasonName",
                    Caption = L.Text["退货原因"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    Lookup = new PdaLookup()
                    {
                        LookupKey = "_AssData_ReturnReason",
                        LookupDataKey = "ScanHead.ReturnReasonName",
                        LookupMappings = new List<PdaLookupMapping>(){
                            new PdaLookupMapping("ReturnReasonId","FID"),
                            new PdaLookupMapping("ReturnReasonNumber","FNumber"),
                            new PdaLookupMapping("ReturnReasonName","FName")
                        }
                    }
                },
                new PdaColumn
                {
                    Fieldname = "departmentName",
                    Caption = L.Text["库存部门"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    Lookup = new PdaLookup()
                    {
                        LookupKey = "BD_Department",
                        LookupDataKey = "ScanHead.DepartmentName",
                        LookupMappings = new List<PdaLookupMapping>(){
                            new PdaLookupMapping("DepartmentId","FID"),
                            new PdaLookupMapping("DepartmentNumber","FNumber"),
                            new PdaLookupMapping("DepartmentName","FName")
                        }
                    }
                },
            };


            /// <summary>
            /// Barcode grid. Only scanQty is editable, bound to BarcodeList.ScanQty, while qty next
            /// to it stays read-only; the id column is kept in the data but hidden.
            /// </summary>
            public List<PdaColumn> Barcode => new List<PdaColumn>()
            {
                new PdaColumn
                {
                    Fieldname = "id",
                    Caption = L.Text["条形码内码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = false,
                    Lookup = null
                },
                new PdaColumn
                {
                    Fieldname = "barcode",
                    Caption = L.Text["条形码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null
                },
                new PdaColumn
                {
                     Fieldname = "materialNumber",
                    Caption = L.Text["物料代码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null
                },
                new PdaColumn
                {
                    Fieldname = "materialName",
                    Caption = L.Text["物料名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null
                },
                new PdaColumn
                {
                    Fieldname = "stockName",
                    Caption = L.Text["仓库名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null
                },
                new PdaColumn
                {
                    Fieldname = "scanQty",
                    Caption = L.Text["数量"],
                    Type = "number",
                    Readonly = false,
                    IsShow = true,
                    Lookup = null,
                    FieldDataKey = "BarcodeList.ScanQty"
                },
                new PdaColumn
                {
                    Fieldname = "qty",
                    Caption = L.Text["条码数量"],
                    Type = "number",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null
                }
            };

            /// <summary>
            /// Source and target form ids here, joined by an underscore, form the start of Key.
            /// </summary>
            public PdaBillLink BillLink => new PdaBillLink()
            {
                SourceKey = "SAL_OUTSTOCK",
                SourceTitle = L.Text["销售出库单"],
                DestKey = "SAL_RETURNSTOCK",
                DestTitle = L.Text["销售退货单"],
                Rob = 1
            };



            public List<PdaColumn> BillDetail { get; }
        }



        /// <summary>
        /// Identifier of this model: source form id, target form id, then the rule id from
        /// BillParams in parentheses.
        /// </summary>
        public override string Key => "SAL_OUTSTOCK_SAL_RETURNSTOCK(OutStock-SalReturnStock)";


        /// <summary>
        /// Writes one submit row. Header values (date, return reason, department) come from the
        /// scan head and are written on each row, while every [FEntity] column comes from the
        /// summary.
        /// </summary>
        public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
        {
            //下推的单据
            newRow["FDate"] = scanHead.Date == null ? DBNull.Value : scanHead.Date;

            // Read by string key; ReturnReasonNumber is the name the returnReasonName lookup maps
            // FNumber into, so renaming either side breaks this link.
            newRow["FReturnReason.FNumber"] = scanHead["ReturnReasonNumber"];//退货原因
            newRow["FStockDeptId.FNumber"] = scanHead.DepartmentNumber;
            newRow["[FEntity].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;
            newRow["[FEntity].FStockId.FNumber"] = summaryInfo.Values.StockNumber;
            newRow["[FEntity].FStocklocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
            // FRealQty takes the summary's scanned quantity, not a barcode's own qty, and its
            // column is typed decimal.
            newRow["[FEntity].FRealQty"] = summaryInfo.ScanQty;
            newRow["[FEntity].FLot.FNumber"] = summaryInfo.Values.BatchNo;
            // Missing dates are written as DBNull.Value, the ADO.NET marker for an empty cell,
            // rather than null.
            newRow["[FEntity].FProduceDate"] = summaryInfo.Values.ProduceDate == null ? DBNull.Value : summaryInfo.Values.ProduceDate;
            newRow["[FEntity].FExpiryDate"] = summaryInfo.Values.ExpiryDate == null ? DBNull.Value : summaryInfo.Values.ExpiryDate;
            newRow["[FEntity].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;

            newRow["[FEntity].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);

            // These three underscore-wrapped columns carry the summary's source bill id, source
            // entry id and the result of GetRelateBarcodeIds for it.
            newRow["[FEntity]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
            newRow["[FEntity]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;
            newRow["[FEntity]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
        }


        /// <summary>
        /// Builds the empty table whose rows SetSubmitRowValue fills; a column name used there but
        /// missing here makes the DataRow indexer throw.
        /// </summary>
        public override DataTable CreateSubmitTable()
        {
            var submitTable = new DataTable();
            // Columns created without a type default to string; only FDate, FRealQty, FProduceDate
            // and FExpiryDate are typed, so values put into those must convert to DateTime or
            // decimal.
            submitTable.Columns.AddRange(new DataColumn[] {
                new DataColumn("FDate",typeof(DateTime)),//退货日期
                new DataColumn("FReturnReason.FNumber"),//退货原因
                new DataColumn("FStockDeptId.FNumber"),//库存部门

                //单据体行与条码行使用相同列名
                new DataColumn("[FEntity].FMaterialId.FNumber"),//物料代码
                new DataColumn("[FEntity].FStockId.FNumber"),//仓库代码
                new DataColumn("[FEntity].FStocklocId.{stockLoc}.FNumber"),//库位代码
                new DataColumn("[FEntity].FRealQty",typeof(decimal)),//实发数量
                new DataColumn("[FEntity].FLot.FNumber"),//批号
                new DataColumn("[FEntity].FProduceDate",typeof(DateTime)),//生产日期
                new DataColumn("[FEntity].FExpiryDate",typeof(DateTime)),//有效期至
                new DataColumn("[FEntity].FAuxPropId.{auxProp}.FNumber"),
                new DataColumn("[FEntity].<FSerialSubEntity>.FSerialNo"),

                new DataColumn("[FEntity]._SourceBillId_"),//源单内码
                new DataColumn("[FEntity]._SourceBillEntryId_"),//源单分录内码
                new DataColumn("[FEntity]._RelateData_") //关联数据
            });

            return submitTable;
        }

        /// <summary>
        /// Base initialization runs first, and the values below are written after it.
        /// </summary>
        public override void BillDataInitialization(PdaBillData billData)
        {
            base.BillDataInitialization(billData);
            // DateTime.Now.Date is local today at midnight, so a session opened at 14:35 gets
            // today's date with a zero time part.
            SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);

            var orgs = GetUserCloudOrgs(billData.TranId);
            // With no orgs the org fields are not set here; with several, only the first in the
            // returned order is used for id, number and name alike.
            if (orgs.Count > 0)
            {
                var first = orgs.First();
                SetScanHeadValue(billData.TranId, "orgId", first.OrgId);
                SetScanHeadValue(billData.TranId, "orgNumber", first.OrgNumber);
                SetScanHeadValue(billData.TranId, "orgName", first.OrgName);
            }
        }



    }
}
