/*
 * Defines a cloud PDA bill model that turns transfer-application scans into direct-transfer submit
 * rows, each with a source and a destination stock. BeforeScanBarcode rejects a barcode before it
 * is accepted if it has no stock, if no destination stock is chosen, or if its stock and location
 * both equal that destination. BillParams adds the Dc* destination fields to the summary bill. The
 * barcode schema fills them through the dcStockName lookup, and SetSubmitRowValue then writes them
 * as FDestStockId and FDestStockLocId. CreateSubmitTable and SetSubmitRowValue must use the same
 * column names, and BillDataInitialization gives the scan head today's date and the user's first
 * cloud organisation.
 */
using System.Data;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud;

/// <summary>
/// 金蝶云星空PDA单头为：StkTransferApply（调拨申请 * 直接调拨单）
/// </summary>
public class PdaCloudStkTransferApply_StkTransferDirectBillModel : PdaCloudBillModelBase
{
    /// <summary>
    /// Created once per model instance, pairing this file's private BillSchema and BillParams.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };

    public PdaCloudStkTransferApply_StkTransferDirectBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
    {
    }

    /// <summary>
    /// PDA协同ID
    /// </summary>
    public override string Key => "STK_TRANSFERAPPLY_STK_TransferDirect(StkTransferApply-StkTransferDirect)";

    /// <summary>
    /// Unlike outbound models, this writes no note or picker header; FDate is the only header
    /// field. Every key must exist in CreateSubmitTable, or DataRow throws ArgumentException.
    /// </summary>
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
    {
        // DataRow cells need DBNull rather than null for a missing value, so an unset date leaves
        // FDate empty.
        newRow["FDate"] = scanHead.Date ?? (object)DBNull.Value;
        newRow["[FBillEntry].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;
        // The source stock and location come from the barcode's own Stock* values, the destination
        // from the Dc* values that BillParams adds to the summary.
        newRow["[FBillEntry].FSrcStockId.FNumber"] = summaryInfo.Values.StockNumber;
        newRow["[FBillEntry].FSrcStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
        newRow["[FBillEntry].FDestStockId.FNumber"] = summaryInfo.Values.DcStockNumber;
        newRow["[FBillEntry].FDestStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.DcStockLocId;
        // Uses the summarised scanned quantity, stored in a decimal column.
        newRow["[FBillEntry].FQty"] = summaryInfo.ScanQty;
        newRow["[FBillEntry].FLot.FNumber"] = summaryInfo.Values.BatchNo;
        newRow["[FBillEntry].FProduceDate"] = summaryInfo.Values.ProduceDate ?? (object)DBNull.Value;
        newRow["[FBillEntry].FExpiryDate"] = summaryInfo.Values.ExpiryDate ?? (object)DBNull.Value;
        newRow["[FBillEntry].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
        // Serial numbers and related barcode ids come from base-class helpers working on the same
        // summary entry.
        newRow["[FBillEntry].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);
        newRow["[FBillEntry]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
        newRow["[FBillEntry]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;
        newRow["[FBillEntry]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
    }

    /// <summary>
    /// FDate is the only header column and all others carry the [FBillEntry] prefix. Only FDate,
    /// FQty, FProduceDate and FExpiryDate are typed; the rest default to string.
    /// </summary>
    public override DataTable CreateSubmitTable()
    {
        var table = new DataTable();
        table.Columns.AddRange(new DataColumn[]
        {
            new("FDate", typeof(DateTime)), new("[FBillEntry].FMaterialId.FNumber"),
            new("[FBillEntry].FSrcStockId.FNumber"), new("[FBillEntry].FSrcStockLocId.{stockLoc}.FNumber"),
            new("[FBillEntry].FDestStockId.FNumber"), new("[FBillEntry].FDestStockLocId.{stockLoc}.FNumber"),
            new("[FBillEntry].FQty", typeof(decimal)), new("[FBillEntry].FLot.FNumber"), new("[FBillEntry].FProduceDate", typeof(DateTime)),
            new("[FBillEntry].FExpiryDate", typeof(DateTime)), new("[FBillEntry].FAuxPropId.{auxProp}.FNumber"),
            new("[FBillEntry].<FSerialSubEntity>.FSerialNo"), new("[FBillEntry]._SourceBillId_"), new("[FBillEntry]._SourceBillEntryId_"),
            new("[FBillEntry]._RelateData_")
        });

        return table;
    }

    /// <summary>
    /// 单据初始化
    /// </summary>
    /// <param name="billData"></param>
    public override void BillDataInitialization(PdaBillData billData)
    {
        // Base initialisation runs first, and the date and organisation defaults are applied after
        // it.
        base.BillDataInitialization(billData);

        // 设置默认日期为今天
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);

        var cloudOrgs = GetUserCloudOrgs(billData.TranId);
        // With no organisations the org fields stay as they are; with several, only the first in
        // the returned order is used. Only the org fields are set here, not the OutOrg ones.
        if (cloudOrgs.Count > 0)
        {
            var firstOrg = cloudOrgs.First();
            SetScanHeadValue(billData.TranId, "orgId", firstOrg.OrgId);
            SetScanHeadValue(billData.TranId, "orgNumber", firstOrg.OrgNumber);
            SetScanHeadValue(billData.TranId, "orgName", firstOrg.OrgName);
        }
    }

    /// <summary>
    /// Base checks run first. The barcode is then refused with a friendly exception, before it
    /// joins the bill, by the first failing check in the order shown.
    /// </summary>
    public override void BeforeScanBarcode(long tranId, BarBarcode barcode, PdaScanHead scanHead, List<PdaScanDetail> scanDetails, PdaBillStockInfo stockInfo, List<PdaBarcode> barcodeList)
    {
        base.BeforeScanBarcode(tranId, barcode, scanHead, scanDetails, stockInfo, barcodeList);

        // An empty stock id or the literal "0" both count as no stock.
        if (string.IsNullOrEmpty(barcode.StockId) || barcode.StockId == "0")
        {
            throw Oops.Bah(L.Text["[{0}]条码没有仓库信息!", barcode.Barcode]);
        }
        // The scan cannot go on until stockInfo holds a stock, which the message treats as the
        // destination stock.
        if (string.IsNullOrEmpty(stockInfo.StockId))
        {
            throw Oops.Bah(L.Text["请先选择调入仓库!"]);
        }
        // A transfer is refused only when both stock and location match. Stock 101 at location 5
        // against 101 at 6 passes, while 101 at 5 against 101 at 5 throws. Two null location ids
        // also compare equal.
        if (barcode.StockId == stockInfo.StockId && barcode.StockLocId == stockInfo.StockLocId)
        {
            throw Oops.Bah(L.Text["[{0}]条码仓库不能和调入仓库一致!", barcode.Barcode]);
        }
    }

    #region Definition
    /// <summary>
    /// 单据参数
    /// </summary>
    private class BillParams : PdaCloudBillModelParams
    {
        public BillParams()
        {
            // Move is the operation type, and FirstStockType.Select is set alongside it.
            OpType = BarOpType.Move;
            FirstStockType = FirstStockType.Select;
            // Matches the text in parentheses at the end of Key.
            RuleId = "StkTransferApply-StkTransferDirect";
            // These names match the lookup mappings of the dcStockName barcode column.
            // DcStockNumber and DcStockLocId are the values that SetSubmitRowValue reads for the
            // destination.
            SummaryBillFields.AddRange(new List<PdaSummaryBillField>
            {
                // 添加标准单据没有的字段到汇总单
                new PdaSummaryBillField { FieldName = "DcStockId" },
                new PdaSummaryBillField { FieldName = "DcStockNumber" },
                new PdaSummaryBillField { FieldName = "DcStockName" },
                new PdaSummaryBillField { FieldName = "DcStockLocId" },
                new PdaSummaryBillField { FieldName = "DcStockLocNumber" },
                new PdaSummaryBillField { FieldName = "DcStockLocName" }
            });
        }
    }
    #endregion

    #region Schema
    /// <summary>
    /// 单据架构
    /// </summary>
    private class BillSchema : IPdaBillSchema
    {
        /// <summary>
        /// Expression-bodied, so each read builds a fresh list, and changes made to a returned list
        /// are not kept.
        /// </summary>
        public List<PdaColumn> DestHead => new()
        {
            new PdaColumn
            {
                // Both organisation columns are read-only. OutOrg* fields are filled from FID,
                // FNumber and FName, and the next column fills Org* from the same lookup columns.
                Fieldname = "outOrgName", Caption = L.Text["调出组织"], Type = "lookup", Readonly = true, IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "ORG_Organizations",
                    LookupDataKey = "ScanHead.OutOrgName",
                    LookupMappings = new List<PdaLookupMapping>
                    {
                        new("OutOrgId", "FID"),
                        new("OutOrgNumber", "FNumber"),
                        new("OutOrgName", "FName")
                    }
                }
            },
            new PdaColumn
            {
                Fieldname = "orgName", Caption = L.Text["调入组织"], Type = "lookup", Readonly = true, IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "ORG_Organizations",
                    LookupDataKey = "ScanHead.OrgName",
                    LookupMappings = new List<PdaLookupMapping>
                    {
                        new("OrgId", "FID"),
                        new("OrgNumber", "FNumber"),
                        new("OrgName", "FName")
                    }
                }
            },
            new PdaColumn { Fieldname = "date", Caption = L.Text["日期"], Type = "date", Readonly = false, IsShow = true, FieldDataKey = "ScanHead.Date" }
        };

        /// <summary>
        /// Two lookups share the BD_StockStockLoc source. One writes the Stock* fields and the
        /// other the Dc* fields, each taking both stock and location from a single pick.
        /// </summary>
        public List<PdaColumn> Barcode => new()
        {
            new PdaColumn { Fieldname = "id", Caption = L.Text["条形码内码"], Type = "string", Readonly = true, IsShow = false },
            new PdaColumn { Fieldname = "barcode", Caption = L.Text["条形码"], Type = "string", Readonly = true, IsShow = true },
            new PdaColumn { Fieldname = "materialNumber", Caption = L.Text["物料代码"], Type = "string", Readonly = true, IsShow = true },
            new PdaColumn { Fieldname = "materialName", Caption = L.Text["物料名称"], Type = "string", Readonly = true, IsShow = true },
            new PdaColumn
            {
                Fieldname = "stockName", Caption = L.Text["调出仓库名称"], Type = "lookup", Readonly = false, IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "BD_StockStockLoc",
                    LookupDataKey = "BarcodeList.StockName",
                    LookupMappings = new List<PdaLookupMapping>
                    {
                        new("StockId", "StockId"),
                        new("StockNumber", "StockNumber"),
                        new("StockName", "StockName"),
                        new("StockLocId", "StockLocId"),
                        new("StockLocNumber", "StockLocNumber"),
                        new("StockLocName", "StockLocName"),
                    }
                }
            },
            new PdaColumn { Fieldname = "stockLocName", Caption = L.Text["调出仓位名称"], Type = "string", Readonly = true, IsShow = true },
            new PdaColumn
            {
                Fieldname = "dcStockName", Caption = L.Text["调入仓库名称"], Type = "lookup", Readonly = false, IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "BD_StockStockLoc",
                    LookupDataKey = "BarcodeList.DcStockName",
                    LookupMappings = new List<PdaLookupMapping>
                    {
                        new("DcStockId", "StockId"),
                        new("DcStockNumber", "StockNumber"),
                        new("DcStockName", "StockName"),
                        new("DcStockLocId", "StockLocId"),
                        new("DcStockLocNumber", "StockLocNumber"),
                        new("DcStockLocName", "StockLocName"),
                    }
                }
            },
            new PdaColumn { Fieldname = "dcStockLocName", Caption = L.Text["调入仓位名称"], Type = "string", Readonly = true, IsShow = true },
            new PdaColumn { Fieldname = "scanQty", Caption = L.Text["数量"], Type = "number", Readonly = false, IsShow = true, FieldDataKey = "BarcodeList.ScanQty" },
            new PdaColumn { Fieldname = "qty", Caption = L.Text["条码数量"], Type = "number", Readonly = true, IsShow = true }
        };

        /// <summary>
        /// SourceKey and DestKey are the two bill keys that Key joins together.
        /// </summary>
        public PdaBillLink BillLink => new()
        {
            SourceKey = "STK_TRANSFERAPPLY",
            SourceTitle = L.Text["调拨申请单"],
            DestKey = "STK_TransferDirect",
            DestTitle = L.Text["直接调拨单"],
            Rob = 1
        };

        public List<PdaColumn> BillDetail { get; }
    }
    #endregion
}
