/*
 * Binds a scanned package barcode to a Galvorio box code in two steps. A plain scan (IsRepeat
 * false) only looks the package up and fills a P803 result with a copy of it. A repeat scan
 * carries "package||galvorio". It checks that the Galvorio code's sixth field ends with the
 * package's FMapNumber and that neither code is already bound or already queued in this
 * transaction. It then scans all of the package's barcodes into the bill and queues the package,
 * with its GalvorioPackageNo set, in billData.ExtendArgs["UpdatePackage"].
 */
using Furion;
using Furion.FriendlyException;
using Furion.UnifyResult;
using Mapster;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Proxy;
using Lanvirex.Application.Service;
using Lanvirex.Core.Entity;
using SqlSugar;
using System;

namespace Lanvirex.Application.Pda.Scan;

/// <summary>
/// 华为箱码绑定
/// </summary>
public class ProjPdaScanGalvorioPackageOperation : PdaScanBarcodeOperationBase
{
    /// <inheritdoc />
    public ProjPdaScanGalvorioPackageOperation(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <inheritdoc />
    public override void Operation(PdaScanBarcodeArgs args)
    {
        var cacheService = App.GetService<PdaCacheService>();
        // 单据数据
        var billData = cacheService.GetBillData(args.TranId);

        var barcode = args.BarcodeString;
        var galvorioCode = "";
        if (args.IsRepeat)
        {
            var barcodes = args.BarcodeString.Split("||");
            if (barcodes.Length != 2) throw Oops.Bah("扫描的格式有误: " + args.BarcodeString);
            barcode = barcodes[0];
            galvorioCode = barcodes[1];
            if (string.IsNullOrEmpty(galvorioCode)) throw Oops.Bah("请扫描华为箱码");
        }

        var packageService = App.GetService<BarPackageService>(_serviceProvider);
        var barcodes2 = packageService.QueryPackageBarcodeNotError(barcode).Result;
        // When the package has no usable barcodes, the method returns quietly before either branch
        // runs, and IsResult stays false.
        if (barcodes2 == null || barcodes2.Count == 0) return;
        var package = packageService.Rep.GetFirst(r => r.PackageBarcode == barcode);
        if (args.IsRepeat)
        {
            // The queue is created the first time it is needed and then kept in the cached bill
            // data across scans.
            if (!billData.ExtendArgs.ContainsKey("UpdatePackage")) billData.ExtendArgs.Add("UpdatePackage", new List<BarPackage>());
            // 验证物料
            var siginCodes = galvorioCode.Split((char)0x1D);
            if (siginCodes.Length < 6) throw Oops.Bah("华为箱码格式不正确");
            if (!siginCodes[5].EndsWith(package.FMapNumber ?? ""))
                throw Oops.Bah($"绑定的物料不一致,[{package.PackageBarcode}]条码物料[{package.FMapNumber}],箱码物料[{siginCodes[5]}]");
            var updatePackage = (List<BarPackage>)billData.ExtendArgs["UpdatePackage"];
            // These two checks look only at packages already queued in this transaction; the
            // repository lookups that follow check stored bindings.
            if (updatePackage.Any(r => r.PackageBarcode == barcode)) throw Oops.Bah("已扫描箱码[" + barcode + "]");
            if (updatePackage.Any(r => r.GalvorioPackageNo == galvorioCode))
                throw Oops.Bah("已扫描华为箱码[" + galvorioCode + "]");
            // 验证华为箱码是否已绑定
            var item1 = packageService.Rep.GetFirst(r => r.GalvorioPackageNo == galvorioCode);
            if (item1 != null) throw Oops.Bah($"华为箱码[{galvorioCode}]已绑定箱码[{item1.PackageBarcode}]");
            // 验证箱码是否已绑定
            item1 = packageService.Rep.GetFirst(r => r.PackageBarcode == barcode);
            if (item1 != null && !string.IsNullOrEmpty(item1.GalvorioPackageNo) && item1.GalvorioPackageNo != galvorioCode)
                throw Oops.Bah($"箱码[{barcode}]已绑定华为箱码[{item1.GalvorioPackageNo}]");
        }
        else
        {
            var pdaRestfulCode = PdaRestfulCode.P803;
            // Mapster copies the package into a new BarPackage for the P803 result.
            var data = package.Adapt<BarPackage>();
            var result = new PdaExtrasRestfulResult<BarPackage>
            {
                Code = (int)pdaRestfulCode,
                Message = null,
                Data = data,
                Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
            };
            UnifyContext.Fill(result);
            args.IsResult = true;
            return;
        }

        // 验证条码是否扫描
        barcodes2.ForEach(r =>
        {
            if (billData.BarcodeList.Exists(b => b.Barcode.Id == r.Id))
            {
                throw Oops.Bah(ErrorCodes.PdaErrorCode.PDA_1015, r.Barcode);
            }
        });
        // 扫描
        var pdaBillService = cacheService.GetPdaBillModel(billData.BillModelKey);
        pdaBillService.ScanBarcodes(args.TranId, barcodes2);
        // 绑定
        if (args.IsRepeat)
        {
            package.GalvorioPackageNo = galvorioCode;
            ((List<BarPackage>)billData.ExtendArgs["UpdatePackage"]).Add(package);
        }

        args.IsResult = true;
    }
}
