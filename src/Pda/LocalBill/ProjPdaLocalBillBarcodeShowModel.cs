/*
 * Extends the project local-bill model so the PDA display lists only scanned lines and the printed
 * barcodes still pending for them. GetTotalShowDetails returns the scan lines unchanged when
 * IsMakeBill is set; otherwise it copies each line that has a positive scanned quantity and can
 * then drop lines that are already fully scanned. RefreshShow runs the base refresh first, then
 * rebuilds PrintsBarcodes from the same PDA data.
 */
using Lanvirex.Application.ExternalSystem;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.LocalBill;
using Lanvirex.Application.Pda.LocalBill.Link;
using Lanvirex.Application.Proj;
using Lanvirex.Application.Service.Contract;
using Lanvirex.Application.Service.Proj.ProjStkInvBal;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using SqlSugar;
using System.Diagnostics.CodeAnalysis;

namespace Lanvirex.Application.Pda.LocalBill
{
    public abstract class ProjPdaLocalBillBarcodeShowModel<TS, TT, TSE, TTE> : ProjPdaLocalBillModel<TS, TT, TSE, TTE>
        where TS : BillEntityBase, new()
        where TT : BillEntityBase, new()
        where TSE : EntryEntityBase, new()
        where TTE : EntryEntityBase, new()
    {
        protected ProjPdaLocalBillBarcodeShowModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override List<PdaLocalBillScanDetail> GetTotalShowDetails(long tranId, List<PdaLocalBillScanDetail> scanDetails)
        {
            // With IsMakeBill set, the caller's list itself is returned: nothing is filtered and
            // no line is copied.
            if (Config.BillParams.IsMakeBill)
                return scanDetails;
            else
            {
                List<PdaLocalBillScanDetail> total = new List<PdaLocalBillScanDetail>();
                foreach (var detail in scanDetails)
                {
                    // Lines with zero or negative ScanQty are never shown.
                    if (detail.ScanQty <= 0)
                        continue;
                    // Adapt makes a new object, so removing or altering entries in total leaves
                    // the stored scan details untouched.
                    total.Add(detail.Adapt<PdaLocalBillScanDetail>());
                }

                if (GetPdaData(tranId).IsHideFinishScanQty)
                {
                    // Example: with Qty 10, a ScanQty of 10 or 12 is removed and a ScanQty of 9
                    // stays. ToList takes a snapshot first, because removing from total while
                    // enumerating a Where over it would throw.
                    total.Where(detail => detail.ScanQty >= detail.Qty).ToList()
                        .ForEach(r => total.Remove(r));
                }
                return total;
            }
        }

        public override void RefreshShow(long tranId)
        {
            base.RefreshShow(tranId);
            var pdaData = GetPdaData(tranId);
            var pdaShow = GetPdaShow(tranId);

            //设置条码列表
            List<long> scanSrcEntryIds = pdaData.ScanDetails.Where(r => r.ScanQty > 0).Select(r => string.IsNullOrEmpty(r.SrcBillEntryId) ? 0 : long.Parse(r.SrcBillEntryId)).ToList();
            // Keeps printed barcodes whose source entry belongs to a line with ScanQty above 0 and
            // that are not yet in BarcodeList. Scan lines with an empty SrcBillEntryId map to 0.
            // Example: scanned entries {5}, printed barcodes A and B on entry 5 and C on entry 6,
            // with A already scanned; only B remains.
            pdaShow.PrintsBarcodes = pdaData.PrintsBarcodes
                .Where(m => m.SrcBillEntryId != null && scanSrcEntryIds.Contains(m.SrcBillEntryId.Value))
                .Where(m => pdaData.BarcodeList.All(r => r.Barcode.Id != m.Id)).ToList();
        }

    }
}
