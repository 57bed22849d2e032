/*
 * Builds a traceability report that links a finished product's material number and batch to the
 * raw-material barcodes picked for it. PageAsync runs three lookups in a chain. It queries the
 * K3Cloud ERP for production inbound entries that match the material and lot. It then fetches
 * pick-material entries for the same order and order-entry pairs. Finally it pages the local
 * barcode log rows that targeted those pick entries, and joins each row back to its ERP entries in
 * memory. GetBarcodeInfo resolves a scanned barcode to its material and batch. ExportByQuery
 * reruns PageAsync as one large page and returns an Excel file.
 */
using Admin.NET.Core;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Magicodes.ExporterAndImporter.Core.Models;
using Magicodes.ExporterAndImporter.Excel;
using Mapster;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.Report.ProduceMaterial;

[ApiDescriptionSettings("默认业务分组", Name = "ProduceMaterial", Order = 100)]
public class ProduceMaterialService : LanvirexBaseService<BarPackage, ProduceMaterialInput, ProduceMaterialOutput>, IDynamicApiController
{
    public ProduceMaterialService(IServiceProvider serviceProvider, SqlSugarRepository<BarPackage> rep) : base(serviceProvider, rep)
    {
    }

    /// <summary>
    /// Overrides the base paged query. It reads barcode tables through Rep.Change rather than the
    /// BarPackage repository the service is built with.
    /// </summary>
    public override async Task<SqlSugarPagedList<ProduceMaterialOutput>> PageAsync(ProduceMaterialInput input)
    {
        // Only null is rejected here, so an empty string still reaches the ERP equality filter.
        if (input.MaterialNumber == null)
        {
            throw Oops.Bah("请输入产品物料编码");
        }

        if (input.BatchNo == null)
        {
            throw Oops.Bah("请输入产品物料批号");
        }

        // Each call resolves the K3Cloud adapter from the request's service provider and asks it
        // for a client.
        var k3 = App.GetService<K3CloudInterface>(ServiceProvider);
        var client = k3.GetK3CloudClient();

        // 第1步:查询生产入库单
        var prdInStocks = await client.QueryBillData(new QueryBillParam
        {
            FormId = "PRD_INSTOCK",
            FieldKeys = new List<string> { "FBillNo", "FID", "FEntity_FEntryID AS FEntryID", "FMoId", "FMoEntryId", "FMaterialId.FNumber AS FMaterialIdNumber", "FMaterialId.FName AS FMaterialIdName", "FLot.FNumber AS FLot_TEXT" },
            Filters = new List<QueryFilter>
            {
                new QueryFilter("FMaterialId.FNumber", QueryType.Equals, input.MaterialNumber),
                new QueryFilter("FLot.FNumber", QueryType.Equals, input.BatchNo),
            },
            CustomFilter = null,
            Orders = new List<QueryOrder> { },
            PageNo = 0,
            PageSize = 0,
        });

        // Stops before step 2, which builds its OR filter from these rows and needs at least one.
        if (prdInStocks.Count == 0)
        {
            throw Oops.Bah($"ERP没有找到生产入库单, 物料[{input.MaterialNumber}], 批号[{input.BatchNo}]");
        }

        // 第2步:查询生产入库单对应的生产订单的生产领料单
        var prdPickMtrls = await client.QueryBillData(new QueryBillParam
        {
            FormId = "PRD_PickMtrl",
            FieldKeys = new List<string> { "FBillNo", "FID", "FEntity_FEntryID AS FEntryID", "FMoId", "FMoEntryId", "FMaterialId.FNumber AS FMaterialIdNumber", "FMaterialId.FName AS FMaterialIdName", "FLot.FNumber AS FLot_TEXT" },
            Filters = new List<QueryFilter>
            {
                new QueryFilter("FDocumentStatus", QueryType.Equals, "C")
            },
            CustomFilter = string.Join(" OR ", prdInStocks.Select(i => $"(FMoId = '{i["FMoId"]}' AND FMoEntryId = '{i["FMoEntryId"]}')")),
            Orders = new List<QueryOrder> { },
            PageNo = 0,
            PageSize = 0,
        });

        // Without pick entries the barcode log filter below would have no pairs to match, so the
        // method fails here with the queried material and batch.
        if (prdPickMtrls.Count == 0)
        {
            throw Oops.Bah($"ERP没有找到生产领料单, 物料[{input.MaterialNumber}], 批号[{input.BatchNo}]");
        }

        // 第3步:查询生产领料单分录关联的条码记录
        var barLogQueryable = Rep.Change<BarBarcodeLog>()
            .AsQueryable()
            .LeftJoin<BarBarcode>((t1, t2) => t1.BarcodeId == t2.Id)
            .Where((t1, t2) => t1.TargetBillKey == "PRD_PickMtrl");

        // Builds one OR clause per pick entry, each requiring both the bill id and the entry id to
        // match. A missing FID or FEntryID becomes "" and then only matches logs stored with that
        // value.
        var expLog = Expressionable.Create<BarBarcodeLog>();
        foreach (var item in prdPickMtrls)
        {
            var id = item["FID"]?.ToString() ?? "";
            var entryId = item["FEntryID"]?.ToString() ?? "";

            expLog.Or(t1 => t1.TargetBillId == id && t1.TargetBillEntryId == entryId);
        }
        // The OR clause is ANDed with the TargetBillKey condition added above.
        barLogQueryable = barLogQueryable.Where(expLog.ToExpression());

        // Paging happens here on barcode log rows, so Total counts matching log rows, not ERP
        // entries.
        var tmp = await barLogQueryable.Select((t1, t2) => new
        {
            t2.PackageNumber,
            t2.MaterialNumber,
            t2.MaterialName,
            t2.BatchNo,
            t2.Barcode,
            t1.TargetBillId,
            t1.TargetBillEntryId,
            t1.CreateTime,
            t1.CreateUserName,
            t1.BarcodeId,
        }).ToPagedListAsync(input.Page, input.PageSize);

        // An empty page also throws, including a page number past the last page. The message lists
        // the pick bill numbers that were searched.
        if (!tmp.Items.Any()) throw Oops.Bah("没有找到生产领料条码, 领料单号[" + string.Join(",", prdPickMtrls.Select(r => r["FBillNo"]?.ToString() ?? "").ToList()) + "]");

        // Only the current page's barcode ids are collected, which keeps the second query limited
        // to rows being returned.
        var inBs = tmp.Items.Select(r => r.BarcodeId).ToList();

        var logQueryable_2 = this.Rep.Change<BarBarcodeLog>().AsQueryable();

        // Logs of this operation type supply InDate and InUser for each barcode.
        var inBarcodeLogs = await logQueryable_2.Where(r => r.OpType == BarOpType.退料单领料
            && inBs.Contains(r.BarcodeId)).ToListAsync();

        var list = new List<ProduceMaterialOutput>();

        foreach (var log in tmp.Items)
        {
            // When a barcode has several such logs, the first one loaded is used. When it has
            // none, InDate and InUser are left empty.
            var @in = inBarcodeLogs.FirstOrDefault(r => r.BarcodeId == log.BarcodeId);
            // Each log matched the filter on exactly this id and entry pair, so a pick entry is
            // found for it. The inbound entry is then found through the pick entry's order pair,
            // which is the same pair the pick query was filtered by.
            var prdPickMtrl = prdPickMtrls.FirstOrDefault(r => (r["FID"]?.ToString() ?? "") == log.TargetBillId
            && (r["FEntryID"]?.ToString() ?? "") == log.TargetBillEntryId);
            var prdInStock = prdInStocks.FirstOrDefault(r => (r["FMoId"]?.ToString() ?? "") == (prdPickMtrl["FMoId"]?.ToString() ?? "")
            && (r["FMoEntryId"]?.ToString() ?? "") == (prdPickMtrl["FMoEntryId"]?.ToString() ?? ""));

            // BatchNo comes from the pick entry's lot rather than the barcode's own batch, and
            // MoBillNo is left null.
            list.Add(new ProduceMaterialOutput
            {
                PackageNo = log.PackageNumber,
                MaterialNumber = log.MaterialNumber,
                MaterialName = log.MaterialName,
                BatchNo = prdPickMtrl["FLot_TEXT"]?.ToString() ?? "",
                Barcode = log.Barcode,
                MoBillNo = null,

                InDate = @in == null ? "" : @in.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                InUser = @in == null ? "" : @in.CreateUserName,

                ProduceMaterialNumber = prdInStock["FMaterialIdNumber"]?.ToString() ?? "",
                ProduceMaterialName = prdInStock["FMaterialIdName"]?.ToString() ?? "",
                ProduceBatchNo = prdInStock["FLot_TEXT"]?.ToString() ?? "",

                OutDate = log.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                OutUser = log.CreateUserName,
            });
        }
        // The page number and size echo the input, and Total is the database count from the paged
        // log query.
        var pageInfo = new SqlSugarPagedList<ProduceMaterialOutput>
        {
            Page = input.Page,
            PageSize = input.PageSize,
            Total = tmp.Total,
            TotalPages = 0,
            Items = list,
        };
        return pageInfo;
    }

    /// <summary>
    /// 扫描时, 查询条码详情
    /// </summary>
    [HttpPost, Route("getBarcodeInfo")]
    public async Task<object> GetBarcodeInfo(RawMaterialServiceGetBarcodeInfoInput input)
    {
        // Looks up the first barcode row whose text equals the scanned value exactly.
        var barcode = await Rep.Change<Lanvirex.Core.Entity.BarBarcode>().GetFirstAsync(r => r.Barcode == input.Barcode);
        if (barcode == null)
        {
            throw Oops.Bah($"没有找到条码[{input.Barcode}]");
        }

        return new { barcode.MaterialNumber, barcode.BatchNo };
    }

    /// <summary>
    /// 根据查询条件导出
    /// </summary>
    [HttpPost("exportByQuery")]
    public async Task<FileContentResult> ExportByQuery(ProduceMaterialInput input)
    {
        // Forces a single page, so the export holds at most 50000 log rows. Any error PageAsync
        // raises also aborts the export.
        input.Page = 1;
        input.PageSize = 50000;
        var r = await PageAsync(input); var list = r.Items.ToList();

        // The file name carries a timestamp from the server's local clock, to the second.
        var exporter = new ExcelExporter(); var bytes = await exporter.ExportAsByteArray(list); var name = $"报表_{DateTimeOffset.Now:yyyyMMddHHmmss}.xlsx";
        return await Task.FromResult(new FileContentResult(bytes, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
        {
            FileDownloadName = name
        });
    }


}
