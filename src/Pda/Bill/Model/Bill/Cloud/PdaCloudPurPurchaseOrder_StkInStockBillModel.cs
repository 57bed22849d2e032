/*
 * Converts a purchase order into a purchase in-stock bill (STK_InStock) for the PDA client and
 * prepares the rows submitted to the cloud. Config joins a nested BillSchema, which defines the
 * head, barcode and link columns shown on the PDA, with BillParams, which holds the operation type
 * and conversion rule id. BillDataInitialization presets the scan head's date and organization.
 * CreateSubmitTable must produce the table before SetSubmitRowValue fills a row with matching
 * column names. Only FDate comes from the scan head; all entry values are read from the summary
 * info.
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
    /// PUR_PurchaseOrder-STK_InStock: 采购订单转采购入库单
    /// </summary>
    public class PdaCloudPurPurchaseOrder_StkInStockBillModel : PdaCloudBillModelBase
    {
        /// <inheritdoc />
        public override PdaBillModelConfig Config { get; set; } = new PdaBillModelConfig()
        {
            BillSchema = new BillSchema(),
            BillParams = new BillParams()
        };

        /// <inheritdoc />
        public PdaCloudPurPurchaseOrder_StkInStockBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
        {
        }

        /// <inheritdoc />
        public override string Key => "PUR_PurchaseOrder_STK_InStock(PUR_PurchaseOrder-STK_InStock)";

        /// <inheritdoc />
        public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
        {
            // 设置单据行值
            newRow["FDate"] = scanHead.Date == null ? DBNull.Value : scanHead.Date.Value;
            // Each entry field carries the [FInStockEntry] prefix and must match a column from
            // CreateSubmitTable, otherwise the DataRow indexer throws ArgumentException.
            newRow["[FInStockEntry].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;
            newRow["[FInStockEntry].FStockId.FNumber"] = summaryInfo.Values.StockNumber;
            newRow["[FInStockEntry].FStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
            // The scanned quantity fills FRealQty, which is typed decimal.
            newRow["[FInStockEntry].FRealQty"] = summaryInfo.ScanQty;
            newRow["[FInStockEntry].FLot.FNumber"] = summaryInfo.Values.BatchNo;
            // A null production or expiry date becomes DBNull.Value and leaves the DateTime cell
            // empty, as FDate does.
            newRow["[FInStockEntry].FProduceDate"] = summaryInfo.Values.ProduceDate == null ? DBNull.Value : summaryInfo.Values.ProduceDate.Value;
            newRow["[FInStockEntry].FExpiryDate"] = summaryInfo.Values.ExpiryDate == null ? DBNull.Value : summaryInfo.Values.ExpiryDate.Value;
            newRow["[FInStockEntry].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
            // GetToCloudSerialNo and GetRelateBarcodeIds derive the serial numbers and related
            // barcode ids from the whole summary entry.
            newRow["[FInStockEntry].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);
            // The source ids point the row at the purchase-order line that the RuleId from
            // BillParams converts into this in-stock entry.
            newRow["[FInStockEntry]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
            newRow["[FInStockEntry]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;
            newRow["[FInStockEntry]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
        }

        /// <inheritdoc />
        public override DataTable CreateSubmitTable()
        {
            // 提交云端下推数据表
            DataTable dataTable = new DataTable();
            // FDate, the two entry dates and FRealQty are typed. Every other column defaults to
            // string. Adding a field requires both a column here and an assignment in
            // SetSubmitRowValue.
            dataTable.Columns.Add(new DataColumn("FDate", typeof(DateTime)));
            dataTable.Columns.Add(new DataColumn("[FInStockEntry].FMaterialId.FNumber"));
            dataTable.Columns.Add(new DataColumn("[FInStockEntry].FStockId.FNumber"));
            dataTable.Columns.Add(new DataColumn("[FInStockEntry].FStockLocId.{stockLoc}.FNumber"));
            // The decimal type keeps a quantity such as 12.5 exact instead of storing it as text.
            dataTable.Columns.Add(new DataColumn("[FInStockEntry].FRealQty", typeof(decimal)));
            dataTable.Columns.Add(new DataColumn("[FInStockEntry].FLot.FNumber"));
            dataTable.Columns.Add(new DataColumn("[FInStockEntry].FProduceDate", typeof(DateTime)));
            dataTable.Columns.Add(new DataColumn("[FInStockEntry].FExpiryDate", typeof(DateTime)));
            dataTable.Columns.Add(new DataColumn("[FInStockEntry].FAuxPropId.{auxProp}.FNumber"));
            dataTable.Columns.Add(new DataColumn("[FInStockEntry].<FSerialSubEntity>.FSerialNo"));
            dataTable.Columns.Add(new DataColumn("[FInStockEntry]._SourceBillId_"));
            dataTable.Columns.Add(new DataColumn("[FInStockEntry]._SourceBillEntryId_"));
            dataTable.Columns.Add(new DataColumn("[FInStockEntry]._RelateData_"));
            return dataTable;
        }

        /// <inheritdoc />
        public override void BillDataInitialization(PdaBillData billData)
        {
            // Base initialization runs first, and then the scan head identified by billData.TranId
            // receives the defaults below.
            base.BillDataInitialization(billData);
            // DateTime.Now.Date is today's local date at midnight; for example, 17:45 becomes
            // 00:00 of the same day.
            SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
            // The first organization in the returned list is preselected. If the list is empty,
            // orgId, orgNumber and orgName stay unset and can be chosen through the orgName
            // lookup.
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
                // 入库 contrasts with 出库 in the return model and ctn_Ladder in the receive model.
                OpType = BarOpType.入库; // 操作类型
                // The rule id matches the text inside the parentheses of Key.
                RuleId = "PUR_PurchaseOrder-STK_InStock"; // 转换规则ID
            }
        }

        /// <inheritdoc />
        private class BillSchema : IPdaBillSchema
        {
            /// <summary>
            /// Every read builds a new list, so a caller's changes to it do not persist.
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
                            // FName of ORG_Organizations, the keys that BillDataInitialization
                            // presets. The supplierName column is read-only and has no lookup or
                            // FieldDataKey.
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
                // SourceKey and DestKey repeat the form ids joined in RuleId and Key.
                get { return new PdaBillLink() { SourceKey = "PUR_PurchaseOrder", SourceTitle = L.Text["采购订单"], DestKey = "STK_InStock", DestTitle = L.Text["采购入库单"], Rob = 1 }; }
            }
            /// <summary>
            /// This property is get-only with no initializer, so it stays null and the schema has
            /// no detail columns.
            /// </summary>
            public List<PdaColumn> BillDetail { get; }
        }
    }
}
