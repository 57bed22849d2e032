/*
 * Seeds the data the handheld bill tests work on. Each instance writes one JSON file per K3Cloud
 * form from Forms into a fresh temp folder and points K3CloudStore at that folder, and Barcode
 * inserts BarBarcode rows whose material and source bill line up with those forms. Open, Select
 * and Scan are static helpers over the pda endpoints: Open creates the transaction and selects
 * organisation 1 before returning the id. Because DataFolder is set through the type, the most
 * recently constructed PdaData decides which folder is used.
 */
using Kingdee.CDP.WebApi.SDK.Core;
using Xunit;
using Lanvirex.Core.Entity;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;

namespace Lanvirex.Tests.HandheldBills;

/// <summary>K3Cloud rows (two organisations, two stocks, a purchase order, a material list of order MO001, an out-stock apply, an operation plan and report, a transfer-out) and barcodes for the handheld bills.</summary>
public class PdaData
{
    /// <summary>
    /// The model keys pair a source form with a target form and put the conversion rule in
    /// parentheses; they are passed as is to pda/create and to the lookups.
    /// </summary>
    public const string PoInStock = "PUR_PurchaseOrder_STK_InStock(PUR_PurchaseOrder-STK_InStock)";
    public const string PpbomPick = "PRD_PPBOM_PRD_PickMtrl(PRD_PPBOM2PICKMTRL_NORMAL)";
    public const string MoReport = "PRD_MO_PRD_MORPT(PRD_MO2MORPT)";
    public const string ApplyTransfer = "STK_TRANSFERAPPLY_STK_TransferDirect(StkTransferApply-StkTransferDirect)";

    /// <summary>
    /// Each entry becomes a file named after the form. The rows set the limits the tests check
    /// against, such as purchase order 1001 (materials 5001 with 100 open and 5002 with 50 base, 10
    /// joined) and material list 3001 for MO 4001 (15 of 5001 from stock 11).
    /// </summary>
    private static readonly Dictionary<string, string> Forms = new()
    {
        ["ORG_Organizations"] = """{"PkFieldName":"FOrgID","Rows":[{"FOrgID":1,"FNumber":"100","FName":"总公司"},{"FOrgID":2,"FNumber":"200","FName":"分公司"}]}""",
        ["BD_STOCK"] = """{"PkFieldName":"FStockId","Rows":[{"FStockId":11,"FNumber":"CK01","FName":"原料仓"},{"FStockId":12,"FNumber":"CK02","FName":"成品仓"}]}""",
        ["PUR_PurchaseOrder"] = """
            {"Rows":[{"FID":1001,"FBillNo":"CGDD001","FDate":"2024-05-01","FSupplierId":{"FID":31,"FNumber":"GYS01","FName":"供应商甲"},
             "FReceiveOrgId":{"FID":1,"FNumber":"100","FName":"总公司"},"FPOOrderEntry":[
             {"FEntryID":2001,"FMaterialId":{"FID":5001,"FMasterId":5001,"FNumber":"WL001","FName":"螺丝"},"FStockUnitID":{"FID":7},"FBaseUnitId":{"FID":7},"FStockBaseQty":100,"FSTOCKJOINBASEQTY":0},
             {"FEntryID":2002,"FMaterialId":{"FID":5002,"FMasterId":5002,"FNumber":"WL002","FName":"螺母"},"FStockUnitID":{"FID":7},"FBaseUnitId":{"FID":7},"FStockBaseQty":50,"FSTOCKJOINBASEQTY":10}]},
             {"FID":1002,"FBillNo":"CGDD002","FReceiveOrgId":{"FID":1},"FPOOrderEntry":[
             {"FEntryID":2003,"FMaterialId":{"FID":5001,"FMasterId":5001,"FNumber":"WL001"},"FStockUnitID":{"FID":7},"FBaseUnitId":{"FID":7},"FStockBaseQty":20,"FSTOCKJOINBASEQTY":0}]}]}
            """,
        ["PRD_PPBOM"] = """
            {"Rows":[{"FID":3001,"FBillNo":"PPBOM001","FMoBillNo":"MO001","FMoId":4001,"FSupplyOrg":{"FID":1,"FNumber":"100","FName":"总公司"},"FEntity":[
             {"FEntryID":3101,"FMaterialID2":{"FID":5001,"FMasterId":5001,"FNumber":"WL001","FName":"螺丝"},"FUnitID2":{"FID":7},"FBaseUnitID1":{"FID":7},"FBaseMustQty":15,"FStockID":{"FID":11,"FNumber":"CK01","FName":"原料仓"},
              "FBaseSelPickedQty":0,"FBaseGoodReturnQty":0,"FBaseIncDefectReturnQty":0,"FBaseReturnQty":0}]}]}
            """,
        ["STK_TRANSFERAPPLY"] = """
            {"Rows":[{"FID":7001,"FBillNo":"DBSQ001","FStockOrgInId":{"FID":1,"FNumber":"100","FName":"总公司"},"FEntity":[
             {"FEntryID":7101,"FMATERIALID":{"FID":5001,"FMasterId":5001,"FNumber":"WL001","FName":"螺丝"},"FUNITID":{"FID":7},"FBaseUnitID":{"FID":7},
              "FStockInId":{"FID":12,"FNumber":"CK02"},"FBASEQTY":50,"FNOTransOutReBaseQty":0,"FRETransOutBaseQty":0,"FNOTransInLoBaseQty":0}]}]}
            """,
        ["SAL_DELIVERYNOTICE"] = """
            {"Rows":[{"FID":6001,"FBillNo":"FHTZ001","FCustomerID":{"FID":41,"FNumber":"KH01","FName":"客户甲"},"FDeliveryOrgID":{"FID":1,"FNumber":"100","FName":"总公司"},"FEntity":[
             {"FEntryID":6101,"FMaterialID":{"FID":5001,"FMasterId":5001,"FNumber":"WL001","FName":"螺丝"},"FUnitID":{"FID":7},"FBaseUnitID":{"FID":7},"FBaseUnitQty":30,"FBASEJOINOUTQTY":0}]}]}
            """,
        ["PUR_ReceiveBill"] = """
            {"Rows":[{"FID":11001,"FBillNo":"SLD001","FDate":"2024-05-03","FStockOrgId":{"FID":1,"FNumber":"100","FName":"总公司"},"FDetailEntity":[
             {"FEntryID":11101,"FMaterialId":{"FID":5001,"FMasterId":5001,"FNumber":"WL001","FName":"螺丝"},"FStockUnitID":{"FID":7},"FBaseUnitId":{"FID":7},
              "FStockID":{"FID":11,"FNumber":"CK01","FName":"原料仓"},"FReceiveBaseQty":50,"FBaseUnitQty":50,"FStockBaseQty":50,"FSTOCKJOINBASEQTY":0,"FRETURNSTKJNBASTQTY":0}]}]}
            """,
        ["STK_OutStockApply"] = """
            {"Rows":[{"FID":8001,"FBillNo":"CKSQ001","FStockOrgIdEntry":{"FID":1,"FNumber":"100","FName":"总公司"},"FEntity":[
             {"FEntryID":8101,"FMaterialId":{"FID":5001,"FMasterId":5001,"FNumber":"WL001","FName":"螺丝"},"FUnitID":{"FID":7},"FBaseUnitId":{"FID":7},"FBaseQty":15,"FNormalJoinBaseQty":0,"FReturnBaseQty":0},
             {"FEntryID":8102,"FMaterialId":{"FID":5002,"FMasterId":5002,"FNumber":"WL002","FName":"螺母"},"FUnitID":{"FID":7},"FBaseUnitId":{"FID":7},"FBaseQty":9,"FNormalJoinBaseQty":0,"FReturnBaseQty":0}]}]}
            """,
        ["PRD_MO"] = """
            {"Rows":[{"FID":4001,"FBillNo":"MO001","F_asdf_Combo":"1","F_asdf_CheckBox_83g":false,"F_asdf_CheckBox_qtr":false,"FStockInOrgId":{"FID":1,"FNumber":"100","FName":"总公司"},"FTreeEntity":[
             {"FEntryID":4101,"FMaterialId":{"FID":5001,"FMasterId":5001,"FNumber":"WL001","FName":"螺丝"},"FUnitId":{"FID":7},"FBaseUnitId":{"FID":7},
              "FCheckProduct":false,"FBaseUnitQty":100,"FRepQuaSelQty":30,"FBaseRepairQty":0,"FBaseReStkQty":0},
             {"FEntryID":4102,"FMaterialId":{"FID":5002,"FMasterId":5002,"FNumber":"WL002","FName":"螺母"},"FUnitId":{"FID":7},"FBaseUnitId":{"FID":7},
              "FCheckProduct":true,"FBaseUnitQty":40,"FRepQuaSelQty":0,"FBaseRepairQty":0,"FBaseReStkQty":0}]}]}
            """,
        ["SFC_OperationPlanning"] = """
            {"Rows":[{"FID":9001,"FBillNo":"GXJH001","FProOrgId":{"FID":1,"FNumber":"100","FName":"总公司"},"FProductId":{"FID":5001,"FMasterId":5001,"FNumber":"WL001","FName":"螺丝"},
             "FMOUnitId":{"FID":7},"FBaseUnitId":{"FID":7},"FSubEntity":[
             {"FDetailID":9101,"FOperNumber":10,"FOperStatus":"4","FOperCancel":"A","FOperHeadBaseQty":50,"FReportBaseQty":10,"FReTransOutBaseQty":0},
             {"FDetailID":9102,"FOperNumber":20,"FOperStatus":"3","FOperCancel":"A","FOperHeadBaseQty":50,"FReportBaseQty":0,"FReTransOutBaseQty":0}]}]}
            """,
        ["SFC_OperationReport"] = """
            {"Rows":[{"FID":9501,"FBillNo":"GXHB001","FPrdOrgId":{"FID":1,"FNumber":"100","FName":"总公司"},"FEntity":[
             {"FEntryID":9601,"FMaterialId":{"FID":5001,"FMasterId":5001,"FNumber":"WL001","FName":"螺丝"},"FPrdUnitID":{"FID":7},"FBaseUnitID":{"FID":7},
              "FStockId":{"FID":12,"FNumber":"CK02","FName":"成品仓"},"FBaseQuaQty":30,"FBaseStockInQuaSelQty":0,"FBaseFailQty":0,"FBaseStockInFailSelQty":0}]}]}
            """,
        ["STK_TRANSFEROUT"] = """
            {"Rows":[{"FID":12001,"FBillNo":"DBCK001","FStockInOrgID":{"FID":1,"FNumber":"100","FName":"总公司"},"FSTKTRSOUTENTRY":[
             {"FEntryID":12101,"FMaterialID":{"FID":5001,"FMasterId":5001,"FNumber":"WL001","FName":"螺丝"},"FUnitID":{"FID":7},"FBaseUnitID":{"FID":7},
              "FSrcStockID":{"FID":11,"FNumber":"CK01","FName":"原料仓"},"FDestStockID":{"FID":12,"FNumber":"CK02","FName":"成品仓"},"FBaseQty":30,"FBASEJOINQTY":0,"FBaseJoinLossQty":0}]}]}
            """,
    };

    public PdaData(AppFactory app)
    {
        // A GUID in the folder name gives every instance its own folder, so files written by one
        // test are never overwritten by another.
        var folder = Path.Combine(Path.GetTempPath(), $"lanvirex-k3-{Guid.NewGuid():N}");
        Directory.CreateDirectory(folder);
        // The form name plus ".json" is the file name.
        foreach (var (form, json) in Forms) File.WriteAllText(Path.Combine(folder, form + ".json"), json);
        // The folder is set only after every file has been written, so it is never pointed at a
        // half-filled folder.
        K3CloudStore.DataFolder = folder;
        Db = app.Services.GetRequiredService<ISqlSugarClient>();
    }

    public ISqlSugarClient Db { get; }

    /// <summary>A barcode with a unique text; the material and source bill as the K3Cloud rows above.</summary>
    public string Barcode(string material, decimal qty, string sourceBillId = null, string stockId = null, string stockNumber = null)
    {
        // "P8" followed by 10 hex digits from a new GUID, unique for each call.
        var code = "P8" + Guid.NewGuid().ToString("N")[..10];
        // The material number is taken from the two materials in Forms: "5001" gives WL001 and any
        // other id gives WL002. The source form is chosen by the id's prefix: "30" gives
        // PRD_PPBOM, "40" gives PRD_MO, "11" gives PUR_ReceiveBill and anything else gives
        // PUR_PurchaseOrder, so "1001" maps to the purchase order and "11001" to the receive bill.
        // A stock id also marks the barcode as in stock.
        Db.Insertable(new BarBarcode
        {
            Barcode = code, MaterialId = material, MaterialNumber = material == "5001" ? "WL001" : "WL002", Qty = qty,
            SourceBillKey = sourceBillId == null ? null : sourceBillId.StartsWith("30") ? "PRD_PPBOM" : sourceBillId.StartsWith("40") ? "PRD_MO" : sourceBillId.StartsWith("11") ? "PUR_ReceiveBill" : "PUR_PurchaseOrder", SourceBillId = sourceBillId,
            StockId = stockId, StockNumber = stockNumber, IsInStock = stockId != null
        }).ExecuteCommand();
        // Tests get back only the code, and Find loads the row when they need its fields.
        return code;
    }

    public BarBarcode Find(string code) => Db.Queryable<BarBarcode>().First(r => r.Barcode == code);

    /// <summary>Opens a bill of the model and picks organisation 1; returns the transaction id.</summary>
    public static async Task<long> Open(AppFactory app, string key)
    {
        // The key contains parentheses and hyphens, so it is escaped as one query value.
        var created = await app.PostAsync("pda/create?key=" + Uri.EscapeDataString(key));
        Assert.True(created.Ok, created.ToString());
        var tranId = (long)created.Result["tranId"];
        // Organisation id 1 is written into ScanHead.OrgName, which sets the bill's organisation
        // before any source is chosen.
        var org = await Select(app, key, tranId, "ORG_Organizations", "1", "ScanHead.OrgName");
        Assert.True(org.Ok, org.ToString());
        return tranId;
    }

    /// <summary>
    /// lookupDataKey names the field the chosen value is written to, such as "SourceInfo" or
    /// "ScanHead.OrgName".
    /// </summary>
    public static Task<Envelope> Select(AppFactory app, string key, long tranId, string lookupKey, string valueKey, string lookupDataKey) =>
        app.PostAsync("pda/selectLookupData", new { tranId, key, lookupKey, valueKey, lookupDataKey });

    /// <summary>
    /// Unlike Select, a scan carries only the transaction id and the code, not the model key.
    /// </summary>
    public static Task<Envelope> Scan(AppFactory app, long tranId, string barcode) => app.PostAsync("pda/scanBarcode", new { tranId, barcode });

    /// <summary>Scan quantity per detail title, e.g. "[WL001]螺丝" -> 30.</summary>
    public static Dictionary<string, decimal> Details(Envelope show) =>
        show.Result["destData"]["details"].AsArray().ToDictionary(r => (string)r["title"], r => (decimal)r["scanQty"]);
}
