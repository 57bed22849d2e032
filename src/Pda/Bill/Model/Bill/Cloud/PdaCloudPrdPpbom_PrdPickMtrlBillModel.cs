/*
 * Maps PDA scan data onto rows for a push-down from a cloud production material list (PRD_PPBOM)
 * to a production pick-material bill (PRD_PickMtrl) under the conversion rule
 * PRD_PPBOM2PICKMTRL_NORMAL. BillDataInitialization seeds the scan head with today's date and the
 * user's first cloud organization. CreateSubmitTable defines the submit columns, and
 * SetSubmitRowValue fills one row per summary entry using the same column keys, so the two lists
 * must stay in step. The nested BillSchema describes the head fields, barcode columns and bill
 * link shown on the device, and BillParams marks the operation as outbound.
 */
using Furion.Localization;
using Mapster;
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
    /// 云星空生产用料清单下推生产领料单
    /// </summary>
    public class PdaCloudPrdPpbom_PrdPickMtrlBillModel : PdaCloudBillModelBase
    {


        /// <summary>
        /// Config joins the private nested BillSchema and BillParams below; because the property
        /// has a setter, a caller can swap in a different configuration after construction.
        /// </summary>
        public override PdaBillModelConfig Config { get; set; } = new PdaBillModelConfig
        {
            BillSchema = new BillSchema(),
            BillParams = new BillParams()
        };



        /// <summary>
        /// 生产领料类构造方法
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <param name="k3CloudInterface"></param>
        public PdaCloudPrdPpbom_PrdPickMtrlBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
        {
        }

        /// <summary>
        /// 单据标识
        /// </summary>

        public override string Key => "PRD_PPBOM_PRD_PickMtrl(PRD_PPBOM2PICKMTRL_NORMAL)";

        /// <summary>
        /// 配置云星空单据行数据
        /// </summary>
        /// <param name="billData"></param>
        /// <param name="newRow"></param>
        /// <param name="scanHead"></param>
        /// <param name="summaryInfo"></param>
        public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
        {
            // A DataRow rejects a plain null, so a missing head date is stored as DBNull in the
            // typed DateTime column.
            newRow["FDate"] = scanHead.Date ?? (object)DBNull.Value;
            // PickerNumber is the head value written by the PickerNumber mapping of the pickerName
            // lookup in BillSchema; if no picker was chosen the row gets an empty string, not
            // null.
            newRow["FPickerId.FNumber"] = scanHead["PickerNumber"]?.ToString() ?? "";
            // Keys without the [FENTITY] prefix take head values and repeat on every row, while
            // prefixed keys come from the current summary entry; each key must match a column name
            // in CreateSubmitTable exactly, or the assignment throws.
            newRow["[FENTITY].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;
            newRow["[FENTITY].FStockId.FNumber"] = summaryInfo.Values.StockNumber;
            // The braced segment is part of the column name and must be copied verbatim, as
            // written in CreateSubmitTable.
            newRow["[FENTITY].FStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
            // Requested and actual quantity are both the scanned total, so a summary with ScanQty
            // 25 writes 25 to FAppQty and 25 to FActualQty.
            newRow["[FENTITY].FAppQty"] = summaryInfo.ScanQty;
            newRow["[FENTITY].FActualQty"] = summaryInfo.ScanQty;
            newRow["[FENTITY].FLot.FNumber"] = summaryInfo.Values.BatchNo;
            // Production and expiry dates are optional per summary entry and fall back to DBNull
            // like the head date.
            newRow["[FENTITY].FProduceDate"] = summaryInfo.Values.ProduceDate ?? (object)DBNull.Value;
            newRow["[FENTITY].FExpiryDate"] = summaryInfo.Values.ExpiryDate ?? (object)DBNull.Value;
            newRow["[FENTITY].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
            // Serial numbers come from the base helper GetToCloudSerialNo, built from the same
            // summary entry.
            newRow["[FENTITY].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);
            // The source bill id and entry id of the summary entry are passed on so the row can be
            // tied to its line in the production material list.
            newRow["[FENTITY]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
            newRow["[FENTITY]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;
            // GetRelateBarcodeIds supplies the ids of the barcodes that were summed into this
            // entry.
            newRow["[FENTITY]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
        }

        /// <summary>
        /// 构建单据数据结构
        /// </summary>
        /// <returns></returns>
        public override DataTable CreateSubmitTable()
        {
            // Columns without a type argument default to string; only the dates are DateTime and
            // the two quantities decimal, so values written to those columns must convert to those
            // types.
            var dt = new DataTable();
            dt.Columns.AddRange(new[]
            {
                new DataColumn("FDate", typeof(DateTime)),
                new DataColumn("FPickerId.FNumber"),
                new DataColumn("[FENTITY].FMaterialId.FNumber"),
                new DataColumn("[FENTITY].FStockId.FNumber"),
                new DataColumn("[FENTITY].FStockLocId.{stockLoc}.FNumber"),
                new DataColumn("[FENTITY].FAppQty", typeof(decimal)),
                new DataColumn("[FENTITY].FActualQty", typeof(decimal)),
                new DataColumn("[FENTITY].FLot.FNumber"),
                new DataColumn("[FENTITY].FProduceDate", typeof(DateTime)),
                new DataColumn("[FENTITY].FExpiryDate", typeof(DateTime)),
                new DataColumn("[FENTITY].FAuxPropId.{auxProp}.FNumber"),
                new DataColumn("[FENTITY].<FSerialSubEntity>.FSerialNo"),
                new DataColumn("[FENTITY]._SourceBillId_"),
                new DataColumn("[FENTITY]._SourceBillEntryId_"),
                new DataColumn("[FENTITY]._RelateData_"),
            });
            // The table is returned empty; rows are added by the caller and filled through
            // SetSubmitRowValue.
            return dt;
        }

        /// <summary>
        /// 列表单据数据初始化方法（列表进入界面仅加载一次）
        /// </summary>
        /// <param name="billData"></param>
        public override void BillDataInitialization(PdaBillData billData)
        {
            // The base initialization runs first, and the head values below are then set on the
            // same TranId.
            base.BillDataInitialization(billData);
            // 单头数据初始化
            SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
            // Only the first organization returned is applied; with none, the org fields stay
            // unset and the user picks one through the orgName lookup.
            var cloudOrgs = GetUserCloudOrgs(billData.TranId);
            if (cloudOrgs.Count > 0)
            {
                // First relies on the Count check above, since it throws on an empty collection.
                var cloudOrg = cloudOrgs.First();
                // The id, number and name are set together so the three org head values describe
                // the same organization.
                SetScanHeadValue(billData.TranId, "orgId", cloudOrg.OrgId);
                SetScanHeadValue(billData.TranId, "orgNumber", cloudOrg.OrgNumber);
                SetScanHeadValue(billData.TranId, "orgName", cloudOrg.OrgName);
            }

        }

        /// <summary>
        /// 生产领料业务参数
        /// </summary>
        private class BillParams : PdaCloudBillModelParams
        {
            /// <summary>
            /// The parameters are fixed at construction: an outbound operation and the conversion
            /// rule id that also appears in Key.
            /// </summary>
            public BillParams()
            {
                // 出库 marks the bill as outbound, so scanned stock is issued from the warehouse,
                // not received.
                this.OpType = BarOpType.出库;
                this.RuleId = "PRD_PPBOM2PICKMTRL_NORMAL";
            }
        }

        /// <summary>
        /// 生产领料界面模式
        /// </summary>
        private class BillSchema : IPdaBillSchema
        {
            /// <summary>
            /// 单头字段（设置id可映射到ScanHead里的其他数据）
            /// </summary>

            public List<PdaColumn> DestHead => new List<PdaColumn>
            {
                new PdaColumn
                {
                    // DestHead is expression-bodied, so every read builds a new list and calls
                    // L.Text again, and captions follow the current culture; choosing an
                    // organization writes FID, FNumber and FName into OrgId, OrgNumber and
                    // OrgName.
                    Fieldname = "orgName",
                    Caption = L.Text["组织"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    Lookup = new PdaLookup
                    {
                         LookupKey = "ORG_Organizations",
                         LookupDataKey = "ScanHead.OrgName",
                         LookupMappings = new List<PdaLookupMapping>
                         {
                             new PdaLookupMapping("OrgId", "FID"),
                             new PdaLookupMapping ("OrgNumber", "FNumber"),
                             new PdaLookupMapping("OrgName", "FName")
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
                    FieldDataKey="ScanHead.Date"
                },
                new PdaColumn
                {
                    Fieldname = "moBillNo",
                    Caption = L.Text["生产订单编号"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                    FieldDataKey = "ScanHead.MoBillNo"
                },
                new PdaColumn
                {
                    Fieldname = "pickerName",
                    Caption = L.Text["领料人"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    Lookup = new PdaLookup
                    {
                        LookupKey = "BD_NEWSTAFF",
                        LookupDataKey = "ScanHead.PickerName",
                        LookupMappings = new List<PdaLookupMapping>
                        {
                             new PdaLookupMapping("PickerId", "FID"),
                             new PdaLookupMapping("PickerNumber","FNumber"),
                             new PdaLookupMapping("PickerName", "FName"),
                             new PdaLookupMapping("PickerStaffNumber", "FStaffNumber")
                        }
                    }
                }
            };

            /// <summary>
            /// 条码字段（设置id可映射到DetailRow里的其他数据,ScanQty默认为1,Memo表示明细备注可不映射数据）
            /// </summary>

            public List<PdaColumn> Barcode => new List<PdaColumn>
            {
                new PdaColumn
                {
                    // The id column is hidden and read-only; among the barcode columns only
                    // scanQty can be edited, bound to BarcodeList.ScanQty, while qty shows the
                    // barcode's own quantity for comparison.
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
                    Lookup = null,
                },
                new PdaColumn
                {
                    Fieldname = "materialNumber",
                    Caption = L.Text["物料代码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                },
                new PdaColumn
                {
                    Fieldname = "materialName",
                    Caption = L.Text["物料名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                },
                new PdaColumn
                {
                    Fieldname = "stockName",
                    Caption = L.Text["仓库名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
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
                    Lookup = null,
                }

            };

            /// <summary>
            /// 单据关联配置（由来单单据到目标单据）
            /// SourceKey 来源单据键
            /// SourceTitle 来源单据标题
            /// DestKey 目标单据键
            /// DestTitle 目标单据标题
            /// Rob 红蓝字标识
            /// </summary>

            public PdaBillLink BillLink => new PdaBillLink
            {
                SourceKey = "PRD_PPBOM",
                SourceTitle = L.Text["生产用料清单"],
                DestKey = "PRD_PickMtrl",
                DestTitle = L.Text["生产领料单"],
                Rob = 1
            };

            public List<PdaColumn> BillDetail { get; }
        }
    }
}
