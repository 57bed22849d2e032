/*
 * Runs a scanner session for project packages where the package barcode can itself create the
 * package. A first scan matching a known package loads it with its unsubmitted barcodes; otherwise
 * the customer material number and quantity are cut from the scanned text, the material is looked
 * up in the K3Cloud customer-material mapping, and a new package is inserted at once. Later scans
 * add item barcodes after duplicate, quantity, material and binding checks, and Submit requires
 * the total to equal the package quantity before deferring to the base class.
 */
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Pda.Package.Data;

/// <summary>
/// 项目箱码扫描
/// </summary>
public class ProjPrivibexPackageModel : PdaPackageModel
{
    /// <summary>
    /// Resolved in the constructor and used only to query the customer-material mapping when a
    /// scanned package barcode is unknown.
    /// </summary>
    protected K3CloudInterface K3CloudInterface { get; }
    
    /// <summary>
    /// Falls back to 0 when the user has no UserId claim; a non-numeric claim makes long.Parse
    /// throw.
    /// </summary>
    protected long CurUserId => App.User.FindFirst("UserId")?.Value==null? 0 : long.Parse(App.User.FindFirst("UserId")?.Value);
    protected string CurUserName => App.User.FindFirst("Account")?.Value;

    public override string Key => "projPrivibexPackage";
    public ProjPrivibexPackageModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
        K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
    }
    
    public override void RefreshShow(long tranId)
    {
        base.RefreshShow(tranId);
        var pdaPackageData = GetPdaData(tranId);
        var pdaPackageDataShow = GetPdaShow(tranId);
        pdaPackageDataShow.Properties["客户编码"] = pdaPackageData.Package.FMapNumber;
        pdaPackageDataShow.Properties["物料编码"] = pdaPackageData.Package.MaterialNumber;
        pdaPackageDataShow.Properties["箱数量"] = pdaPackageData.Package.Qty;
    }
    
    public override async Task ScanBarcode(long tranId, string barcode)
    {
        var pdaPackageData = GetPdaData(tranId);
        var packageService = App.GetService<BarPackageService>(ServiceProvider);
        var barcodeService = App.GetService<BarBarcodeService>(ServiceProvider);
        var barcodeRep = App.GetService<SqlSugarRepository<BarBarcode>>(ServiceProvider);
        if (pdaPackageData.Package == null)
        {
            var package = await packageService.GetPackageByPackageBarcode(
                new GetPackageByPackageBarcodeInput() {PackageBarcode = barcode});
            if (package != null)
            {
                pdaPackageData.Package = package;
                var pkgBarcodeList = await barcodeRep.GetListAsync(r => r.ParentPackageId == package.Id && r.Status!=BarcodeStatus.Submit &&  r.IsDelete ==false);
                foreach (var b in pkgBarcodeList)
                {
                    pdaPackageData.Barcodes.Add(b);
                }
            }
            else
            {
                // The scanned text needs at least 11 characters or Substring throws: the last 10
                // are the customer material number and the 4 from index 7 are the quantity.
                var mapNumber = barcode.Substring(barcode.Length - 10, 10);
                var qtyStr = barcode.Substring(7, 4);
                var client = K3CloudInterface.GetK3CloudClient();
                // The filter strips hyphens from the stored number before comparing, so a stored
                // 12-3456-7890 matches a scanned 1234567890; single quotes are doubled to keep the
                // value a valid SQL string literal.
                QueryBillParam queryBillParam = new QueryBillParam()
                {
                    FormId = "SAL_CustMatMapping",
                    FieldKeys = new List<string>()
                    {
                        "FCustMatNo",
                        "FCustMatName",
                        "FID AS FID",
                        "FEntity_FEntryID AS FEntryID",
                        "FMaterialId.FMasterId AS FMaterialId",
                        "FMaterialId.FNumber AS FMaterialNumber",
                        "FMaterialId.FName AS FMaterialName"
                    },
                    Filters = new List<QueryFilter>()
                    {
                    },
                    CustomFilter = "REPLACE(FCustMatNo, '-', '') = '"+mapNumber.Replace("'", "''")+"'",
                    Orders= new List<QueryOrder>()
                    {
                    },
                    PageNo = 0,
                    PageSize = 0,
                };
                var head= await client.QueryBillData(queryBillParam);
                // When several mapping rows match, only the first supplies the material fields.
                if (head.Count <= 0)
                {
                    throw Oops.Bah($"没有找到客户物料号[{mapNumber}]");
                }
                // Example: a quantity field of 2500 gives Qty 2.5. The package is written to the
                // database here, before any item barcode is scanned, with status New and no
                // parent.
                var newPackage = new BarPackage()
                {
                    CreateTime = DateTime.Now,
                    CreateUserId = CurUserId,
                    CreateUserName = CurUserName,
                    Status = PackageStatus.New,
                    ParentPackageId = 0,
                    ParentPackageIds = packageService.CreateNewParentPackageIds(0).Result,
                    BuildTranId = tranId,
                    FMapNumber = head[0]["FCustMatNo"]?.ToString()??"",
                    FMapName = head[0]["FCustMatName"]?.ToString()??"",
                    MaterialId = head[0]["FMaterialId"]?.ToString()??"",
                    MaterialNumber = head[0]["FMaterialNumber"]?.ToString()??"",
                    MaterialName = head[0]["FMaterialName"]?.ToString()??"",
                    Qty = Convert.ToDecimal(qtyStr)/1000,
                    PackageBarcode = barcode,
                };
                await packageService.Rep.InsertAsync(newPackage);
                pdaPackageData.Package = newPackage;
            }
        }
        else
        {
            // 已经存在则是条码
            var nextBarcode = await barcodeService.GetBarcodeAsync(barcode);
            if (nextBarcode == null)
            {
                throw Oops.Bah(ErrorCodes.BarBarcodeErrorCode.BARCODE_1005, barcode);
            }

            // 检查是否重复扫码
            var existsBarcode = pdaPackageData.Barcodes.Exists(r => r.Id == nextBarcode.Id);
            if (existsBarcode)
            {
                throw Oops.Bah(ErrorCodes.BarBarcodeErrorCode.BARCODE_1006);
            }
            
            // 检查数量
            var sumQty = pdaPackageData.Barcodes.Sum(r => r.Qty);
            var qty = sumQty +nextBarcode.Qty;
            // Example: package Qty 10 with 8 already scanned rejects a barcode of 3 (11 > 10) but
            // accepts one of 2.
            if (qty > pdaPackageData.Package.Qty)
            {
                throw Oops.Bah($"扫描数量超箱数量,箱数量[{pdaPackageData.Package.Qty}],已扫描数量[{sumQty}],条码数量[{nextBarcode.Qty}]");
            }

            // Materials are matched by number text here, not by MaterialId.
            if (nextBarcode.MaterialNumber != pdaPackageData.Package.MaterialNumber)
            {
                throw Oops.Bah($"条码物料为[{nextBarcode.MaterialNumber}],与箱码物料[{pdaPackageData.Package.MaterialNumber}]不一致,请检查");
            }
            
            // 已经存在其他箱码
            if (nextBarcode.ParentPackageId is > 0)
            {
                // A barcode already bound to another package is rejected, naming that package's
                // barcode in the error.
                var o = await packageService.GetAsync(new IdInput()
                {
                    Id = nextBarcode.ParentPackageId
                });
                throw Oops.Bah(ErrorCodes.BarBarcodeErrorCode.BARCODE_1007, o.PackageBarcode);
            }

            pdaPackageData.Barcodes.Add(nextBarcode);
        }

        RefreshShow(tranId);
    }

    /// <summary>
    /// Only the exact-total rule is added; binding and clearing the session are left to
    /// base.Submit, which is skipped when the totals differ.
    /// </summary>
    public override Task Submit(long tranId)
    {
        
        var pdaPackageData = GetPdaData(tranId);
        var sumQty = pdaPackageData.Barcodes.Sum(r => r.Qty);
        if (sumQty != pdaPackageData.Package.Qty)
        {
            throw Oops.Bah($"扫描数量与箱数量不等,箱数量:[{pdaPackageData.Package.Qty}],条码数量:[{sumQty}]");
        }

        return base.Submit(tranId);
    }
}
