/*
 * Handles a single barcode scan for the summary stock count bill and defines the shapes it sends
 * back to the device. PdaSummaryStkStockBarcodeOperation.Operation resolves the scanned text to a
 * barcode that is not scrapped and syncs it through ProjLocalBillBarcodeOperationService. It then
 * reads the cached bill data and model for the request key and transaction, and checks that a
 * count bill is selected and that the barcode is not already scanned. On a first scan in Modify
 * mode it only returns the barcode with its print templates under code P999. Otherwise ScanBarcode
 * gives the barcode a warehouse and hands it to the model's MatchingBarcode.
 */
using Newtonsoft.Json;
using Mapster;
using Microsoft.Extensions.DependencyInjection;
using Admin.NET.Core;
using Furion.FriendlyException;
using Furion.Localization;
using Furion.UnifyResult;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.Proxy;
using Lanvirex.Application.Pda.Proxy.Dto;
using Lanvirex.Application.Pda.Scan.Proj;
using Lanvirex.Application.Pda.StockCount.Data;
using Lanvirex.Application.Proj.PdaSummaryStkStock.Dto;
using Lanvirex.Application.Service.Contract;
using Lanvirex.Application.Service.Pda.SplitBarcode.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;

namespace Lanvirex.Application.Pda.Proj.PdaSummaryStkStock;




/// <summary>
/// 后台返回的数据
/// </summary>
public class K3StockList
{
    /// <summary>
    /// 物料Id
    /// </summary>
    public string FMaterialId { get; set; }
    /// <summary>
    /// 仓位Id
    /// </summary>
    public string FStockLocId { get; set; }
    /// <summary>
    /// 仓库Id
    /// </summary>
    public string FStockId { get; set; }
    /// <summary>
    /// 库存组织Id
    /// </summary>
    public string FStockOrgId { get; set; }
    /// <summary>
    /// 即时库存
    /// </summary>
    public decimal Fqty { get; set; }
}

/// <summary>
/// 盘点条码打印数据
/// </summary>
public class PdaStkStockCountPrintInfo : PdaPrintInfo
{
    /// <summary>
    /// 条码Id
    /// </summary>
    [JsonProperty("barcodeId")]
    public string? BarcodeId { get; set; }
    /// <summary>
    /// 模板Id
    /// </summary>
    [JsonProperty("templateId")]
    public string? TemplateId { get; set; }
}

public class PdaSummaryStkStockModelConfig : IModelUserConfig
{
    /// <summary>
    /// 盘点单Id
    /// </summary>
    public long StockCountBillId { get; set; }

}

/// <summary>
/// 综合盘点返回的数据
/// </summary>
public class PdaSummaryStkStockShow : PdaShow
{
    public string? SourceBill { get; set; }
    public string? StockCaption { get; set; }
    public int ScanBarcodeCount { get; set; }
    /// <summary>
    /// 是否盲盘
    /// </summary>
    public bool IsBlindCount { get; set; }
    public string? TeamsAndGroups { get; set; }
    public PdaStockCountSummaryShow Summary { get; set; } = new();
    public List<PdaSummaryStkStockDetailShowInfo> Details { get; set; } = new();
    /// <summary>
    /// 条码
    /// </summary>
    public List<PdaBarcodeShowInfo> Barcodes { get; set; } = new();
    /// <summary>
    /// Details and Barcodes are paged independently, each with its own pagination object.
    /// </summary>
    public PdaApiPagination DetailPagination { get; set; } = new();
    public PdaApiPagination BarcodePagination { get; set; } = new();
}


public class PdaSummaryStkStockBarcodeOperation : PdaLocalBillScanBarcodeOperationBase
{
    public PdaSummaryStkStockBarcodeOperation(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// Resolved from the service provider on every access rather than held in a field.
    /// </summary>
    private SqlSugarRepository<BdBarcode> Rep => _serviceProvider.GetService<SqlSugarRepository<BdBarcode>>();

    protected PdaDataCacheService DataCacheService => _serviceProvider.GetService<PdaDataCacheService>();

    public override void Operation(PdaLocalBillScanBarcodeArgs args)
    {
        // Only the text before the first ';' is looked up, e.g. "B001;5" queries "B001"; a null
        // string is treated as "".
        var barStr = (args.BarcodeString ?? "").Split(";")[0];
        // SqlSugar's First returns null when no row matches; rows in 报废 status are excluded from
        // the match.
        var barcode = Rep.AsQueryable().IncludeNavCol().First(r => r.Barcode == barStr && r.Status != BarBarcodeStatus.报废);
        //同步从上游扫描的标签
        var newBarcode = _serviceProvider.GetService<ProjLocalBillBarcodeOperationService>().SyncBarcode(args,barcode);
        // A null sync result ends the operation without setting IsResult, so this operation does
        // not claim the scan.
        if (newBarcode == null) return;
        var pdaData = (PdaSummaryStkStockData)DataCacheService.GetBillData(args.Key, args.TranId);
        var pdaModel = (PdaSummaryStkStockModel)DataCacheService.GetPdaModel(args.Key);
        // The caller must have stored the scan input in Properties under "ScanBarcodeType".
        var input = (PdaSummaryStkStockScanBarcodeInput)args.Properties["ScanBarcodeType"];
        if (!VerifyBarcode(pdaData, pdaModel, input, newBarcode))
        {
            args.IsResult = true;
            return;
        }
        // Templates are matched by a key built from the barcode's FuncKey, e.g. FuncKey "prd"
        // gives "bar_prd~barcode", and are listed in Number order.
        var funcKey = $"bar_{newBarcode.FuncKey}~barcode";
        var report = Rep.Change<SysReportTemplate>().AsQueryable().Where(r => r.FuncKey == funcKey).OrderBy(r => r.Number).ToList();
        var reportInfos = new List<SysReportTemplateInfo>();
        foreach (var r in report)
        {
            reportInfos.Add(new SysReportTemplateInfo { Id = r.Id, Number = r.Number });
        }
        //扫描标签后，临时单据需要在返回标签时告知得了哪些模板
        if (!input.IsRepeat && input.ScanBarcodeType == ScanBarcodeType.Modify)
        {
            // The barcode is copied into PdaBdBarcode so the template list is serialized with it;
            // on this path it is added to args.Barcodes but never passed to MatchingBarcode.
            var newBarcodeModify = newBarcode.Adapt<PdaBdBarcode>();
            newBarcodeModify.SysReports.AddRange(reportInfos);
            var result = new PdaExtrasRestfulResult<PdaBdBarcode>()
            {
                Code = (int)PdaRestfulCode.P999,
                Message = L.Text["修改数量"],
                Data = newBarcodeModify,
                Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
            };
            // Replaces the normal response with this P999 result carrying the barcode.
            UnifyContext.Fill(result);
            args.Barcodes.Add(newBarcode);
            args.IsResult = true;
            return;
        }
        else
        {
            args.Barcodes.Add(newBarcode);
            // A quantity supplied in the input overrides the barcode's own quantity, e.g.
            // ModifyQty 3 on a barcode of 10 counts 3; with no ModifyQty, 10 is counted.
            ScanBarcode(pdaData, pdaModel, input, newBarcode, input.ModifyQty ?? newBarcode.Qty);
            args.IsResult = true;
        }
    }

    /// <summary>
    /// 扫描成功条码
    /// </summary>
    /// <param name="pdaData"></param>
    /// <param name="pdaModel"></param>
    /// <param name="input"></param>
    /// <param name="barcode"></param>
    private void ScanBarcode(PdaSummaryStkStockData pdaData, PdaSummaryStkStockModel pdaModel, PdaSummaryStkStockScanBarcodeInput input, BdBarcode barcode, decimal modifyQty)
    {
        var pdaBarcode = new PdaLocalBillBarcode(barcode, modifyQty, null);

        // With 统一仓库 the barcode keeps its own warehouse, and the bill's StockInfo is applied only
        // when the barcode has none (null or 0). Any other type always takes the bill's StockInfo.
        if (input.FirstStockType == PdaStkStockType.统一仓库)
        {
            //条码上的仓库为空才赋值
            if (barcode.WhAreaId == null || barcode.WhAreaId == 0)
            {
                //可能过滤空值
                if (pdaData.StockInfo == null)
                    throw Oops.Bah(L.Text["条码没有仓库,请先选择仓库"]);
                // StockInfo must exist and carry a non-empty WhAreaId; otherwise the scan is
                // rejected before anything reaches the model.
                if (string.IsNullOrEmpty(pdaData.StockInfo.WhAreaId))
                    throw Oops.Bah(L.Text["条码没有仓库,请先选择仓库"]);
                pdaBarcode.SetStockInfo(pdaData.StockInfo);
            }
        }
        else
        {
            //可能过滤空值
            if (pdaData.StockInfo == null)
                throw Oops.Bah(L.Text["条码没有仓库,请先选择仓库"]);
            if (string.IsNullOrEmpty(pdaData.StockInfo.WhAreaId))
                throw Oops.Bah(L.Text["条码没有仓库,请先选择仓库"]);
            // Overwrites whatever warehouse the barcode already carries.
            pdaBarcode.SetStockInfo(pdaData.StockInfo);
        }

        // Hands the prepared barcode to the model under the bill's TranId.
        pdaModel.MatchingBarcode(pdaData.TranId, pdaBarcode);
    }

    /// <summary>
    /// 验证标签
    /// </summary>
    /// <param name="pdaData"></param>
    /// <param name="pdaModel"></param>
    /// <param name="input"></param>
    /// <param name="barcode"></param>
    /// <returns></returns>
    private bool VerifyBarcode(PdaSummaryStkStockData pdaData, PdaSummaryStkStockModel pdaModel, PdaSummaryStkStockScanBarcodeInput input, BdBarcode barcode)
    {
        var flag = true;
        // A stock count bill must be selected before any barcode is accepted.
        if (pdaData.StkStockCount == null)
            throw Oops.Bah(L.Text["请先选择盘点单"]);

        //标签是否已经扫描
        if (pdaData.Barcodes.Any(r => r.Barcode.Id == barcode.Id))
            throw Oops.Bah(L.Text["条码[{0}]已扫描", barcode.Barcode]);

        return flag;
    }
}

/// <summary>
/// 序列化使用
/// </summary>
public class PdaBdBarcode : BdBarcode
{
    /// <summary>
    /// Carries the report template ids and numbers so they are serialized alongside the barcode
    /// fields.
    /// </summary>
    public List<SysReportTemplateInfo> SysReports { get; set; } = new List<SysReportTemplateInfo>();
}
/// <summary>
/// 模板
/// </summary>
public class SysReportTemplateInfo
{
    public long Id { get; set; }
    public string? Number { get; set; }
}
