/*
 * Traces a raw material lot forward to the in-stock barcodes made from it, through two ERP queries
 * and one local query. PageAsync first finds pick-material rows matching the material number and
 * lot, passes their FPPBomEntryId values to a query on production BOM rows, then uses those rows'
 * FMOEntryID values to select barcodes whose SourceBillEntryId matches. Each ERP step throws when
 * it returns nothing, so an empty page comes back when ERP rows match but no barcode does.
 */
using Newtonsoft.Json.Linq;
using Lanvirex.Application.Adapter.K3Cloud;

namespace Lanvirex.Application;

/// <summary>
/// PageAsync rejects a null MaterialNumber or BatchNo, but an empty string passes through into the
/// ERP filter.
/// </summary>
public class FinishProductInput : BasePageInput
{
    public string MaterialNumber { get; set; }

    public string BatchNo { get; set; }
}

/// <summary>
/// 产成品查询输出参数
/// </summary>
public class FinishProductOutput
{
    /// <summary>
    /// 外箱箱号
    /// </summary>
    public string PackageNo { get; set; }

    /// <summary>
    /// 产品代码
    /// </summary>
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 产品名称
    /// </summary>
    public string MaterialName { get; set; }

    /// <summary>
    /// 产品批号
    /// </summary>
    public string BatchNo { get; set; }

    /// <summary>
    /// 产品条码
    /// </summary>
    public string Barcode { get; set; }

    /// <summary>
    /// 工单单号
    /// </summary>
    public string MoBillNo { get; set; }
}

[ApiDescriptionSettings("默认业务分组", Order = 100, Name = "FinishProduct")]
public class FinishProductService : LanvirexBaseService<BarPackage, FinishProductInput, FinishProductOutput>, IDynamicApiController
{
    public FinishProductService(IServiceProvider serviceProvider, SqlSugarRepository<BarPackage> rep)
        : base(serviceProvider, rep)
    {
    }

    /// <summary>
    /// Runs in a fixed order because each query is filtered by ids taken from the previous one's
    /// rows.
    /// </summary>
    public override async Task<SqlSugarPagedList<FinishProductOutput>> PageAsync(FinishProductInput input)
    {
        // Both checks run before any ERP call, so a missing field fails without touching the
        // K3Cloud client.
        if (input.MaterialNumber == null)
            throw Oops.Bah("请输入原材料编码");

        if (input.BatchNo == null)
            throw Oops.Bah("请输入原材料批号");

        // The ERP client is resolved on each call from the service provider.
        var k3 = Furion.App.GetService<K3CloudInterface>(ServiceProvider);
        var client = k3.GetK3CloudClient();
        //领料单筛选符合的行
        var pickMtrls = await client.QueryBillData(
            new QueryBillParam()
            {
                FormId = "PRD_PickMtrl",
                FieldKeys = new List<string>()
                {
                    "FPPBomEntryId",
                    "FBillNo"
                },
                Filters = new List<QueryFilter>()
                {
                    new QueryFilter("FMaterialId.FNumber", QueryType.Equals, input.MaterialNumber),
                    new QueryFilter("FLot.FNumber", QueryType.Equals, input.BatchNo),
                }
            });
        // A null or empty result stops the chain here, naming the material and lot in the error.
        if (pickMtrls == null || pickMtrls.Count == 0)
        {
            throw Oops.Bah($"ERP生产领料单不存在原材料{input.MaterialNumber},批号{input.BatchNo}");
        }

        //应用行号筛选生产用料清单的符合的行
        var moEntryIds = await client.QueryBillData(new QueryBillParam()
        {
            FormId = "PRD_PPBOM",
            FieldKeys = new List<string>()
            {
                "FMOEntryID", "FMoId", "FMOBillNO", "FPARENTMATERIALID.FNumber AS FParentMaterialNumber",
                "FPARENTMATERIALID.FName AS FParentMaterialName", "FLot.FNumber AS FBatchNo"
            },
            Filters = new List<QueryFilter>
            {
                new QueryFilter("FEntity_FEntryID ", QueryType.StdIn,
                    pickMtrls.Select(r => r["FPPBomEntryId"]?.ToString() ?? "")
                        .ToList()
                ),
            }
        });
        // The error lists the pick bill numbers that were looked up, joined by commas, for example
        // "A,B".
        if (moEntryIds == null || moEntryIds.Count == 0)
        {
            throw Oops.Bah($"ERP生产用料清单不存在领料单号[{string.Join(",", pickMtrls.Select(r => r["FBillNo"]?.ToString() ?? "").ToList())}]");
        }

        //依据ERP生产用料清单应用行号筛选物料条码
        var entryIds = moEntryIds.Select(r => r["FMOEntryID"]?.ToString() ?? "").ToList();
        // Total is counted with the same filter as the paged query, so any change to one filter
        // must be made to both or Total and Items disagree; with 45 matches and PageSize 20, every
        // page reports Total 45.
        var totalCount = await Rep.Change<BarBarcode>().AsQueryable().Where(r =>
            r.IsInStock == true &&
            r.Status != BarcodeStatus.出库 &&
            entryIds.Contains(r.SourceBillEntryId)).CountAsync();
        //依据条码统计查询产成品
        var query = await Rep.Change<BarBarcode>().AsQueryable().Where(r =>
                r.IsInStock == true &&
                r.Status != BarcodeStatus.出库 &&
                entryIds.Contains(r.SourceBillEntryId))
            .ToPagedListAsync(input.Page, input.PageSize);

        var list = new List<FinishProductOutput>();
        // Each barcode maps one-to-one onto an output row, taking PackageNo from PackageNumber and
        // MoBillNo from SourceBillNo.
        foreach (var m in query.Items)
        {
            list.Add(new FinishProductOutput()
            {
                PackageNo = m.PackageNumber,
                MaterialNumber = m.MaterialNumber,
                MaterialName = m.MaterialName,
                BatchNo = m.BatchNo,
                Barcode = m.Barcode,
                MoBillNo = m.SourceBillNo
            });
        }

        //输出
        return new SqlSugarPagedList<FinishProductOutput>()
        {
            Page = input.Page,
            PageSize = input.PageSize,
            Total = totalCount,
            Items = list
        }
        ;
    }
}
