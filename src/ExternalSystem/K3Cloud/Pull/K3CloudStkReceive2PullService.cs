/*
 * Maps approved purchase-receipt bills from the external system into local StkReceive headers and
 * StkReceiveEntry lines, overriding the hooks of the inherited receive pull service. The header is
 * linked to the StkInNotice whose EsBillNo equals the first row's FSrcBillNo, copying its
 * SalOrderNo and asking StkInNoticeService to refresh that notice's status. Each line is linked to
 * the notice entry for its material. Barcode records read over a second database connection may
 * then replace the line's warehouse area and location.
 */
using Admin.NET.Core;
using Furion;
using Furion.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Scan.Proj.Dto;
using Lanvirex.Core.Entity;
using SqlSugar;
using System.Linq;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;
/// <summary>
/// 金蝶云星空采购收料单同步
/// </summary>
[Injection(Named = "K3Cloud:StkReceivePull")]
public class K3CloudStkReceive2PullService : K3CloudStkReceivePullService
{
    public K3CloudStkReceive2PullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }
    protected override Task<StkReceiveEntry> GetExistLocalDetailObject(IList<StkReceiveEntry> localDetailObjects, Dictionary<string, dynamic> esBillRow)
    {
        // Stored lines are matched on EsEntryId with a null FEntryID treated as empty; the first
        // match wins.
        return Task.FromResult(localDetailObjects.FirstOrDefault(u => u.EsEntryId == (esBillRow["FEntryID"]?.ToString() ?? "")));
    }
    protected override string GetEsObjectBillNoField()
    {
        return "FBillNo";
    }

    protected override string GetLocalObjectBillNoField()
    {
        return "EsBillNo";
    }
    protected override string GetQueryBillNoField(EsSyncPullSetting pullSetting)
    {
        return "FBillNo";
    }
    protected override List<string> GetQueryTimeFields(EsSyncPullSetting pullSetting)
    {
        return new List<string> { "FApproveDate" };
    }

    protected override string GetBillTypeNumber(Dictionary<string, dynamic> esBillRow)
    {
        // The bill type code is fixed for every row, independent of esBillRow.
        return "CGSH";
    }
    protected override List<string> GetQueryFieldKeys(EsSyncPullSetting pullSetting)
    {
        // FActReceiveQty is aliased to FQty, so the line quantity is the actually received
        // quantity; FBillNo is also exposed as SourceBillNo.
        return new List<string> { "FID AS FID", "FBillNo", "FCreateDate", "FMaterialId", "FStockOrgId.FNumber AS FStockOrgIdNumber", "FMaterialId.FNumber AS FMaterialIdNumber", "FLot.FNumber AS FLot_TEXT", "FStockId", "FStockLocId", "FUnitID.FNumber AS FUnitIDNumber", "FOwnerId.FNumber AS FOwnerIdNumber", "FProduceDate", "FExpiryDate", "FDetailEntity_FEntryID AS FEntryId", "FBillNo AS SourceBillNo", "FDetailEntity_FSeq AS FEntrySeq", "FActReceiveQty AS FQty", "FActReceiveQty AS FQty", "FSrcBillNo", "FStockOrgId.FNumber AS FStockOrgIdNumber", "FSupplierId.FNumber AS FSupplierIdNumber" };
    }
    protected override void BeforeEsQuery(EsSyncPullSetting pullSetting, QueryBillParam queryBillParam)
    {
        base.BeforeEsQuery(pullSetting, queryBillParam);
        AddOrgQueryBillParam(pullSetting, queryBillParam, "FStockOrgId.FNumber");
        // Only rows whose document status equals C are requested, on top of the base filters and
        // the organization filter.
        queryBillParam.Filters.Add(new QueryFilter("FDocumentStatus", QueryType.Equals, "C"));
    }
    protected override async Task OnLocalObjectMapped(StkReceive localObject, List<Dictionary<string, dynamic>> esBillRows, bool isAdd)
    {
        var esBillRow = esBillRows[0];
        // An unresolved warehouse becomes 0 while SupplierId stays null; customer and department
        // are cleared on every sync.
        localObject.WarehouseId = (await GetLocalObjectOrPull<BdWarehouse>(EsType, nameof(BdWarehouse), esBillRow["FStockOrgIdNumber"]?.ToString() ?? ""))?.Id ?? 0;
        localObject.CustomerId = null;
        localObject.DepartmentId = null;
        localObject.SupplierId = (await GetLocalObjectOrPull<BdSupplier>(EsType, nameof(BdSupplier), esBillRow["FSupplierIdNumber"]?.ToString() ?? ""))?.Id;
        localObject.Date = Convert.ToDateTime(esBillRow["FCreateDate"]).Date;
        localObject.EsBillNo = esBillRow["FBillNo"]?.ToString() ?? "";
        localObject.EsId = esBillRow["FID"]?.ToString() ?? "";
        // Base mapping runs before the notice lookup, so the SalOrderNo set below overrides any
        // value the base assigns.
        await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);
        string srcBillNo = esBillRow["FSrcBillNo"]?.ToString() ?? "";
        // The notice is found by the first line's source bill number, as the lines find their
        // notice entries.
        var stkInNotice = Rep.Change<StkInNotice>().GetFirst(f => f.EsBillNo == srcBillNo);
        // When no notice carries that bill number, SalOrderNo is left as it is and no status
        // refresh happens.
        if (stkInNotice != null)
        {
            localObject.SalOrderNo = stkInNotice.SalOrderNo;
            App.GetService<StkInNoticeService>().RefreshStatus(new List<long> { stkInNotice.Id });
        }
    }

    protected override async Task OnLocalDetailObjectMapped(StkReceiveEntry localDetailObject, Dictionary<string, dynamic> esBillRow)
    {
        localDetailObject.Seq = Convert.ToInt32(esBillRow["FEntrySeq"]);
        localDetailObject.EsEntryId = esBillRow["FEntryID"]?.ToString() ?? "";
        localDetailObject.MaterialId = (await GetLocalObjectOrPull<BdMaterial>(EsType, nameof(BdMaterial), esBillRow["FMaterialIdNumber"]?.ToString() ?? ""))?.Id ?? 0;
        localDetailObject.BatchNo = esBillRow["FLot_TEXT"]?.ToString() ?? "";
        // A null date stays null; any other value is parsed, and text that is not a date makes
        // Convert throw.
        localDetailObject.ProduceDate = esBillRow["FProduceDate"] == null ? null : Convert.ToDateTime(esBillRow["FProduceDate"]?.ToString() ?? "");
        localDetailObject.ExpiryDate = esBillRow["FExpiryDate"] == null ? null : Convert.ToDateTime(esBillRow["FExpiryDate"]?.ToString() ?? "");
        localDetailObject.UnitId = (await GetLocalObjectOrPull<BdUnit>(EsType, nameof(BdUnit), esBillRow["FUnitIDNumber"]?.ToString() ?? ""))?.Id ?? 0;
        localDetailObject.Qty = Convert.ToDecimal(esBillRow["FQty"]);
        localDetailObject.OwnerId = (await GetLocalObjectOrPull<BdOwner>(EsType, nameof(BdOwner), esBillRow["FOwnerIdNumber"]?.ToString() ?? ""))?.Id ?? 0;
        // Area falls back to 0 here and is only a default that the barcode records below may
        // replace.
        localDetailObject.WhAreaId = (await GetLocalObjectOrPull<BdWhArea>(EsType, nameof(BdWhArea), esBillRow["FStockID"]?.ToString() ?? ""))?.Id ?? 0;
        // The default location is whichever BdWhLoc row comes first, with no filter; barcode data
        // below may replace it.
        localDetailObject.WhLocId = Rep.Change<BdWhLoc>().GetFirst(f => true).Id;
        string srcBillNo = esBillRow["FSrcBillNo"]?.ToString() ?? "";
        // Batch stays nullable here and becomes an empty string only when passed as a SQL
        // parameter.
        string batchNo = esBillRow["FLot_TEXT"]?.ToString();
        string materialNumber = esBillRow["FMaterialIdNumber"]?.ToString() ?? "";
        // Takes the first notice entry whose notice EsBillNo equals this line's FSrcBillNo and
        // whose material EsNumber equals this line's material number, so every line of one
        // material links to the same entry.
        var entry = Rep.Change<StkInNoticeEntry>().AsQueryable().LeftJoin<StkInNotice>((a, b) => a.Id == b.Id)
                .LeftJoin<BdMaterial>((a, b, c) => c.Id == a.MaterialId).Where((a, b, c) => b.EsBillNo == srcBillNo && materialNumber == c.EsNumber).First();
        if (entry != null)
        {
            localDetailObject.SrcBillEntryId = entry.EntryId;
            localDetailObject.SrcBillEntrySeq = entry.Seq;
            localDetailObject.SrcBillId = entry.Id;
        }
        // Barcode records are read through a separate tenant connection chosen by a fixed
        // configuration id.
        var db = App.GetService<ISqlSugarClient>(ServiceProvider).AsTenant()
                    .GetConnectionScope("1300000000003");
        // Reads at most 20 barcode records for this receipt bill number, batch and material, with
        // values bound as parameters. The area number is the stock number with -100 appended. The
        // location number is a fixed code for one specific WareInID, and otherwise it is the
        // joined location number.
        var billInfos = db.SqlQueryable<ProjSyncBillInfo>(@"
             SELECT 0 AS BillType,
             t4.OrderNO,                                     --采购订单单据编号
             t4.MaterialID,                                  --物料编码
             t4.BOXID,                                       -- 箱码
             t4.ReceiveQty,                                  -- 数量
             t4.PrintDate,                                   -- 打印日期
             t4.Mark,
             t4.Printer,                                     -- 打印人
             t4.PrintQty,                                    --打印数量
             t4.PrintType,                                   -- 打印类型
             t4.RowNo,                                       --行号
             t4.BarCode,                                     --条码
             t4.Forbidden,                                   --是否作废
             t4.SourBarCode,                                 --来源条码
             t4.MaclSLBillNo,                                -- 收料单单据编号
             t4.CloudSLBillNo,                               -- KC7单号
             t4.WareInID,                                    -- 库区IDA
             CONCAT(t5.FNUMBER, NULL, '-100') AS WareNumber, --库区编码
             t4.StockInID,                                   --库位ID
             CASE 
              WHEN t4.WareInID = '173405' THEN '2D1-100'
              ELSE t6.FNUMBER
               END AS stknumber,                        --库位编码
             t4.BatchNO                                      --批次号
             FROM [dbo].[ACE_T_BarCodeInfoRecord] t4
             LEFT JOIN ACE_T_BD_STOCK t5
                 ON t4.WareInID = t5.FID
             LEFT JOIN ACE_T_BD_STOCKLOCATION t6
                 ON t6.FID = t4.StockInID
             WHERE t4.MaclSLBillNo = @BillNo AND t4.BatchNo = @BatchNo
             AND t4.MaterialId = @MaterialNumber
             ").AddParameters(new { BillNo = esBillRow["FBillNo"]?.ToString() ?? "", BatchNo = batchNo ?? "", MaterialNumber = materialNumber }).Take(20).ToList();
        // Only the first record is used: its area and location numbers are matched against local
        // Number values, and a number with no match keeps the default set above. For example, a
        // record whose WareNumber matches an area but whose StkNumber matches no location changes
        // only WhAreaId.
        if (billInfos.Count > 0)
        {
            var stkArea = Rep.Change<BdWhArea>().GetFirst(f => f.Number == billInfos.First().WareNumber);
            var stkLoc = Rep.Change<BdWhLoc>().GetFirst(f => f.Number == billInfos.First().StkNumber);
            localDetailObject.WhAreaId = stkArea?.Id ?? localDetailObject.WhAreaId;
            localDetailObject.WhLocId = stkLoc?.Id ?? localDetailObject.WhLocId;
        }
        await base.OnLocalDetailObjectMapped(localDetailObject, esBillRow);
    }
}
