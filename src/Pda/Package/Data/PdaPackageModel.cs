/*
 * Runs a PDA packaging session. The first scanned barcode is looked up as a package barcode, and
 * that package's barcodes that are neither outbound nor deleted are loaded into the session. Each
 * later scan adds a single loose barcode. Every scan or delete changes the cached session data and
 * then calls RefreshShow, which rebuilds the display list and saves to Redis. Submit binds every
 * collected barcode id to the package and drops the cached bill data, so a package must have been
 * scanned before Submit is called.
 */
using Admin.NET.Core;
using Furion;
using Furion.FriendlyException;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using Newtonsoft.Json;

namespace Lanvirex.Application.Pda.Package.Data
{
    public class PdaPackageModel : PdaModelBase<PdaPackageData.PdaDataShow, PdaPackageData>
    {
        public override string Key { get; } = "Package";

        public override Type DataType { get; } = typeof(PdaPackageData);

        public override IPdaSchema BillSchema { get; }

        public PdaPackageModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override void Initialization()
        {
        }

        /// <summary>
        /// The display barcode list is cleared and rebuilt in full on every call, so removals show
        /// up. PackageNo stays null until a package has been scanned.
        /// </summary>
        public override void RefreshShow(long tranId)
        {
            var pdaData = GetPdaData(tranId);
            var pdaDataShow = GetPdaShow(tranId);
            pdaDataShow.PackageNo = pdaData.Package?.PackageBarcode;
            pdaDataShow.Barcodes.Clear();
            pdaData.Barcodes.ForEach(r =>
            {
                pdaDataShow.Barcodes.Add(new PdaPackageData.PdaPackageDataBarcodeInfo
                {
                    BarcodeId = r.Id,
                    Title = r.Barcode,
                    Label = r.MaterialNumber,
                    Value = r.MaterialName,
                    Qty = r.Qty
                });
            });

            // The session is saved only after the show object has been updated, so the cached copy
            // always holds the current list.
            DataCacheService.SaveRedis(Key, tranId);
        }

        public override async Task ScanBarcode(long tranId, string barcode)
        {
            var pdaData = GetPdaData(tranId);
            var packageService = App.GetService<BarPackageService>(ServiceProvider);
            var barcodeService = App.GetService<BarBarcodeService>(ServiceProvider);
            var barcodeRep = App.GetService<SqlSugarRepository<BarBarcode>>(ServiceProvider);
            // Until a package is set, whatever is scanned is treated as a package barcode, not an
            // item barcode.
            if (pdaData.Package == null)
            {
                var package =
                    await packageService.GetPackageByPackageBarcode(
                        new GetPackageByPackageBarcodeInput { PackageBarcode = barcode });
                if (package == null)
                {
                    throw Oops.Bah(BarErrorCode.BarPackage1005, barcode);
                }

                pdaData.Package = package;
                // Barcodes already bound to this package are preloaded, which leaves out outbound
                // and deleted ones. Submit later rebinds them along with any new scans.
                var barcodes = await barcodeRep.GetListAsync(r => r.ParentPackageId == package.Id && r.Status != BarcodeStatus.出库 && !r.IsDelete);
                foreach (var r in barcodes)
                {
                    pdaData.Barcodes.Add(r);
                }
            }
            else
            {
                var barcodeEntity = await barcodeService.GetBarcodeAsync(barcode);
                if (barcodeEntity == null)
                {
                    throw Oops.Bah(BarErrorCode.BarBarcode1005, barcode);
                }

                // A barcode already in the session is rejected, whether it was preloaded or
                // scanned before.
                if (pdaData.Barcodes.Exists(r => r.Id == barcodeEntity.Id))
                {
                    throw Oops.Bah(BarErrorCode.BarBarcode1006);
                }

                // Both null and 0 count as "no parent package". Any other parent blocks the scan,
                // and the error names that package's barcode.
                if (barcodeEntity.ParentPackageId != null && barcodeEntity.ParentPackageId != 0)
                {
                    var package = await packageService.GetAsync(new IdInput{Id = barcodeEntity.ParentPackageId});
                    throw Oops.Bah(BarErrorCode.BarBarcode1007, package.PackageBarcode);
                }
                
                pdaData.Barcodes.Add(barcodeEntity);
            }
            
            RefreshShow(tranId);
        }

        public override void DeleteBarcode(long tranId, long barcodeId)
        {
            var pdaData = GetPdaData(tranId);
            var barcodeEntity = pdaData.Barcodes.FirstOrDefault(r => r.Id == barcodeId);
            // An id that is not in the session raises an error instead of being ignored silently.
            if (barcodeEntity == null) throw Oops.Bah(BarErrorCode.BarBarcode1008);
            pdaData.Barcodes.Remove(barcodeEntity);
            
            RefreshShow(tranId);
        }

        public override async Task Submit(long tranId)
        {
            var pdaData = GetPdaData(tranId);
            var packageService = App.GetService<BarPackageService>(ServiceProvider);
            // The ids include the preloaded barcodes as well as the new scans. Package.Id is read
            // directly, so this needs an earlier successful package scan.
            await packageService.BindBarcodeAsync(new BarPackageBindBarcodeInput
            {
                BarcodeIds = pdaData.Barcodes.Select(r => r.Id).ToList(),
                PackageId = pdaData.Package.Id 
                
            });
            // The cache is cleared only after binding returns. If binding throws, the exception
            // skips this line and the session stays in place.
            DataCacheService.DelBillData(tranId);
        }

        public override void BillDataInitialization(IPdaData pdaData)
        {
        }
    }
}
