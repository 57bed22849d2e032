/*
 * Builds the submission for a step-wise transfer-in bill that is pushed from a transfer-out bill.
 * SetSubmitRowValue writes each summary entry into FSTKTRSINENTRY columns and adds the source bill
 * and entry identifiers that tie the line to the transfer-out. CreateSubmitTable must declare
 * every one of those column names. BillParams sets the operation type to inbound and the rule
 * STK_TRANSFEROUT-STK_TRANSFERIN, which BillLink and the model Key repeat. Unlike the transfer-out
 * model, it submits no organization or transfer-type columns.
 */
using System.Data;
using System.Dynamic;
using Furion.Localization;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud;

public class
    PdaCloudStkTransferOut_StkTransferInBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface)
    : PdaCloudBillModelBase(serviceProvider, k3CloudInterface)
{
    /// <summary>
    /// The part in parentheses matches BillParams.RuleId, and the first part joins the source and
    /// destination keys of BillLink.
    /// </summary>
    public override string Key => "STK_TRANSFEROUT_STK_TRANSFERIN(STK_TRANSFEROUT-STK_TRANSFERIN)";

    public override PdaBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };

    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead,
        PdaSummaryInfo summaryInfo)
    {
        // A DataRow does not accept null for a typed column, so a missing date is written as
        // DBNull.Value.
        newRow["FDate"] = scanHead.Date ?? (object)DBNull.Value;
        //FSTKTRSINENTRY 分录表体
        newRow["[FSTKTRSINENTRY].FMaterialID.FNumber"] = summaryInfo.Values.MaterialNumber;
        // Here the scanned stock is the destination stock, because goods arrive into it on a
        // transfer-in.
        newRow["[FSTKTRSINENTRY].FDestStockID.FNumber"] = summaryInfo.Values.StockNumber;
        newRow["[FSTKTRSINENTRY].FDestStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
        // The quantity comes from the summary's ScanQty, so a quantity edited in the grid is what
        // gets submitted.
        newRow["[FSTKTRSINENTRY].FQty"] = summaryInfo.ScanQty;
        newRow["[FSTKTRSINENTRY].FLOT.FNumber"] = summaryInfo.Values.BatchNo;
        newRow["[FSTKTRSINENTRY].FProduceDate"] = summaryInfo.Values.ProduceDate ?? (object)DBNull.Value;
        newRow["[FSTKTRSINENTRY].FEXPIRYDATE"] = summaryInfo.Values.ExpiryDate ?? (object)DBNull.Value;
        newRow["[FSTKTRSINENTRY].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
        //FSerialSubEntity 序列号子件
        newRow["[FSTKTRSINENTRY].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);
        //FSTKTRSINENTRY 分录表体 源单关联信息
        newRow["[FSTKTRSINENTRY]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
        // The source bill identifier and source entry identifier are written together; they pair
        // the new line with one line of the transfer-out bill.
        newRow["[FSTKTRSINENTRY]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;
        //附加单据关联条码数据,用于条码回写条码绑定的单据信息
        newRow["[FSTKTRSINENTRY]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
    }

    /// <summary>
    /// Each column name here must match an assignment in SetSubmitRowValue, or indexing the row by
    /// that name throws.
    /// </summary>
    public override DataTable CreateSubmitTable()
    {
        //这里为了收集相关的信息首先需要构建一个空的DataTable
        var table = new DataTable();
        table.Columns.AddRange([
            new DataColumn("FDate", typeof(DateTime)),
            new DataColumn("[FSTKTRSINENTRY].FMaterialID.FNumber"),
            new DataColumn("[FSTKTRSINENTRY].FDestStockID.FNumber"),
            new DataColumn("[FSTKTRSINENTRY].FDestStockLocId.{stockLoc}.FNumber"),
            new DataColumn("[FSTKTRSINENTRY].FQty", typeof(decimal)),
            new DataColumn("[FSTKTRSINENTRY].FLOT.FNumber"),
            new DataColumn("[FSTKTRSINENTRY].FProduceDate", typeof(DateTime)),
            new DataColumn("[FSTKTRSINENTRY].FEXPIRYDATE", typeof(DateTime)),
            new DataColumn("[FSTKTRSINENTRY].FAuxPropId.{auxProp}.FNumber"),
            new DataColumn("[FSTKTRSINENTRY].<FSerialSubEntity>.FSerialNo"),
            new DataColumn("[FSTKTRSINENTRY]._SourceBillId_"),
            new DataColumn("[FSTKTRSINENTRY]._SourceBillEntryId_"),
            new DataColumn("[FSTKTRSINENTRY]._RelateData_"),
        ]);
        return table;
    }

    /// <summary>
    /// Unlike the transfer-out model, no TransferBizType default is set, because this bill has no
    /// such field.
    /// </summary>
    public override void BillDataInitialization(PdaBillData billData)
    {
        base.BillDataInitialization(billData);
        // DateTime.Now.Date keeps only the date, so the default has midnight as its time.
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
        // 获取用户的默认组织值
        var orgs = GetUserCloudOrgs(billData.TranId);
        // When the user has no organizations, the read-only organization field stays empty and
        // cannot be picked on screen.
        if (orgs.Count > 0)
        {
            // 获取第一个组织作为默认值
            var firstOrg = orgs.First();
            SetScanHeadValue(billData.TranId, "orgId", firstOrg.OrgId);
            SetScanHeadValue(billData.TranId, "orgNumber", firstOrg.OrgNumber);
            SetScanHeadValue(billData.TranId, "orgName", firstOrg.OrgName);
        }
    }

    /// <summary>
    /// Sets the operation type to inbound and gives the conversion rule linking the transfer-out
    /// bill to this bill.
    /// </summary>
    private class BillParams : PdaCloudBillModelParams
    {
        public BillParams()
        {
            OpType = BarOpType.入库;
            RuleId = "STK_TRANSFEROUT-STK_TRANSFERIN";
        }
    }

    private class BillSchema : IPdaBillSchema
    {
        public List<PdaColumn> DestHead => new()
        {
            new PdaColumn
            {
                // Captioned as the in-organization but mapped to the OrgId, OrgNumber and OrgName
                // keys, which the initialization fills. It is read-only, so only that default can
                // fill it.
                Fieldname = "orgName",
                Caption = L.Text["调入组织"],
                Type = "lookup",
                Readonly = true,
                IsShow = true,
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
            new PdaColumn
            {
                Fieldname = "date", Caption = L.Text["日期"], Type = "date", Readonly = false, IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanHead.Date"
            }
        };

        /// <summary>
        /// The same barcode grid as the transfer-out model, where only scanQty can be edited.
        /// </summary>
        public List<PdaColumn> Barcode => new()
        {
            new PdaColumn { Fieldname = "id", Caption = L.Text["条形码内码"], Type = "string", Readonly = true, IsShow = false, Lookup = null },
            new PdaColumn
            {
                Fieldname = "barcode", Caption = L.Text["条形码"], Type = "string", Readonly = true, IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "materialNumber", Caption = L.Text["物料代码"], Type = "string", Readonly = true, IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "materialName", Caption = L.Text["物料名称"], Type = "string", Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "stockName", Caption = L.Text["仓库名称"], Type = "string", Readonly = true, IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "scanQty", Caption = L.Text["数量"], Type = "number", Readonly = false, IsShow = true,
                Lookup = null,
                FieldDataKey = "BarcodeList.ScanQty"
            },
            new PdaColumn
            {
                Fieldname = "qty", Caption = L.Text["条码数量"], Type = "number", Readonly = true, IsShow = true,
                Lookup = null
            }
        };

        /// <summary>
        /// SourceKey is the transfer-out bill and DestKey this bill, matching the rule set in
        /// BillParams.
        /// </summary>
        public PdaBillLink BillLink => new PdaBillLink
        {
            SourceKey = "STK_TRANSFEROUT",
            SourceTitle = L.Text["分步式调出单"],
            DestKey = "STK_TRANSFERIN",
            DestTitle = L.Text["分步式调入单"],
            Rob = 1
        };

        /// <summary>
        /// Has no setter or initializer, so it always returns null.
        /// </summary>
        public List<PdaColumn>? BillDetail { get; }
    }
}
