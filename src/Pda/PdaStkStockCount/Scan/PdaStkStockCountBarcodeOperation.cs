/*
 * Handles one scanned barcode during stock counting. It looks the barcode up, checks it against
 * the cached count session, then either asks the client for a quantity or matches the barcode into
 * the count. Operation reads the session data and model from PdaDataCacheService by key and
 * transaction, and sets IsResult once it has handled the scan. VerifyBarcode throws on a rejected
 * scan. ScanBarcode sets the area and location before PdaStkStockCountModel.MatchingBarcode
 * applies the barcode.
 */
using Furion;
using Furion.FriendlyException;
using Furion.UnifyResult;

using Mapster;

using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.PdaStkStockCount.Dto;
using Lanvirex.Application.Pda.Proxy;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;

using SqlSugar;

namespace Lanvirex.Application.Pda.PdaStkStockCount.Scan;

public class PdaStkStockCountBarcodeOperation(IServiceProvider serviceProvider) : PdaLocalBillScanBarcodeOperationBase(serviceProvider)
{
    private SqlSugarRepository<BdBarcode> Rep => App.GetService<SqlSugarRepository<BdBarcode>>(this._serviceProvider);
    protected PdaDataCacheService DataCacheService => App.GetService<PdaDataCacheService>(this._serviceProvider);
    public override void Operation(PdaLocalBillScanBarcodeArgs args)
    {
        // Only the text before the first ';' is the barcode, so "B001;5" looks up "B001". A null
        // string becomes empty instead of throwing.
        var barStr = (args.BarcodeString ?? "").Split(';')[0];
        var barcode = Rep.AsQueryable().IncludeNavCol().First(r => r.Barcode == barStr && r.Status != BdBarcodeStatus.Incomplete);

        // An unknown or incomplete barcode returns with IsResult unset, so this operation leaves
        // the scan unhandled.
        if (barcode == null)
        {
            return;
        }

        var pdaData = (PdaStkStockCountData)this.DataCacheService.GetBillData(args.Key, args.TranId);
        var pdaModel = (PdaStkStockCountModel)this.DataCacheService.GetPdaModel(args.Key);

        var input = (PdaStkStockCountScanBarcodeInput)args.Properties["ScanBarcodeType"];

        if (!VerifyBarcode(pdaData, pdaModel, input, barcode))
        {
            args.IsResult = true;
            return;
        }

        // Report templates are keyed by the barcode's FuncKey, so FuncKey "X" gives
        // "bar_X~barcode". They are listed in ascending Number order.
        string funcKey = "bar_" + barcode.FuncKey + "~barcode";
        var reports = Rep.Change<SysReportTemplate>().AsQueryable().Where(r => r.FuncKey == funcKey).OrderBy(r => r.Number, OrderByType.Asc).ToList();

        var reportInfos = new List<SysReportTemplateInfo>();
        foreach (var report in reports)
        {
            reportInfos.Add(new SysReportTemplateInfo
            {
                Id = report.Id,
                Number = report.Number
            });
        }

        // A Modify scan without IsRepeat does not count the barcode. It returns the barcode with
        // its templates under code P999 so the client can enter a quantity. Any other scan goes to
        // ScanBarcode with ModifyQty, or with the barcode's own Qty when ModifyQty is null.
        if (!input.IsRepeat && input.ScanBarcodeType == ScanBarcodeType.Modify)
        {
            var pdaBdBarcode = barcode.Adapt<PdaBdBarcode>();
            pdaBdBarcode.SysReports.AddRange(reportInfos);
            PdaRestfulCode code = PdaRestfulCode.P999;
            PdaExtrasRestfulResult<PdaBdBarcode> form = new()
            {
                Code = (int)code,
                Message = L.Text["修改数量"],
                Data = pdaBdBarcode
            };
            form.Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

            UnifyContext.Fill(form);
            args.Barcodes.Add(barcode);
            args.IsResult = true;
            return;
        }

        else this.ScanBarcode(pdaData, pdaModel, input, barcode, input.ModifyQty ?? barcode.Qty);

        args.IsResult = true;
    }

    /// <summary>
    /// In SelectFirstStock mode, a barcode keeps its own area and location unless its area is null
    /// or 0; then the session's chosen stock is required and used. In any other mode, the chosen
    /// stock is required and always replaces the barcode's own.
    /// </summary>
    private void ScanBarcode(PdaStkStockCountData pdaData, PdaStkStockCountModel pdaModel, PdaStkStockCountScanBarcodeInput input, BdBarcode barcode, decimal modifyQty)
    {
        PdaLocalBillBarcode pdaBarcode = new PdaLocalBillBarcode(barcode, modifyQty);

        if (input.FirstStockType == FirstStockType.SelectFirstStock)
        {
            if (barcode.WhAreaId == null || barcode.WhAreaId == 0)
            {
                if (pdaData.StockInfo == null || string.IsNullOrEmpty(pdaData.StockInfo.WhAreaId))
                {
                    throw Oops.Bah(L.Text["条码没有仓库,请先选择仓库"]);
                }
                else
                {
                    //默认库区库位
                    pdaBarcode.SetStockInfo(pdaData.StockInfo, false);
                }
            }
        }
        else
        {
            if (pdaData.StockInfo == null || string.IsNullOrEmpty(pdaData.StockInfo.WhAreaId))
            {
                throw Oops.Bah(L.Text["条码没有仓库,请先选择仓库"]);
            }
            pdaBarcode.SetStockInfo(pdaData.StockInfo, false);
        }

        pdaModel.MatchingBarcode(pdaData.TranId, pdaBarcode);
    }

    /// <summary>
    /// Every rejection throws, so the method returns true whenever it returns at all.
    /// </summary>
    private bool VerifyBarcode(PdaStkStockCountData pdaData, PdaStkStockCountModel pdaModel, PdaStkStockCountScanBarcodeInput input, BdBarcode barcode)
    {
        bool ret = true;
        if (pdaData.StkStockCount == null)
        {
            throw Oops.Bah(L.Text["请先选择盘点单"]);
        }

        if (pdaData.Barcodes.Any(r => r.Barcode.Id == barcode.Id))
        {
            throw Oops.Bah(L.Text["条码[{0}]已扫描", barcode.Barcode]);
        }

        //判断条码所在仓区库是否在盘点单库区位范围
        var stockCountAreaLocs = pdaData.StkStockCountEntries.Select(f => $"{f.Entry.WhAreaId}|{f.Entry.WhLocId}").Distinct().ToList();

        // Area and location are compared as one "area|location" key. An entry with area 5 and
        // location 12 gives "5|12", so a barcode in area 5 with no location ("5|") fails. Such a
        // barcode passes only if it is already in the waiting-confirm list for this transaction;
        // this class reads that list but never adds to it.
        if (!stockCountAreaLocs.Contains($"{barcode.WhAreaId}|{barcode.WhLocId}"))
        {
            if (!pdaData.WaitingConfirmBarcodes.Any(a => a.TranId == pdaData.TranId && a.Barcode.Id == barcode.Id))
            {
                throw Oops.Bah(L.Text["条码库区与当前盘点库区库位不一致"]);
            }
        }
        return ret;
    }
}
/// <summary>
/// Barcode sent back to the client for a quantity change, together with its print templates.
/// </summary>
public class PdaBdBarcode : BdBarcode
{
    public List<SysReportTemplateInfo> SysReports { get; set; } = [];
}
public class SysReportTemplateInfo
{
    public long Id { get; set; }
    public string Number { get; set; }
}
