/*
 * Converts a purchase order into a purchase return (PUR_MRB) for the PDA client and builds the
 * rows that are submitted to the cloud. Config pairs a nested BillSchema, which supplies the head,
 * barcode and link columns the PDA screen shows, with BillParams, which fixes the operation type
 * and conversion rule id. BillDataInitialization presets the scan head's date, return type and
 * organization. At submit time CreateSubmitTable builds the table first, and SetSubmitRowValue
 * then fills a row using exactly the column names declared there. Head values are read from the
 * scan head and entry values from the summary info.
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
    /// PUR_PurchaseOrder-PUR_MRB: 采购订单转采购退料单
    /// </summary>
    public class PdaCloudPurPurchaseOrder_PurMrbBillModel : PdaCloudBillModelBase
    {
        /// <inheritdoc />
        public override PdaBillModelConfig Config { get; set; } = new PdaBillModelConfig()
        {
            BillSchema = new BillSchema(),
            BillParams = new BillParams()
        };

        /// <inheritdoc />
        public PdaCloudPurPurchaseOrder_PurMrbBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
        {
        }

        /// <inheritdoc />
        public override string Key => "PUR_PurchaseOrder_PUR_MRB(PUR_PurchaseOrder-PUR_MRB)";

        /// <inheritdoc />
        public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
        {
            // 设置单据行值
            newRow["FDate"] = scanHead.Date == null ? DBNull.Value : scanHead.Date.Value;
            // Return type and reason are the only head fields besides FDate, and both are read
            // through the scan head indexer rather than a typed property. The mrType select column
            // offers only A or B, and BillDataInitialization presets B.
            newRow["FMRTYPE"] = scanHead["MrType"];
            // The reason number is the MrReasonNumber value, which the mrReasonName lookup pairs
            // with the FNumber field of _AssData_MrReason.
            newRow["FMRREASON.FNumber"] = scanHead["MrReasonNumber"];
            // Every entry field carries the [FPURMRBENTRY] prefix. Each key must match a column
            // created in CreateSubmitTable, because the DataRow indexer throws ArgumentException
            // for an unknown column name.
            newRow["[FPURMRBENTRY].FMATERIALID.FNumber"] = summaryInfo.Values.MaterialNumber;
            newRow["[FPURMRBENTRY].FSTOCKID.FNumber"] = summaryInfo.Values.StockNumber;
            newRow["[FPURMRBENTRY].FSTOCKLOCID.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
            // The scanned quantity goes to FRMREALQTY, which CreateSubmitTable types as decimal.
            newRow["[FPURMRBENTRY].FRMREALQTY"] = summaryInfo.ScanQty;
            newRow["[FPURMRBENTRY].FLot.FNumber"] = summaryInfo.Values.BatchNo;
            // A missing date becomes DBNull.Value, so the DateTime column holds an empty cell.
            // FDate and FEXPIRYDATE follow the same pattern.
            newRow["[FPURMRBENTRY].FProduceDate"] = summaryInfo.Values.ProduceDate == null ? DBNull.Value : summaryInfo.Values.ProduceDate.Value;
            newRow["[FPURMRBENTRY].FEXPIRYDATE"] = summaryInfo.Values.ExpiryDate == null ? DBNull.Value : summaryInfo.Values.ExpiryDate.Value;
            newRow["[FPURMRBENTRY].FAuxPropID.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
            // Serial numbers and related barcode ids are derived from the whole summary entry by
            // GetToCloudSerialNo and GetRelateBarcodeIds, not from a single Values field.
            newRow["[FPURMRBENTRY].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);
            // The source bill id and entry id tie this row to the purchase-order line it is pushed
            // down from, under the RuleId set in BillParams.
            newRow["[FPURMRBENTRY]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
            newRow["[FPURMRBENTRY]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;
            newRow["[FPURMRBENTRY]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
        }

        /// <inheritdoc />
        public override DataTable CreateSubmitTable()
        {
            // 提交云端下推数据表
            DataTable dataTable = new DataTable();
            // Names here define the submit schema, so adding a field means adding it both here and
            // in SetSubmitRowValue. Only FDate, the two entry dates and the quantity get explicit
            // types. The DataColumn constructor without a type makes every other column a string
            // column.
            dataTable.Columns.Add(new DataColumn("FDate", typeof(DateTime)));
            dataTable.Columns.Add(new DataColumn("FMRTYPE"));
            dataTable.Columns.Add(new DataColumn("FMRREASON.FNumber"));
            dataTable.Columns.Add(new DataColumn("[FPURMRBENTRY].FMATERIALID.FNumber"));
            dataTable.Columns.Add(new DataColumn("[FPURMRBENTRY].FSTOCKID.FNumber"));
            dataTable.Columns.Add(new DataColumn("[FPURMRBENTRY].FSTOCKLOCID.{stockLoc}.FNumber"));
            // Typed as decimal so that a quantity such as 2.5 keeps its fraction.
            dataTable.Columns.Add(new DataColumn("[FPURMRBENTRY].FRMREALQTY", typeof(decimal)));
            dataTable.Columns.Add(new DataColumn("[FPURMRBENTRY].FLot.FNumber"));
            dataTable.Columns.Add(new DataColumn("[FPURMRBENTRY].FProduceDate", typeof(DateTime)));
            dataTable.Columns.Add(new DataColumn("[FPURMRBENTRY].FEXPIRYDATE", typeof(DateTime)));
            dataTable.Columns.Add(new DataColumn("[FPURMRBENTRY].FAuxPropID.{auxProp}.FNumber"));
            dataTable.Columns.Add(new DataColumn("[FPURMRBENTRY].<FSerialSubEntity>.FSerialNo"));
            dataTable.Columns.Add(new DataColumn("[FPURMRBENTRY]._SourceBillId_"));
            dataTable.Columns.Add(new DataColumn("[FPURMRBENTRY]._SourceBillEntryId_"));
            dataTable.Columns.Add(new DataColumn("[FPURMRBENTRY]._RelateData_"));
            return dataTable;
        }

        /// <inheritdoc />
        public override void BillDataInitialization(PdaBillData billData)
        {
            // Base initialization runs before the defaults below are written to the scan head of
            // this transaction, which is identified by billData.TranId.
            base.BillDataInitialization(billData);
            // DateTime.Now.Date is today's local date at midnight; for example, 14:35 on a given
            // day becomes 00:00 of that day.
            SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
            SetScanHeadValue(billData.TranId, "mrType", "B"); // "A"检验退料,"B"库存退料
            // If the user has several cloud organizations, the first in the returned list is
            // preselected. If there are none, orgId, orgNumber and orgName stay unset and can be
            // chosen through the orgName lookup.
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
            /// <summary>
            /// The operation type here is BarOpType.出库. The sibling receive and in-stock models use
            /// ctn_Ladder and 入库 instead.
            /// </summary>
            public BillParams()
            {
                OpType = BarOpType.出库; // 操作类型
                // The rule id matches the text inside the parentheses of Key.
                RuleId = "PUR_PurchaseOrder-PUR_MRB"; // 转换规则ID
            }
        }

        /// <inheritdoc />
        private class BillSchema : IPdaBillSchema
        {
            /// <summary>
            /// Each getter builds a fresh list on every call, so a caller's changes to a returned
            /// list or to its columns are not kept.
            /// </summary>
            public List<PdaColumn> DestHead
            {
                get
                {
                    return new List<PdaColumn>()
                    {
                        new PdaColumn
                        {
                            // The organization lookup pairs OrgId, OrgNumber and OrgName with FID,
                            // FNumber and FName of ORG_Organizations. These are the same three
                            // scan-head keys that BillDataInitialization presets.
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
                        },
                        new PdaColumn
                        {
                            Fieldname = "mrType",
                            Caption = L.Text["退料类型"],
                            Type = "select",
                            Readonly = false,
                            IsShow = true,
                            IsRequired = true,
                            FieldDataKey = "ScanHead.MrType",
                            Options = new() {
                                new("A",L.Text["检验退料"]),
                                new("B",L.Text["库存退料"])
                            }
                        },
                        new PdaColumn
                        {
                            Fieldname = "mrReasonName",
                            Caption = L.Text["退料原因"],
                            Type = "lookup",
                            Readonly = false,
                            IsShow = true,
                            Lookup = new()
                            {
                                LookupKey = "_AssData_MrReason",
                                LookupDataKey = "ScanHead.MrReasonName",
                                LookupMappings = new() {
                                    new ("MrReasonId", "FID"),
                                    new ("MrReasonNumber", "FNumber"),
                                    new ("MrReasonName", "FName"),
                                }
                            }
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
                            // The id column is hidden. scanQty, bound to BarcodeList.ScanQty, is
                            // the only editable barcode column. The qty column shows the barcode
                            // quantity read-only next to it.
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
                // SourceKey and DestKey repeat the two form ids that appear in RuleId and Key.
                get { return new PdaBillLink() { SourceKey = "PUR_PurchaseOrder", SourceTitle = L.Text["采购订单"], DestKey = "PUR_MRB", DestTitle = L.Text["采购退料单"], Rob = 1 }; }
            }
            /// <summary>
            /// This property is get-only and has no initializer, so it stays null and the schema
            /// declares no detail columns.
            /// </summary>
            public List<PdaColumn> BillDetail { get; }
        }
    }
}
