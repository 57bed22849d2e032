/*
 * Handles a scanned location barcode of the form "area;location" for a local bill. It looks up the
 * warehouse area by EsNumber together with a location of that number inside it. It copies the area
 * and location ids, numbers and names into the cached bill's ScanHead as the destination, then
 * marks the scan handled and refreshes the model's display. Any input that does not resolve leaves
 * IsResult unset and changes nothing.
 */
using Admin.NET.Core;
using Furion;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.LocalBill;
using Lanvirex.Application.Pda.Proxy;
using Lanvirex.Application.Pda.Scan.LocalBill;
using Lanvirex.Core.Entity;
using System;
using System.Linq;

namespace Lanvirex.Application.Pda.Scan.Proj;

/// <summary>
/// 扫描库位条码的逻辑重写
/// </summary>
public class ProjPdaScanLocalBillWhAreaOperation_SCRKDBD : PdaScanBarcodeOperationBase
{
    public ProjPdaScanLocalBillWhAreaOperation_SCRKDBD(IServiceProvider serviceProvider) : base(serviceProvider) { }

    /// <summary>
    /// 执行
    /// </summary>
    /// <param name="args"></param>
    public override void Operation(PdaLocalBillScanBarcodeArgs args)
    {

        if (string.IsNullOrEmpty(args.BarcodeString))
        {
            return;
        }

        // Only exactly two parts are accepted: "A01;L05" gives area "A01" and location "L05",
        // while "A01" or "A;B;C" returns without handling the scan.
        var arr = args.BarcodeString.Split(";");
        if (arr.Length != 2)
        {
            return;
        }
        var whAreaNumber = arr[0];
        var whLocNumber = arr[1];

        //查询库位
        var whArea = App.GetService<SqlSugarRepository<BdWhArea>>(ServiceProvider)
            .AsQueryable()
            .LeftJoin<BdWhLoc>((t1, t2) => t1.Id == t2.WhAreaId)
            .Where((t1, t2) => t1.EsNumber == whAreaNumber && t2.Number == whLocNumber)
            .WhereIF(args.Key == "_StkTransfer_ZJDBD", (t1, t2) => t1.Number != "3D1-100")
            .Select((t1, t2) => new
            {
                WhAreaId = t1.Id,
                WhAreaNumber = t1.Number,
                WhAreaName = t1.Name,
                WhLocId = t2.Id,
                WhLocNumber = t2.Number,
                WhLocName = t2.Name
            }).First();
        // No row is found when the pair does not match, or when the key is "_StkTransfer_ZJDBD"
        // and the area number is "3D1-100", which that key's filter excludes.
        if (whArea == null)
        {
            return;
        }

        //获取去model与data
        var dataCacheService = App.GetService<PdaDataCacheService>(ServiceProvider);
        var dataBill = PdaDataCacheService.FormatData<PdaLocalBillData>(dataCacheService.GetBillData(args.Key, args.TranId));
        var pdaModel = PdaDataCacheService.FormatModel<IPdaLocalBillModel>(dataCacheService.GetPdaModel(dataBill.ModelKey));

        // ScanHead stores the ids as strings; the destWhAreaLoc entry combines the names for
        // display, e.g. "Area1[Loc3]".
        dataBill.ScanHead["DestWhAreaId"] = whArea.WhAreaId.ToString() ?? "";
        dataBill.ScanHead["DestWhAreaNumber"] = whArea.WhAreaNumber ?? "";
        dataBill.ScanHead["DestWhAreaName"] = whArea.WhAreaName ?? "";
        dataBill.ScanHead["DestWhLocId"] = whArea.WhLocId.ToString() ?? "";
        dataBill.ScanHead["DestWhLocNumber"] = whArea.WhLocNumber ?? "";
        dataBill.ScanHead["DestWhLocName"] = whArea.WhLocName ?? "";
        dataBill.ScanHead["destWhAreaLoc"] = whArea.WhAreaName + "[" + whArea.WhLocName + "]";
        // IsResult is set only after a location resolves, marking the barcode as handled by this
        // operation.
        args.IsResult = true;

        // The refresh comes after the ScanHead writes so the display shows the new destination.
        pdaModel.RefreshShow(args.TranId);
    }
}
