/*
 * Runs a handheld packing session for one transaction: each scan is applied to the first stage
 * still unfilled, in this order: box barcode, customer material number, box quantity, then item
 * barcodes. All methods share the per-transaction state from GetPdaData, which is the Package and
 * its Barcodes list, and RefreshShow copies package fields to the display. Submit requires the
 * scanned total to equal the box quantity, then inserts or updates the package record before
 * calling the base Submit. FieldModify lets the quantity be typed in, but only after a box barcode
 * has been scanned.
 */
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Adapter.K3Cloud;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using Admin.NET.Core;
using System.Linq;
using Lanvirex.Application.ErrorCodes;
using Furion;
using Furion.FriendlyException;
using Lanvirex.Core.Entity;
using System.Linq.Expressions;
using Lanvirex.Core.Enum;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;

namespace Lanvirex.Application.Pda.Package.Data;

/// <summary>
/// 装箱
/// </summary>
public class ProjVerifyPackageModel : PdaPackageModel
{
    public override string Key { get; } = "projVerifyPackage";

    protected K3CloudInterface K3CloudInterface { get; }
    /// <summary>
    /// If the user id claim is absent, the id falls back to 0.
    /// </summary>
    protected long CurUserId => long.Parse(App.User.FindFirst(ClaimConst.UserId)?.Value ?? "0"); //当前登录人ID
    protected string CurUserName => App.User.FindFirst(ClaimConst.Account)?.Value; //当前登录人账号

    public ProjVerifyPackageModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
        // ScanCustomerBarcode uses this client for the customer material lookup.
        K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
    }

    public override void RefreshShow(long tranId)
    {
        // Base display is built first, then these three package fields are added to it.
        base.RefreshShow(tranId);
        var pdaData = GetPdaData(tranId);
        var pdaShow = GetPdaShow(tranId);

        pdaShow.Properties["客户编码"] = pdaData.Package.FMapNumber;
        pdaShow.Properties["物料编码"] = pdaData.Package.MaterialNumber;
        pdaShow.Properties["箱数量"] = pdaData.Package.Qty;
    }


    public override async Task ScanBarcode(long tranId, string barcode)
    {
        // Each stage returns false when its field is already filled, so the scan passes to the
        // next stage. For a new box, the first scan becomes the box barcode, the second the
        // customer number, the third the quantity, and every later scan is an item barcode. A
        // stage that applies but fails throws, which stops the chain.
        var isExec = false;
        isExec = await ScanPackageBarcode(tranId, barcode);
        if (!isExec)
        {
            isExec = await ScanCustomerBarcode(tranId, barcode);
        }
        if (!isExec)
        {
            isExec = await ScanQtyBarcode(tranId, barcode);
        }
        if (!isExec)
        {
            isExec = await ScanSysBarcode(tranId, barcode);
        }

        // Reached only when no stage threw.
        RefreshShow(tranId);
    }

    //扫描箱码
    async Task<bool> ScanPackageBarcode(long tranId, string barcode)
    {
        var pdaData = GetPdaData(tranId);
        if (pdaData.Package != null)
        {
            return false;
        }

        var packageService = App.GetService<BarPackageService>(ServiceProvider);
        var package = await packageService.GetPackageByPackageBarcode(new GetPackageByPackageBarcodeInput()
        {
            PackageBarcode = barcode
        });

        if (package != null)
        {
            var barcodeRep = App.GetService<SqlSugarRepository<BarBarcode>>(ServiceProvider);
            pdaData.Package = package;
            // For an existing box, its child barcodes that are neither submitted nor deleted are
            // loaded, so the session resumes with the box's current contents.
            var barcodes = await barcodeRep.GetListAsync(r => r.ParentPackageId == package.Id && r.Status != BarcodeStatus.Submit && r.IsDelete == false);
            foreach (var item in barcodes)
            {
                pdaData.Barcodes.Add(item);
            }
        }
        else
        {
            // An unknown barcode starts a new top-level box with ParentPackageId 0. Its empty
            // customer and material fields and zero quantity leave the later stages open.
            var parentPackageIds = await packageService.CreateNewParentPackageIds(0);

            pdaData.Package = new BarPackage()
            {
                CreateTime = DateTime.Now,
                CreateUserId = CurUserId,
                CreateUserName = CurUserName,
                Status = PackageStatus.Create,
                ParentPackageId = 0,
                ParentPackageIds = parentPackageIds,
                BuildTranId = tranId,
                FMapNumber = "",
                FMapName = "",
                MaterialId = "",
                MaterialNumber = "",
                MaterialName = "",
                Qty = 0m,
                PackageBarcode = barcode
            };
        }

        return true;
    }

    //扫描客户码
    async Task<bool> ScanCustomerBarcode(long tranId, string barcode)
    {
        var pdaData = GetPdaData(tranId);
        // A filled customer number means this stage has already run.
        if (!string.IsNullOrEmpty(pdaData.Package.FMapNumber))
        {
            return false;
        }
        var data = await K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam
        {
            FormId = "SAL_CustMatMapping",
            FieldKeys = new List<string> { "FCustMatNo", "FCustMatName", "FID AS FID", "FEntity_FEntryID AS FEntryID", "FMaterialId.FMasterId AS FMaterialId", "FMaterialId.FNumber AS FMaterialNumber", "FMaterialId.FName AS FMaterialName" },
            Filters = new List<QueryFilter>(),
            CustomFilter = $"REPLACE(FCustMatNo, '-', '') = '{barcode?.Replace("'", "''")}'",
            Orders = new List<QueryOrder>(),
            PageNo = 0,
            PageSize = 0
        });
        if (data.Count <= 0)
        {
            // Throwing here means a failed customer lookup never falls through to the quantity or
            // item stages.
            throw Oops.Bah($"没有找到客户物料号[{barcode}]");
        }
        // When several mappings match, only the first row is used.
        pdaData.Package.FMapId = data[0]["FID"]?.ToString() ?? "";
        pdaData.Package.FMapNumber = data[0]["FCustMatNo"]?.ToString() ?? "";
        pdaData.Package.FMapName = data[0]["FCustMatName"]?.ToString() ?? "";
        pdaData.Package.MaterialId = data[0]["FMaterialId"]?.ToString() ?? "";
        pdaData.Package.MaterialNumber = data[0]["FMaterialNumber"]?.ToString() ?? "";
        pdaData.Package.MaterialName = data[0]["FMaterialName"]?.ToString() ?? "";

        return true;
    }

    //扫描数量
    async Task<bool> ScanQtyBarcode(long tranId, string barcode)
    {
        var pdaData = GetPdaData(tranId);
        // A quantity of 0 means it is not yet set. A non-numeric scan throws below, so item
        // barcodes cannot be accepted until a quantity exists.
        if (pdaData.Package.Qty != 0)
        {
            return false;
        }
        if (!decimal.TryParse(barcode, out decimal qty))
        {
            throw Oops.Bah($"[{barcode}]请扫描数量");
        }
        pdaData.Package.Qty = qty;
        return true;
    }

    //扫描系统码
    async Task<bool> ScanSysBarcode(long tranId, string barcode)
    {
        var pdaData = GetPdaData(tranId);
        var barcodeService = App.GetService<BarBarcodeService>(ServiceProvider);
        var packageService = App.GetService<BarPackageService>(ServiceProvider);
        var barBarcode = await barcodeService.GetBarcodeAsync(barcode);
        if (barBarcode == null)
        {
            throw Oops.Bah(BarBarcodeErrorCode.BARCODE_1005, barcode);
        }
        // Items reloaded from an existing box are caught here as duplicates.
        if (pdaData.Barcodes.Exists(r => r.Id == barBarcode.Id))
        {
            throw Oops.Bah(BarBarcodeErrorCode.BARCODE_1006);
        }
        // Example: box quantity 10, already scanned 6, barcode quantity 5 gives 11, which exceeds
        // 10 and is rejected.
        var sumQty = pdaData.Barcodes.Sum(r => r.Qty);
        var thisQty = sumQty + barBarcode.Qty;
        if (thisQty > pdaData.Package.Qty)
        {
            throw Oops.Bah($"扫描数量超箱数量,箱数量[{pdaData.Package.Qty}],已扫描数量[{sumQty}],条码数量[{barBarcode.Qty}]");
        }
        // The item's material must equal the material taken from the customer mapping.
        if (barBarcode.MaterialNumber != pdaData.Package.MaterialNumber)
        {
            throw Oops.Bah($"条码物料为[{barBarcode.MaterialNumber}],与箱码物料[{pdaData.Package.MaterialNumber}]不一致,请检查");
        }

        // A barcode that already belongs to another box is rejected, and the error names that
        // box's barcode.
        if (barBarcode.ParentPackageId != null && barBarcode.ParentPackageId != 0)
        {
            var parentPackage = await packageService.GetAsync(new IdInput()
            {
                Id = barBarcode.ParentPackageId
            });

            throw Oops.Bah(BarBarcodeErrorCode.BARCODE_1007, parentPackage.PackageBarcode);
        }

        // The barcode is kept only in session state; nothing is saved until Submit.
        pdaData.Barcodes.Add(barBarcode);

        return true;
    }

    public override async Task Submit(long tranId)
    {
        var pdaData = GetPdaData(tranId);
        if (pdaData.Barcodes.Count == 0)
        {
            throw Oops.Bah($"没有提交的装箱数据");
        }
        var sumQty = pdaData.Barcodes.Sum(r => r.Qty);
        // Totals must match exactly. For example, a box of 10 with 8 scanned cannot be submitted.
        if (sumQty != pdaData.Package.Qty)
        {
            throw Oops.Bah($"扫描数量与箱数量不等,箱数量:[{pdaData.Package.Qty}],条码数量:[{sumQty}]");
        }
        var packageService = App.GetService<BarPackageService>(ServiceProvider);
        // An unsubmitted box with the same barcode is reused. If none exists, the session package
        // is inserted; otherwise only its quantity is written, and only when it differs.
        var oldPackage = await packageService.Rep.GetFirstAsync(r => (r.PackageBarcode == pdaData.Package.PackageBarcode && r.Status == PackageStatus.Create));
        if (oldPackage == null)
        {
            await packageService.Rep.InsertAsync(pdaData.Package);
        }
        else if (oldPackage.Qty != pdaData.Package.Qty)
        {
            oldPackage.Qty = pdaData.Package.Qty;
            await packageService.Rep.UpdateAsync(oldPackage);
        }
       
        // Runs after the package record has been written.
        await base.Submit(tranId);
    }

    public override async Task FieldModify(long tranId, string fieldKey, string fieldValue)
    {
        // Base handling runs before the box check.
        await base.FieldModify(tranId, fieldKey, fieldValue);
        var pdaData = GetPdaData(tranId);

       
        if (pdaData.Package == null)
        {
            throw Oops.Bah("请先扫描箱码");
        }
        // Only the qty key is handled here, case-insensitively. Unlike the scan stage, a typed
        // value replaces a quantity that is already set.
        if (fieldKey.Equals("qty", StringComparison.OrdinalIgnoreCase))
        {
            if (!decimal.TryParse(fieldValue, out decimal qty))
            {
                throw Oops.Bah($"[{fieldValue}]请扫描数量");
            }
            pdaData.Package.Qty = qty;
        }

        RefreshShow(tranId);
    }
}
