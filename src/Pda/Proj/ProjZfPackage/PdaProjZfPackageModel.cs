/*
 * Drives a PDA flow that confirms every box on a pallet by scanning. The first scan loads a pallet
 * in Create status together with its Normal boxes. Later scans add boxes, each of which must
 * belong to that pallet and must not repeat. Submit requires every bound box to have been scanned,
 * then inserts a ZfPackageLog row. State lives in the per-transaction data, and RefreshShow copies
 * it into the screen model after each scan. Lookup, field selection, delete and return-data submit
 * throw NotSupportedException.
 */
using Furion;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Core.Entity;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Proxy.Dto;
using Lanvirex.Application.Pda.Proj;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using SqlSugar;

namespace Lanvirex.Application.Pda.Proj.ProjZfPackage
{
    /// <summary>
    /// PDA自定义机种栈板业务
    /// </summary>
    public class PdaProjZfPackageModel : PdaModelBillBase<PdaProjZfPackageShow, PdaProjZfPackageData>
    {
        public override string Key { get; } = "PdaProjZfPackageModel";
        public override IPdaSchema BillSchema { get; } = new PdaSchema();

        /// <summary>
        /// Resolved again from the injected provider on every access.
        /// </summary>
        protected K3CloudInterface K3CloudInterface => App.GetService<K3CloudInterface>(ServiceProvider);

        public PdaProjZfPackageModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {

        }
        
        public override void Initialization()
        {
           
        }
        
        
        /// <summary>
        /// Clears and rebuilds the box cells each time, so the screen mirrors the data exactly.
        /// Each cell's Id is the barcode Id as text, and its Title is the barcode.
        /// </summary>
        public override void RefreshShow(long tranId)
        {
            PdaProjZfPackageData pdaData = GetPdaData(tranId);
            PdaProjZfPackageShow pdaShow = GetPdaShow(tranId);
            pdaShow.Package = pdaData.Package;
            pdaShow.Barcodes.Clear();
            pdaData.Barcodes?.ForEach(r =>
            {
                pdaShow.Barcodes.Add(new PdaApiVanCell() { Id = r.Id + "", Title = r.Barcode  });
            });
        }

        public override void BillDataInitialization(IPdaData pdaData, bool isNotReset)
        {
             
        }

        /// <summary>
        /// The meaning of the scanned value depends on state: it is a pallet while Package is null,
        /// and a box afterwards.
        /// </summary>
        public override async Task ScanBarcode(long tranId, string barcode)
        {
            PdaProjZfPackageData pdaData = GetPdaData(tranId);
            if (pdaData.Package == null)
            {
                // Only pallets in Create status are accepted.
                var package = await Rep.Change<BarPackage>().GetFirstAsync(r => r.PackageBarcode == barcode && r.Status == PackageStatus.Create);
                if (package == null)
                {
                    throw Oops.Bah($"没有找到栈板[{barcode}]");
                }
                var barcodes = await Rep.Change<BarBarcode>().AsQueryable().Where(r => r.ParentPackageId == package.Id && r.Status == BarcodeStatus.Normal).ToListAsync();
                // Rejecting an empty pallet before storing anything leaves Package null, so the
                // next scan is again treated as a pallet.
                if (barcodes.Count <= 0)
                {
                    throw Oops.Bah("栈板没有绑定箱");
                }
                pdaData.Package = package;
                pdaData.PackageBarcodes = barcodes;
                // Header fields are copied from the first bound box, so a pallet holding mixed
                // materials shows only the first box's values.
                pdaData.Package.SourceBillNo = barcodes[0].SourceBillNo;
                pdaData.Package.MaterialNumber = barcodes[0].MaterialNumber;
                pdaData.Package.MaterialName = barcodes[0].MaterialName;
            }
            else
            {
                // The box is found by barcode among all Normal boxes, then checked for duplicates
                // and for membership in the pallet.
                var bar = await Rep.Change<BarBarcode>().GetFirstAsync(r => r.Barcode == barcode && r.Status == BarcodeStatus.Normal);
                if (bar == null)
                {
                    throw Oops.Bah($"没有找到箱[{barcode}]");
                }
                if (pdaData.Barcodes.Any(r => r.Id == bar.Id))
                {
                    throw Oops.Bah($"箱码[{barcode}]已扫描");
                }
                var barIds = pdaData.PackageBarcodes.Select(r => r.Id).ToList();
                // Membership is checked against the list captured at the pallet scan, so boxes
                // bound afterwards are rejected.
                if (!barIds.Contains(bar.Id))
                {
                    throw Oops.Bah($"箱[{barcode}]不在栈板[{pdaData.Package.PackageBarcode}]里");
                }
                pdaData.Barcodes.Add(bar);
            }
            // Runs after both branches so the screen reflects the pallet or the newly added box.
            RefreshShow(tranId);
        }

        public override Task<List<PdaLookupOutput>> LookupQuery(long tranId, string lookupKey, string lookupValue)
        {
            throw new NotSupportedException();
        }

        public override Task SelectLookupData(long tranId, string lookupKey, string valueKey)
        {
            throw new NotSupportedException();
        }
        public override Task SelectFieldData(long tranId, string fieldKey, string fieldValue)
        {
            throw new NotSupportedException();
        }

        public override Task DeleteData(long tranId, string dataKey, string valueKey)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Checks the steps in order: pallet scanned, at least one box scanned, then no bound box
        /// left unscanned.
        /// </summary>
        public override async Task Submit(long tranId, string submitKey, object submitData, bool isRepeat)
        {
            PdaProjZfPackageData pdaData = GetPdaData(tranId);
            if (pdaData.Package == null)
            {
                throw Oops.Bah("请先扫描栈板");
            }
            if (pdaData.Barcodes == null || pdaData.Barcodes.Count <= 0)
            {
                throw Oops.Bah("请扫描箱");
            }

            var ids = pdaData.Barcodes.Select(r => r.Id).ToList();
            // For example, with 10 bound boxes and 8 scanned, this finds 2 and the error reports
            // [2].
            var barData = pdaData.PackageBarcodes.Where(r => !ids.Contains(r.Id)).ToList();
            if (barData.Count > 0)
            {
                throw Oops.Bah($"栈板还有[{barData.Count}]个箱码没扫描");
            }
            // The log stores the scanned barcodes joined by commas, in scan order.
            ZfPackageLog log = new ZfPackageLog()
            {
                PackageId = pdaData.Package.Id,
                PackageBarcode = pdaData.Package.PackageBarcode,
                Barcodes = String.Join(",", pdaData.Barcodes.Select(r => r.Barcode).ToList()),
            };
            await Rep.Change<ZfPackageLog>().InsertAsync(log);
        }

        public override Task<object> SubmitReturnData(long tranId, string submitKey, object submitData, bool isRepeat)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Empty schema that satisfies the base class's BillSchema.
        /// </summary>
        public class PdaSchema : IPdaSchema
        {
        }
    }
}
