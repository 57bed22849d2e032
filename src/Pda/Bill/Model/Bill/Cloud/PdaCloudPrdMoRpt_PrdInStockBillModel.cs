/*
 * Defines the bill mode that turns a production report into a production in-stock bill on the
 * cloud side, and registers it with an inbound operation type and the report-to-in-stock rule id.
 * The nested BillSchema sets the head fields (organization lookup and date), the barcode grid
 * columns, and the source/destination link. BillDataInitialization fills the head with today's
 * date and the user's first cloud organization. At submit, CreateSubmitTable supplies the columns
 * and SetSubmitRowValue fills one row per summary entry, so the column names in the two methods
 * must match exactly.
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
    /// 生产汇报单开单规则=>生产入库单
    /// </summary>
    public class PdaCloudPrdMoRpt_PrdInStockBillModel : PdaCloudBillModelBase
    {
        /// <summary>
        /// A fresh schema and parameter object is created per model instance. They set the screen
        /// layout and the conversion rule for this mode.
        /// </summary>
        public override PdaBillModelConfig Config { get; set; } = new()
        {
            BillSchema = new BillSchema(),
            BillParams = new BillParams(),
        };

        /// <summary>
        /// Only forwards the service provider and the K3Cloud interface to the base class.
        /// </summary>
        public PdaCloudPrdMoRpt_PrdInStockBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
        {
        }

        /// <summary>
        /// 单据模式 Key
        /// </summary>
        public override string Key
        {
            // The key joins SourceKey "PRD_MORPT", "_", DestKey "PRD_INSTOCK", and RuleId
            // "PRD_MORPT2INSTOCK" in parentheses. Keep it in step with BillLink and BillParams.
            get { return "PRD_MORPT_PRD_INSTOCK(PRD_MORPT2INSTOCK)"; }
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
            // Casting DBNull.Value to object lets ?? combine it with the nullable date, so a
            // missing head date is written as DBNull.
            newRow["FDate"] = scanHead.Date ?? (object)DBNull.Value;

            // Material, stock, location, lot and auxiliary property come from the summary entry's
            // Values, one summary per row.
            newRow["[FENTITY].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;
            newRow["[FENTITY].FStockId.FNumber"] = summaryInfo.Values.StockNumber;
            newRow["[FENTITY].FStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
            // The scanned quantity fills both the must and the real quantity, so the two always
            // match in the submitted entry.
            newRow["[FENTITY].FMustQty"] = summaryInfo.ScanQty;
            newRow["[FENTITY].FRealQty"] = summaryInfo.ScanQty;
            newRow["[FENTITY].FLot.FNumber"] = summaryInfo.Values.BatchNo;
            // Missing produce or expiry dates become DBNull, matching the DateTime type of these
            // columns.
            newRow["[FENTITY].FProduceDate"] = summaryInfo.Values.ProduceDate ?? (object)DBNull.Value;
            newRow["[FENTITY].FExpiryDate"] = summaryInfo.Values.ExpiryDate ?? (object)DBNull.Value;
            newRow["[FENTITY].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
            // The base helper builds the serial number value for this summary, written to the
            // serial sub-entity path.
            newRow["[FENTITY].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);

            // The source bill id, source entry id and related barcode ids travel in
            // underscore-wrapped helper columns next to the bill fields.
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
            // The column names must match the keys used in SetSubmitRowValue, or the row indexer
            // throws ArgumentException. Untyped columns default to string. FRealQty is the only
            // column this table adds over the in-stock-to-return mode.
            DataTable dt = new DataTable();
            dt.Columns.AddRange(new DataColumn[] {
                new DataColumn("FDate", typeof(DateTime)),
                new DataColumn("[FENTITY].FMaterialId.FNumber"),
                new DataColumn("[FENTITY].FStockId.FNumber"),
                new DataColumn("[FENTITY].FStockLocId.{stockLoc}.FNumber"),
                new DataColumn("[FENTITY].FMustQty",typeof(decimal)),
                new DataColumn("[FENTITY].FRealQty",typeof(decimal)),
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
            // The base initialization runs first, and the head defaults are set after it.
            base.BillDataInitialization(billData);
            // The head date defaults to today with the time cut to midnight.
            SetScanHeadValue(billData.TranId, Input.date.ToString(), DateTime.Now.Date);
            var orgs = GetUserCloudOrgs(billData.TranId);
            // With an empty organization list, the org head fields are left for the user to fill
            // through the lookup.
            if (orgs.Count > 0)
            {
                // The first organization in the returned list is the default. The rest are
                // available only through the lookup.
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
                // Marked inbound, since this mode produces an in-stock bill.
                OpType = BarOpType.入库;
                // Must equal the rule id inside the parentheses of Key.
                RuleId = "PRD_MORPT2INSTOCK";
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
                    // A new list is returned on each access, so edits to a returned list do not
                    // persist.
                    return
                    [
                        
                        new PdaColumn
                        {
                            // Selecting from the organization lookup maps FID, FNumber and FName
                            // onto OrgId, OrgNumber and OrgName in the scan head, the same fields
                            // BillDataInitialization sets.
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

            public List<PdaColumn> Barcode
            {
                get
                {
                    // The grid has seven columns. The first is hidden and holds the barcode's
                    // internal id. Only scanQty is editable, and it is bound to
                    // BarcodeList.ScanQty.
                    return
                    [
                        //用于保存条形码对象
                        new PdaColumn
                        {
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
                    // These keys form the first part of Key, and the titles are looked up as
                    // localized text.
                    return new PdaBillLink
                    {
                        SourceKey = "PRD_MORPT",
                        SourceTitle = L.Text["生产汇报单"],
                        DestKey = "PRD_INSTOCK",
                        DestTitle = L.Text["生产入库单"],
                        Rob = 1
                    };
                }
            }

            /// <summary>
            /// There is no setter, initializer or constructor assignment, so this property is null.
            /// </summary>
            public List<PdaColumn> BillDetail { get; }
        }
    }
}
