/*
 * Converts a purchase order into a receiving notice (PUR_ReceiveBill) for the PDA client and
 * builds the rows submitted to the cloud. Config combines a nested BillSchema, which holds the
 * head, barcode and link columns, with BillParams, which sets the operation type and conversion
 * rule id. BillDataInitialization presets only the date and organization on the scan head. When
 * submitting, CreateSubmitTable creates the table and SetSubmitRowValue fills a row whose column
 * names must match it. FDate is the only head value written; every other column is an entry field
 * taken from the summary info.
 */
using Furion.Localization;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core.Enum;
using System.Data;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud
{
    /// <summary>
    /// PUR_PurchaseOrder-PUR_ReceiveBill: 采购订单转收料通知单
    /// </summary>
    public class PdaCloudPurPurchaseOrder_PurReceiveBillBillModel : PdaCloudBillModelBase
    {
        /// <inheritdoc />
        public override PdaBillModelConfig Config { get; set; } = new PdaBillModelConfig()
        {
            BillSchema = new BillSchema(),
            BillParams = new BillParams()
        };

        /// <inheritdoc />
        public PdaCloudPurPurchaseOrder_PurReceiveBillBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
        {
        }

        /// <inheritdoc />
        public override string Key => "PUR_PurchaseOrder_PUR_ReceiveBill(PUR_PurchaseOrder-PUR_ReceiveBill)";

        /// <inheritdoc />
        public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
        {
            // 设置单据行值
            newRow["FDate"] = scanHead.Date == null ? DBNull.Value : scanHead.Date.Value;
            // All entry fields use the [FDetailEntity] prefix. A key missing from
            // CreateSubmitTable makes the DataRow indexer throw ArgumentException.
            newRow["[FDetailEntity].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;
            newRow["[FDetailEntity].FStockId.FNumber"] = summaryInfo.Values.StockNumber;
            newRow["[FDetailEntity].FStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
            // The scanned quantity is written to FActReceiveQty, a decimal column.
            newRow["[FDetailEntity].FActReceiveQty"] = summaryInfo.ScanQty;
            newRow["[FDetailEntity].FLot.FNumber"] = summaryInfo.Values.BatchNo;
            // A null production or expiry date is stored as DBNull.Value so the DateTime column is
            // left empty, matching how FDate is handled.
            newRow["[FDetailEntity].FProduceDate"] = summaryInfo.Values.ProduceDate == null ? DBNull.Value : summaryInfo.Values.ProduceDate.Value;
            newRow["[FDetailEntity].FExpiryDate"] = summaryInfo.Values.ExpiryDate == null ? DBNull.Value : summaryInfo.Values.ExpiryDate.Value;
            newRow["[FDetailEntity].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
            // Serial numbers and related barcode ids come from GetToCloudSerialNo and
            // GetRelateBarcodeIds applied to the whole summary entry.
            newRow["[FDetailEntity].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);
            // Source bill and entry ids link the row back to the purchase-order line that the
            // RuleId in BillParams pushes down.
            newRow["[FDetailEntity]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
            newRow["[FDetailEntity]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;
            newRow["[FDetailEntity]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
        }

        /// <inheritdoc />
        public override DataTable CreateSubmitTable()
        {
            // 提交云端下推数据表
            DataTable dataTable = new DataTable();
            // Only FDate, the two entry dates and the receive quantity are typed. The other
            // columns use the DataColumn default of string. Any new field needs a column here and
            // an assignment in SetSubmitRowValue.
            dataTable.Columns.Add(new DataColumn("FDate", typeof(DateTime)));
            dataTable.Columns.Add(new DataColumn("[FDetailEntity].FMaterialId.FNumber"));
            dataTable.Columns.Add(new DataColumn("[FDetailEntity].FStockId.FNumber"));
            dataTable.Columns.Add(new DataColumn("[FDetailEntity].FStockLocId.{stockLoc}.FNumber"));
            // Decimal typing keeps fractional quantities such as 0.75.
            dataTable.Columns.Add(new DataColumn("[FDetailEntity].FActReceiveQty", typeof(decimal)));
            dataTable.Columns.Add(new DataColumn("[FDetailEntity].FLot.FNumber"));
            dataTable.Columns.Add(new DataColumn("[FDetailEntity].FProduceDate", typeof(DateTime)));
            dataTable.Columns.Add(new DataColumn("[FDetailEntity].FExpiryDate", typeof(DateTime)));
            dataTable.Columns.Add(new DataColumn("[FDetailEntity].FAuxPropId.{auxProp}.FNumber"));
            dataTable.Columns.Add(new DataColumn("[FDetailEntity].<FSerialSubEntity>.FSerialNo"));
            dataTable.Columns.Add(new DataColumn("[FDetailEntity]._SourceBillId_"));
            dataTable.Columns.Add(new DataColumn("[FDetailEntity]._SourceBillEntryId_"));
            dataTable.Columns.Add(new DataColumn("[FDetailEntity]._RelateData_"));
            return dataTable;
        }

        /// <inheritdoc />
        public override void BillDataInitialization(PdaBillData billData)
        {
            // Base initialization runs first, and then the defaults below are set on the scan head
            // of billData.TranId.
            base.BillDataInitialization(billData);
            // DateTime.Now.Date drops the time of day; for example, 09:10 today becomes today at
            // 00:00 local time.
            SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
            // With several cloud organizations, the first one returned is preselected. With none,
            // the org fields stay unset until the user picks one through the orgName lookup.
            var CloudOrgs = GetUserCloudOrgs(billData.TranId);
            if (CloudOrgs.Count > 0)
            {
                var OrgId = CloudOrgs.First();
                SetScanHeadValue(billData.TranId, "orgId", OrgId.OrgId);
                SetScanHeadValue(billData.TranId, "orgNumber", OrgId.OrgNumber);
                SetScanHeadValue(billData.TranId, "orgName", OrgId.OrgName);
            }
        }

        /// <inheritdoc />
        private class BillParams : PdaCloudBillModelParams
        {
            public BillParams()
            {
                // ctn_Ladder differs from the 出库 and 入库 operation types used by the sibling return
                // and in-stock models.
                OpType = BarOpType.ctn_Ladder; // 操作类型
                // The rule id matches the text inside the parentheses of Key.
                RuleId = "PUR_PurchaseOrder-PUR_ReceiveBill"; // 转换规则ID
            }
        }

        /// <inheritdoc />
        private class BillSchema : IPdaBillSchema
        {
            /// <summary>
            /// A new list is built on each read, so edits to a returned list are lost on the next
            /// call.
            /// </summary>
            public List<PdaColumn> DestHead
            {
                get
                {
                    return new List<PdaColumn>()
                    {
                        new PdaColumn
                        {
                            // The lookup pairs OrgId, OrgNumber and OrgName with FID, FNumber and
                            // FName of ORG_Organizations, the same keys BillDataInitialization
                            // fills. The supplierName column after the date has neither a lookup
                            // nor a FieldDataKey.
                            Fieldname = "orgName",
                            Caption = L.Text["组织"],
                            Type = "lookup",
                            Readonly = false,
                            IsShow = true,
                            Lookup = new()
                            {
                                LookupKey = "ORG_Organizations",
                                LookupDataKey = "ScanHead.OrgName",
                                LookupMappings = new() {
                                    new ("OrgId", "FID"),
                                    new ("OrgNumber", "FNumber"),
                                    new ("OrgName", "FName"),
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
                            Fieldname = "supplierName",
                            Caption = L.Text["供应商"],
                            Type = "string",
                            Readonly = true,
                            IsShow = true
                        }
                    };
                }
            }
            public List<PdaColumn> Barcode
            {
                get
                {
                    return new List<PdaColumn>()
                    {
                        new PdaColumn
                        {
                            // id is hidden. scanQty, bound to BarcodeList.ScanQty, is the only
                            // editable barcode column, and qty shows the barcode quantity
                            // read-only.
                            Fieldname="id",
                            Caption = L.Text["条形码内码"],
                            Type = "string",
                            Readonly = true,
                            IsShow = false,
                            Lookup = null
                        },
                        new PdaColumn
                        {
                            Fieldname="barcode",
                            Caption = L.Text["条形码"],
                            Type = "string",
                            Readonly = true,
                            IsShow = true,
                            Lookup = null
                        },
                        new PdaColumn
                        {
                            Fieldname="materialNumber",
                            Caption = L.Text["物料代码"],
                            Type = "string",
                            Readonly = true,
                            IsShow = true,
                            Lookup = null
                        },
                        new PdaColumn
                        {
                            Fieldname="materialName",
                            Caption = L.Text["物料名称"],
                            Type = "string",
                            Readonly = true,
                            IsShow = true,
                            Lookup = null
                        },
                        new PdaColumn
                        {
                            Fieldname="stockName",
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
                            Fieldname="qty",
                            Caption = L.Text["条码数量"],
                            Type = "number",
                            Readonly = true,
                            IsShow = true,
                            Lookup = null
                        }
                    };
                }
            }
            public PdaBillLink BillLink
            {
                // SourceKey and DestKey are the two form ids joined in RuleId and Key.
                get { return new PdaBillLink() { SourceKey = "PUR_PurchaseOrder", SourceTitle = L.Text["采购订单"], DestKey = "PUR_ReceiveBill", DestTitle = L.Text["收料通知单"], Rob = 1 }; }
            }
            /// <summary>
            /// This property is get-only with no initializer, so it remains null and no detail
            /// columns are defined.
            /// </summary>
            public List<PdaColumn> BillDetail { get; }
        }
    }
}
