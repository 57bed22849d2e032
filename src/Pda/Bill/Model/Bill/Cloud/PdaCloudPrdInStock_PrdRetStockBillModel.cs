/*
 * Defines the bill mode that turns a production in-stock bill into a production return-stock bill
 * on the cloud side, and registers it with an outbound operation type and the conversion rule id.
 * The nested BillSchema describes the handheld screen: head fields for organization and date,
 * barcode grid columns, and the source/destination link. BillDataInitialization seeds the scan
 * head with today's date and the user's first cloud organization. When the bill is submitted, the
 * table built by CreateSubmitTable gets one row per summary entry, and SetSubmitRowValue fills
 * that row, so the two methods must use the same column names.
 */
using Furion;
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
    /// <summary>
    /// 生产入库单=>生产退库单
    /// </summary>
    public class PdaCloudPrdInStock_PrdRetStockBillModel : PdaCloudBillModelBase
    {
        /// <summary>
        /// Each model instance gets its own schema and parameter objects, which set the screen
        /// layout and the conversion rule used for this mode.
        /// </summary>
        public override PdaBillModelConfig Config { get; set; } = new()
        {
            BillSchema = new BillSchema(),
            BillParams = new BillParams(),
        };

        /// <summary>
        /// Adds no logic of its own; the service provider and the K3Cloud interface go straight to
        /// the base class.
        /// </summary>
        public PdaCloudPrdInStock_PrdRetStockBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
        {
        }

        /// <summary>
        /// 单据模式 Key
        /// </summary>
        public override string Key
        {
            // The key joins BillLink.SourceKey "PRD_INSTOCK", "_", DestKey "PRD_RetStock", and the
            // RuleId "InStock2ReStockConvert" in parentheses, so changing any of those values
            // should keep this string in step.
            get { return "PRD_INSTOCK_PRD_RetStock(InStock2ReStockConvert)"; }
        }

        /// <summary>
        /// 设置保存数据行的值
        /// </summary>
        /// <param name="billData"></param>
        /// <param name="newRow"></param>
        /// <param name="scanHead"></param>
        /// <param name="summaryInfo"></param>
        public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
        {
            // The cast to object gives both sides of ?? a common type, so a missing head date is
            // stored as DBNull.Value rather than null.
            newRow["FDate"] = scanHead.Date ?? (object)DBNull.Value;

            // All entry values come from the summary entry, so rows for different summaries can
            // differ in material, stock, location and lot.
            newRow["[FENTITY].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;
            newRow["[FENTITY].FStockId.FNumber"] = summaryInfo.Values.StockNumber;
            newRow["[FENTITY].FStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
            // This mode writes the scanned quantity only to FMustQty, and the submit table has no
            // FRealQty column.
            newRow["[FENTITY].FMustQty"] = summaryInfo.ScanQty;
            newRow["[FENTITY].FLot.FNumber"] = summaryInfo.Values.BatchNo;
            // Produce and expiry dates use the same DBNull fallback as FDate, because both columns
            // are typed DateTime.
            newRow["[FENTITY].FProduceDate"] = summaryInfo.Values.ProduceDate ?? (object)DBNull.Value;
            newRow["[FENTITY].FExpiryDate"] = summaryInfo.Values.ExpiryDate ?? (object)DBNull.Value;
            newRow["[FENTITY].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
            // The serial number text comes from the base helper for this summary entry and goes
            // into the serial sub-entity path.
            newRow["[FENTITY].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);

            // The underscore-wrapped columns carry the source bill id, source entry id and related
            // barcode ids next to the bill field columns.
            newRow["[FENTITY]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
            newRow["[FENTITY]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;
            newRow["[FENTITY]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
        }

        /// <summary>
        /// 创建提交数据的表
        /// </summary>
        /// <returns></returns>
        public override DataTable CreateSubmitTable()
        {
            // Every column name here must match a key written in SetSubmitRowValue, because
            // DataRow's string indexer throws ArgumentException for a name the table lacks.
            // Columns built without a type default to string, and FDate, FMustQty and the two
            // entry dates are typed.
            DataTable dt = new DataTable();
            dt.Columns.AddRange(new DataColumn[] {
                new DataColumn("FDate", typeof(DateTime)),
                new DataColumn("[FENTITY].FMaterialId.FNumber"),
                new DataColumn("[FENTITY].FStockId.FNumber"),
                new DataColumn("[FENTITY].FStockLocId.{stockLoc}.FNumber"),
                new DataColumn("[FENTITY].FMustQty",typeof(decimal)),
                new DataColumn("[FENTITY].FLot.FNumber"),
                new DataColumn("[FENTITY].FProduceDate",typeof(DateTime)),
                new DataColumn("[FENTITY].FExpiryDate",typeof(DateTime)),
                new DataColumn("[FENTITY].FAuxPropId.{auxProp}.FNumber"),
                new DataColumn("[FENTITY].<FSerialSubEntity>.FSerialNo"),
                new DataColumn("[FENTITY]._SourceBillId_"),
                new DataColumn("[FENTITY]._SourceBillEntryId_"),
                new DataColumn("[FENTITY]._RelateData_"),
            });
            return dt;
        }

        public override void BillDataInitialization(PdaBillData billData)
        {
            // The base initialization runs before the scan head defaults below are written.
            base.BillDataInitialization(billData);
            // DateTime.Now.Date drops the time part, so the head date defaults to midnight of the
            // current day.
            SetScanHeadValue(billData.TranId, Input.date.ToString(), DateTime.Now.Date);
            var orgs = GetUserCloudOrgs(billData.TranId);
            // If the user has no cloud organization, the org fields stay unset and must be picked
            // through the organization lookup on the head.
            if (orgs.Count > 0)
            {
                // Only the first organization in the returned order becomes the default. Any
                // others are reachable only through the lookup.
                var org = orgs.First();
                SetScanHeadValue(billData.TranId, Input.orgId.ToString(), org.OrgId);
                SetScanHeadValue(billData.TranId, Input.orgNumber.ToString(), org.OrgNumber);
                SetScanHeadValue(billData.TranId, Input.orgName.ToString(), org.OrgName);
            }
        }

        /// <summary>
        /// 单据模式参数
        /// </summary>
        private class BillParams : PdaCloudBillModelParams
        {
            public BillParams()
            {
                // This mode is marked as outbound, unlike the report-to-in-stock mode, which is
                // inbound.
                OpType = BarOpType.出库;
                // This must equal the text in parentheses in Key.
                RuleId = "InStock2ReStockConvert";
            }
        }

        /// <summary>
        /// 单据模式结构
        /// </summary>
        private class BillSchema : IPdaBillSchema
        {
            public List<PdaColumn> DestHead
            {
                get
                {
                    // The getter builds a new list on every call, so changes made to a returned
                    // list are not kept.
                    return
                    [
                            new PdaColumn
                            {
                                // Choosing an organization in the lookup copies the lookup row's
                                // FID, FNumber and FName into the scan head's OrgId, OrgNumber and
                                // OrgName, the same three fields that BillDataInitialization fills
                                // by default.
                                Fieldname = Input.orgName.ToString(), 
                                Caption =L.Text["组织"],
                                Type = InputType.lookup.ToString(),
                                Readonly = false,
                                IsShow = true,
                                Lookup = new PdaLookup
                                {
                                    LookupKey = PdaLookupKey.ORG_Organizations.ToString(),
                                    LookupDataKey = $"ScanHead.{nameof(PdaScanHead.OrgName)}",
                                    LookupMappings = new List<PdaLookupMapping>
                                    {
                                        new PdaLookupMapping(nameof(PdaScanHead.OrgId), PdaLookupHead.FID.ToString()),
                                        new PdaLookupMapping(nameof(PdaScanHead.OrgNumber), PdaLookupHead.FNumber.ToString()),
                                        new PdaLookupMapping(nameof(PdaScanHead.OrgName), PdaLookupHead.FName.ToString())
                                    }
                                }
                            },
                            new PdaColumn
                            {
                                Fieldname = Input.date.ToString(),
                                Caption = L.Text["日期"],
                                Type = InputType.date.ToString(),
                                Readonly = false,
                                IsShow = true,
                                Lookup = null,
                                FieldDataKey = $"ScanHead.{nameof(PdaScanHead.Date)}"
                            }
                    ];
                }
            }

            /// <summary>
            /// Of the seven grid columns, only scanQty is editable and bound to
            /// BarcodeList.ScanQty. The qty column shows the barcode's own quantity read-only next
            /// to it.
            /// </summary>
            public List<PdaColumn> Barcode
            {
                get
                {
                    return
                    [
                        //用于保存条形码对象
                        new PdaColumn
                        {
                            // A hidden, read-only column that holds the barcode's internal id for
                            // the row.
                            Fieldname = Input.id.ToString(),
                            Caption = L.Text["条形码内码"],
                            Type = "string",
                            Readonly = true,
                            IsShow = false,
                            Lookup = null
                        },
                        new PdaColumn
                        {
                            Fieldname = Input.barcode.ToString(),
                            Caption = L.Text["条形码"],
                            Type = "string",
                            Readonly = true,
                            IsShow = true,
                            Lookup = null
                        },
                        new PdaColumn
                        {
                            Fieldname = Input.materialNumber.ToString(),
                            Caption = L.Text["物料代码"],
                            Type = "string",
                            Readonly = true,
                            IsShow = true,
                            Lookup = null
                        },
                        new PdaColumn
                        {
                            Fieldname = Input.materialName.ToString(),
                            Caption = L.Text["物料名称"],
                            Type = "string",
                            Readonly = true,
                            IsShow = true,
                            Lookup = null
                        },
                        new PdaColumn
                        {
                            Fieldname = Input.stockName.ToString(),
                            Caption = L.Text["仓库名称"],
                            Type = "string",
                            Readonly = true,
                            IsShow = true,
                            Lookup = null
                        },
                        new PdaColumn
                        {
                            Fieldname = Input.scanQty.ToString(),
                            Caption = L.Text["数量"],
                            Type = "number",
                            Readonly = false,
                            IsShow = true,
                            Lookup = null,
                            FieldDataKey = "BarcodeList.ScanQty"
                        },
                        new PdaColumn
                        {
                            Fieldname = Input.qty.ToString(),
                            Caption = L.Text["条码数量"],
                            Type = "number",
                            Readonly = true,
                            IsShow = true,
                            Lookup = null
                        }
                    ];
                }
            }

            public PdaBillLink BillLink
            {
                get
                {
                    // The source and destination keys here are the two parts of the Key string
                    // before the rule id.
                    return new PdaBillLink
                    {
                        SourceKey = "PRD_INSTOCK",
                        SourceTitle = L.Text["生产入库单"],
                        DestKey = "PRD_RetStock",
                        DestTitle = L.Text["生产退库单"],
                        Rob = 1
                    };
                }
            }

            /// <summary>
            /// A getter-only auto-property with no initializer and no constructor in this class, so
            /// it stays null.
            /// </summary>
            public List<PdaColumn> BillDetail { get; }
        }
    }
}
