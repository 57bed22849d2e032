/*
 * Builds the data for a step-wise transfer-out bill that is generated from a transfer application
 * and submitted through the K3Cloud adapter. CreateSubmitTable declares the submission columns,
 * and SetSubmitRowValue fills one row per summary line from the scan head and the summary values,
 * so both must use exactly the same column names. BillDataInitialization seeds the scan head with
 * today's date and the user's first organisation. The nested BillParams and BillSchema classes
 * feed Config with the outbound operation type, the conversion rule, the head and barcode fields
 * shown on the device, and the source-to-destination bill link.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Furion.Localization;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core.Enum;
using Newtonsoft.Json.Linq;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud
{
    /// <summary>
    /// 分步式调出单
    /// </summary>
    public class PdaCloudStkTransferApply_StkTransferOutBillModel : PdaCloudBillModelBase
    {
        /// <summary>
        /// Config is built from the nested BillParams and BillSchema classes declared at the end of
        /// this class.
        /// </summary>
        public override Interface.Bill.PdaBillModelConfig Config { get; set; } = new(){
            BillSchema=new BillSchema(),
            BillParams=new BillParams()
        };
        public PdaCloudStkTransferApply_StkTransferOutBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
        {
        }

        /// <summary>
        /// The text in parentheses is the same rule id that BillParams sets, and its two parts are
        /// the source and destination keys used in BillLink.
        /// </summary>
        public override string Key => "STK_TRANSFERAPPLY_STK_TRANSFEROUT(STK_TRANSFERAPPLY-STK_TRANSFEROUT)";

        /// <summary>
        /// Writes one submission row from a summary line; every key written here must exist in
        /// CreateSubmitTable, since a DataRow indexer with an unknown column name throws.
        /// </summary>
        public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
        {
            // A missing head date is stored as DBNull so the DateTime column holds an empty value
            // rather than a null object.
            newRow["FDate"] = (object)scanHead.Date ?? DBNull.Value;

            //2.获取行汇总取值
            newRow["[FSTKTRSOUTENTRY].FMaterialID.FNumber"] = summaryInfo.Values.MaterialNumber;
            newRow["[FSTKTRSOUTENTRY].FSrcStockID.FNumber"] = summaryInfo.Values.StockNumber;
            // The key, braces included, must match the declared column text character for
            // character.
            newRow["[FSTKTRSOUTENTRY].FSrcStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
            // Quantity comes from the summary's scanned total, not from the barcode quantity, and
            // lands in a decimal column.
            newRow["[FSTKTRSOUTENTRY].FQty"] = summaryInfo.ScanQty;
            newRow["[FSTKTRSOUTENTRY].FLOT.FNumber"] = summaryInfo.Values.BatchNo;
            // The produce and expiry dates use the same null-to-DBNull pattern as FDate because
            // their columns are typed DateTime.
            newRow["[FSTKTRSOUTENTRY].FProduceDate"] = (object)summaryInfo.Values.ProduceDate ?? DBNull.Value;
            newRow["[FSTKTRSOUTENTRY].FEXPIRYDATE"] = (object)summaryInfo.Values.ExpiryDate ?? DBNull.Value;
            newRow["[FSTKTRSOUTENTRY].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
            //处理序列号
            newRow["[FSTKTRSOUTENTRY].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);

            // The underscore-wrapped keys sit under the same entry prefix, so each entry row
            // carries its own source bill, source entry and related barcode ids.
            newRow["[FSTKTRSOUTENTRY]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
            newRow["[FSTKTRSOUTENTRY]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;
            newRow["[FSTKTRSOUTENTRY]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
        }

        /// <summary>
        /// Columns without an explicit type default to string, so values assigned to them are
        /// converted to text; FDate, FQty and the two entry dates are typed.
        /// </summary>
        public override DataTable CreateSubmitTable()
        {
            DataTable dt = new DataTable();

            DataColumn[] dcArray = {
                new DataColumn("FDate",typeof(DateTime)),

                new DataColumn("[FSTKTRSOUTENTRY].FMaterialID.FNumber"),
                new DataColumn("[FSTKTRSOUTENTRY].FSrcStockID.FNumber"),
                new DataColumn("[FSTKTRSOUTENTRY].FSrcStockLocId.{stockLoc}.FNumber"),
                new DataColumn("[FSTKTRSOUTENTRY].FQty",typeof(decimal)),
                new DataColumn("[FSTKTRSOUTENTRY].FLOT.FNumber"),
                new DataColumn("[FSTKTRSOUTENTRY].FProduceDate",typeof(DateTime)),
                new DataColumn("[FSTKTRSOUTENTRY].FEXPIRYDATE",typeof(DateTime)),
                new DataColumn("[FSTKTRSOUTENTRY].FAuxPropId.{auxProp}.FNumber"),
                new DataColumn("[FSTKTRSOUTENTRY].<FSerialSubEntity>.FSerialNo"),

                new DataColumn("[FSTKTRSOUTENTRY]._SourceBillId_"),
                new DataColumn("[FSTKTRSOUTENTRY]._SourceBillEntryId_"),
                new DataColumn("[FSTKTRSOUTENTRY]._RelateData_")
            };
            // The whole array is added in one call, so a duplicate name here throws before any row
            // is filled.
            dt.Columns.AddRange(dcArray);

            return dt;
        }
        /// <summary>
        /// 单据表头数据初始化(根据需要扩展，比如添加默认值设置表头字段数据等)
        /// </summary>
        /// <param name="billData"></param>
        public override void BillDataInitialization(PdaBillData billData)
        {
            // The base initialisation runs first, and the head values below are set after it.
            base.BillDataInitialization(billData);
            //额外添加默认单据表头字段数据(参考)
            SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
            // Organisation fields are filled only when the user has at least one organisation;
            // with none, they keep whatever the base initialisation left.
            var orgs = GetUserCloudOrgs(billData.TranId);
            if (orgs.Count > 0)
            {
                // The first organisation in the returned order becomes the default transfer-out
                // organisation, e.g. a user with two organisations gets the first one's id, number
                // and name.
                var firstDepartment = orgs.First();
                this.SetScanHeadValue(billData.TranId, "orgId", firstDepartment.OrgId);
                this.SetScanHeadValue(billData.TranId, "orgNumber", firstDepartment.OrgNumber);
                this.SetScanHeadValue(billData.TranId, "orgName", firstDepartment.OrgName);
            }
        }
        #region 内部类
        class BillParams : Interface.Bill.Cloud.PdaCloudBillModelParams
        {
            public BillParams() : base()
            {
                // Marks this bill as an outbound operation.
                OpType = BarOpType.出库;
                // Conversion rule from transfer application to transfer out, matching the Key.
                RuleId = "STK_TRANSFERAPPLY-STK_TRANSFEROUT";
            }
        }
        class BillSchema : Interface.Bill.IPdaBillSchema
        {
            /// <summary>
            /// Each access builds a new list, so edits to a returned list are not kept.
            /// </summary>
            public List<PdaColumn> DestHead => new List<PdaColumn>()
                {
                   new PdaColumn(){
                       // The organisation lookup maps FID, FNumber and FName to the same three
                       // head keys that BillDataInitialization seeds.
                       Fieldname="orgName",
                       Caption=L.Text["调出组织"],
                       Type="lookup",
                       Readonly=true,
                       IsShow=true,
                       Lookup=new PdaLookup(){
                            LookupKey="ORG_Organizations",
                            LookupDataKey="ScanHead.OrgName",
                            LookupMappings=new List<PdaLookupMapping>{
                                new PdaLookupMapping("OrgId","FID"),
                                new PdaLookupMapping("OrgNumber","FNumber"),
                                new PdaLookupMapping("OrgName","FName")
                            }
                       }
                   },
                   new PdaColumn(){
                       Fieldname="date",
                       Caption=L.Text["日期"],
                       Type="date",
                       Readonly=false,
                       IsShow=true,
                       Lookup=null,
                       FieldDataKey="ScanHead.Date"
                   }
                };

            /// <summary>
            /// Like DestHead, this list is rebuilt on every read.
            /// </summary>
            public List<PdaColumn> Barcode => new List<PdaColumn>(){
                new PdaColumn(){
                    // The internal barcode id is carried but hidden; of these columns only scanQty
                    // is editable, bound to BarcodeList.ScanQty, while qty shows the barcode's own
                    // quantity read-only.
                    Fieldname="id",
                    Caption=L.Text["条形码内码"],
                    Type="string",
                    Readonly=true,
                    IsShow=false,
                    Lookup=null
                },
                new PdaColumn(){
                    Fieldname="barcode",
                    Caption=L.Text["条形码"],
                    Type="string",
                    Readonly=true,
                    IsShow=true,
                    Lookup=null
                },
                new PdaColumn(){
                    Fieldname="materialNumber",
                    Caption=L.Text["物料代码"],
                    Type="string",
                    Readonly=true,
                    IsShow=true,
                    Lookup=null
                },
                new PdaColumn(){
                    Fieldname="materialName",
                    Caption=L.Text["物料名称"],
                    Type="string",
                    Readonly=true,
                    IsShow=true,
                    Lookup=null
                },
                new PdaColumn(){
                    Fieldname="stockName",
                    Caption=L.Text["仓库名称"],
                    Type="string",
                    Readonly=true,
                    IsShow=true,
                    Lookup=null
                },
                new PdaColumn(){
                    Fieldname="scanQty",
                    Caption=L.Text["数量"],
                    Type="number",
                    Readonly=false,
                    IsShow=true,
                    Lookup=null,
                    FieldDataKey="BarcodeList.ScanQty"
                },
                new PdaColumn(){
                    Fieldname="qty",
                    Caption=L.Text["条码数量"],
                    Type="number",
                    Readonly=true,
                    IsShow=true,
                    Lookup=null
                }
            };

            /// <summary>
            /// Links the transfer application (source) to the transfer-out bill (destination) with
            /// the same keys as the rule id.
            /// </summary>
            public PdaBillLink BillLink => new()
            {
                SourceKey = "STK_TRANSFERAPPLY",
                SourceTitle = L.Text["调拨申请单"],
                DestKey = "STK_TRANSFEROUT",
                DestTitle = L.Text["分步式调出单"],
                Rob = 1
            };
            /// <summary>
            /// Has no initializer or setter, so it stays null.
            /// </summary>
            public List<PdaColumn> BillDetail { get; }
        }
        #endregion
    }
}
