/*
 * Converts barcode records of one kind (BarBarcode) into another (BdBarcode), turning each text
 * code on the source record into the Id of a matching local record and throwing a localized error
 * when a lookup finds nothing. SyncBuildBarcode loads the BarBarcode rows of one build
 * transaction, converts each through ChangeBarcode and inserts the results in one batch.
 * ChangeBarcode may also write computed shelf-life dates back to the BarBarcode row.
 * SyncDisuseBarcode voids BdBarcode rows only when every one is still in 待入库 status, while
 * SyncDisuseBarBarcode passes Ids to BarBarcodeService.DisuseAsync. Repositories and services are
 * resolved from the injected provider on each call.
 */
using Admin.NET.Core;
using Furion;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Furion.Localization;
using Mapster;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Application.Proj
{
    /// <summary>
    /// 同步条码事件订阅
    /// </summary>
    public class SyncBarcodeSubscriber : ITransient
    {
        /// <summary>
        /// Used to resolve repositories and services inside each method rather than injecting them
        /// one by one.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// Checked for null before use; supplies the account stamped on each new BdBarcode.
        /// </summary>
        private readonly UserManager _userManager;
        public SyncBarcodeSubscriber(IServiceProvider serviceProvider, UserManager userManager)
        {
            _serviceProvider = serviceProvider;
            _userManager = userManager;
        }

        /// <summary>
        /// 生成建单条码
        /// </summary>
        /// <param name="buildTranId"></param>
        /// <returns></returns>
        public async Task SyncBuildBarcode(long buildTranId)
        {
            // An id of zero means no build transaction, so nothing is read or inserted.
            if (buildTranId == 0) return;
            var barcodeRep = App.GetService<SqlSugarRepository<BarBarcode>>(_serviceProvider);
            var barcodes = await barcodeRep.GetListAsync(r => r.BuildTranId == buildTranId);
            List<BdBarcode> alls = new List<BdBarcode>();
            foreach (var item in barcodes)
            {
                var bar = ChangeBarcode(item);
                // K3CloudStkInventory barcodes start as 已审核; all others keep the status Adapt
                // mapped across.
                if (bar.FuncKey == "K3CloudStkInventory")
                {
                    bar.Status = BdBarcodeStatus.已审核;
                }
                alls.Add(bar);
            }
            // The insert runs only after every conversion succeeds, so one failing barcode stops
            // the whole batch. BarBarcode updates already made by earlier ChangeBarcode calls are
            // not undone here.
            await barcodeRep.Change<BdBarcode>().InsertRangeAsync(alls);
        }
        /// <summary>
        /// 转换条码
        /// </summary>
        /// <param name="bar"></param>
        private BdBarcode ChangeBarcode(BarBarcode bar)
        {
            var bdRep = App.GetService<SqlSugarRepository<BdBarcode>>(_serviceProvider);
            // Adapt copies same-named properties; the steps below then overwrite the reference
            // fields with local Ids.
            var b = bar.Adapt<BdBarcode>();
            //来源单据
            if (new[] { "PUR_PurchaseOrder", "PRD_MO", "PBGK_RKSQ", "SAL_RETURNNOTICE" }.Contains(bar.SourceBillKey))
            {
                // Only these four source bill keys are linked. The row must match both the entry's
                // and the header's external id, and First yields null when nothing matches.
                var src = bdRep.Change<StkInNoticeEntry>().AsQueryable().LeftJoin<StkInNotice>((t1, t2) => t1.Id == t2.Id)
                      .Where((t1, t2) => t1.EsEntryId == bar.SourceBillEntryId && t2.EsId == bar.SourceBillId)
                      .Select((t1, t2) => new
                      {
                          t2.Id,
                          t2.BillNo,
                          t1.EntryId
                      }).First();
                if (src == null) throw Oops.Bah(L.Text["单据[{0}]未同步", bar.SourceBillNo]);
                b.SrcBillId = src.Id;
                b.SrcBillEntryId = src.EntryId;
                b.SrcBillNo = src.BillNo;
                b.SrcBillKey = "StkInNotice";
            }

            //检查物料
            var mat = bdRep.Change<BdMaterial>().GetFirst(r => r.Number == bar.MaterialNumber);
            if (mat == null) throw Oops.Bah(L.Text["物料不存在[{0}],请拉取物料", bar.MaterialNumber]);
            b.MaterialId = mat.Id;
            //物料为启用保质期管理,则 有效期至 必须要有值
            if (mat.IsKfPeriod)
            {
                if (bar.ExpiryDate == null) throw Oops.Bah(L.Text["物料[{0}]启用保质期管理，请录入有效期至", bar.MaterialName]);

                b.ExpiryDate = bar.ExpiryDate;
                //当生产日期为空时，按物料档案的保质期推算生产日期
                int diffDay = 0;
                if (bar.ProduceDate == null)
                {
                    switch (mat.ExpUnit)
                    {
                        case ExpUnit.日:
                            diffDay = mat.ExpPeriod;
                            break;

                        case ExpUnit.月:
                            // diffDay is the real day count back from expiry, so ExpPeriod 12 in
                            // months gives 365 or 366 depending on whether a leap day falls in
                            // that span. If ExpUnit matches no case, diffDay stays 0 and
                            // ProduceDate equals ExpiryDate.
                            diffDay = (int)(bar.ExpiryDate!.Value - bar.ExpiryDate!.Value.AddMonths(0 - mat.ExpPeriod)).TotalDays;
                            break;

                        case ExpUnit.年:
                            diffDay = (int)(bar.ExpiryDate!.Value - bar.ExpiryDate!.Value.AddYears(0 - mat.ExpPeriod)).TotalDays;
                            break;
                    }
                    // The cast drops any fractional day from TotalDays.
                    b.ProduceDate = b.ExpiryDate!.Value.AddDays(0 - diffDay);
                }
                else
                {
                    b.ProduceDate = bar.ProduceDate;
                }
                // The computed dates and the material's period are written back to the source
                // BarBarcode, and Update saves it straight away, before the batch insert in
                // SyncBuildBarcode.
                bar.ProduceDate = b.ProduceDate;
                bar.ExpiryDate = b.ExpiryDate;
                bar.ExpPeriod = mat.ExpPeriod;
                // The barcode's own unit is kept when the material has none.
                bar.ExpUnit = mat.ExpUnit ?? bar.ExpUnit;
                bdRep.Change<BarBarcode>().Update(bar);
            }
            else
            {
                // Materials without shelf-life management get both dates cleared, even if the
                // source record has them.
                b.ProduceDate = null;
                b.ExpiryDate = null;
            }

            // Barcode-level expiry is checked separately from the material-level shelf-life flag
            // above.
            if (mat.IsBarcodeKfPeriod)
            {
                if (bar.BarcodeExpiryDate == null) throw Oops.Bah(L.Text["物料[{0}]启用条码保质期管理，请录入条码有效期至", bar.MaterialName]);
                b.BarcodeExpiryDate = bar.BarcodeExpiryDate;
            }

            if (!string.IsNullOrEmpty(bar.UnitNumber))
            {
                //检查单位
                var unit = bdRep.Change<BdUnit>().GetFirst(r => r.EsNumber == bar.UnitNumber);
                if (unit == null) throw Oops.Bah(L.Text["计量单位不存在[{0}],请拉取计量单位", bar.UnitNumber]);
                b.UnitId = unit.Id;
            }

            //检查库区
            if (!string.IsNullOrEmpty(bar.StockNumber))
            {
                // The area must belong to the warehouse whose EsNumber equals bar.OrgNumber, so
                // the same area code under another warehouse is rejected.
                var stock = bdRep.Change<BdWhArea>().AsQueryable().LeftJoin<BdWarehouse>((t1, t2) => t1.WarehouseId == t2.Id)
                    .Where((t1, t2) => t1.EsNumber == bar.StockNumber && t2.EsNumber == bar.OrgNumber)
                    .Select((t1, t2) => t1)
                    .First();
                if (stock == null) throw Oops.Bah(L.Text["库区[{0}],仓库[{1}]不存在,请拉取库区", bar.StockNumber, bar.OrgNumber]);
                b.WhAreaId = stock.Id;
            }
            //检查仓位
            if (!string.IsNullOrEmpty(bar.StockLocId))//库位id
            {
                // The location is matched by its external id and must also sit under the given
                // area and warehouse codes.
                var stockLoc = bdRep.Change<BdWhLoc>().AsQueryable()
                     .LeftJoin<BdWarehouse>((t1, t2) => t1.WarehouseId == t2.Id).LeftJoin<BdWhArea>((t1, t2, t3) => t1.WhAreaId == t3.Id)
                     .Where((t1, t2, t3) => t1.EsId == bar.StockLocId && t3.EsNumber == bar.StockNumber && t2.EsNumber == bar.OrgNumber)
                     .Select((t1, t2, t3) => t1)
                     .First();
                if (stockLoc == null) throw Oops.Bah(L.Text["仓位不存在[{0}],请拉取仓位", bar.StockLocId]);
                b.WhLocId = stockLoc.Id;
            }
            //检查货主
            if (!string.IsNullOrEmpty(bar.OwnerNumber))
            {
                var owner = bdRep.Change<BdOwner>().GetFirst(r => r.EsNumber == bar.OwnerNumber);
                if (owner == null) throw Oops.Bah(L.Text["货主不存在[{0}],请拉取货主", bar.OwnerNumber]);
                b.OwnerId = owner.Id;
            }
            //检查组织
            if (!string.IsNullOrEmpty(bar.OrgNumber))
            {
                // OrgNumber is looked up among warehouses, and the match sets WarehouseId.
                var org = bdRep.Change<BdWarehouse>().GetFirst(r => r.EsNumber == bar.OrgNumber);
                if (org == null) throw Oops.Bah(L.Text["组织不存在[{0}],请拉取组织", bar.OrgNumber]);
                b.WarehouseId = org.Id;
            }

            if (!string.IsNullOrEmpty(bar.SupplierNumber))
            {
                var supplier = bdRep.Change<BdSupplier>().GetFirst(r => r.EsNumber == bar.SupplierNumber);
                if (supplier == null) throw Oops.Bah(L.Text["供应商不存在[{0}],请拉取供应商", bar.SupplierNumber]);
                b.SupplierId = supplier.Id;
            }

            b.PackageNo = bar.ExtStr01;

            // For K3CloudBdMaterial the area, location, warehouse and owner are replaced by fixed
            // records found by Number rather than EsNumber, overriding any values resolved above.
            if (bar.FuncKey == "K3CloudBdMaterial")
            {
                var stock = bdRep.Change<BdWhArea>().GetFirst(row => row.Number == "2D1-100");
                if (stock == null) throw Oops.Bah("没有找到库区[2D1-100]");
                b.WhAreaId = stock.Id;

                var stockLoc = bdRep.Change<BdWhLoc>().GetFirst(row => row.Number == "2D1-100");
                if (stockLoc == null) throw Oops.Bah("没有找到库位[2D1-100]");
                b.WhLocId = stockLoc.Id;

                var warehouse = bdRep.Change<BdWarehouse>().GetFirst(row => row.Number == "100");
                if (warehouse == null) throw Oops.Bah("没有找到仓库[100]");
                b.WarehouseId = warehouse.Id;

                var owner = bdRep.Change<BdOwner>().GetFirst(row => row.Number == "100");
                if (owner == null) throw Oops.Bah("没有找到货主[100]");
                b.OwnerId = owner.Id;
            }

            if (_userManager != null) b.CreateUserAccount = _userManager.Account;
            return b;
        }

        /// <summary>
        /// 作废条码
        /// </summary>
        /// <param name="barcodes"></param>
        /// <returns></returns>
        public async Task SyncDisuseBarcode(List<BarBarcode> barcodes)
        {
            var bdRep = App.GetService<SqlSugarRepository<BdBarcode>>(_serviceProvider);
            // Rows are matched by Id, so this relies on each BdBarcode carrying the same Id as its
            // BarBarcode. Ids with no BdBarcode row are skipped without error.
            var barIds = barcodes.Select(r => r.Id);
            var bdBarcodes = await bdRep.GetListAsync(r => barIds.Contains(r.Id));
            // A single barcode past 待入库 blocks the whole list, and the error names every such
            // barcode.
            var exceptBcs = bdBarcodes.Where(u => u.Status != BdBarcodeStatus.待入库).ToList();
            if (exceptBcs.Any())
                throw Oops.Bah(L.Text["条码：{0} 非初始状态,不能作废", string.Join(",", exceptBcs.Select(u => u.Barcode))]);
            bdBarcodes.ForEach(r => r.Status = BdBarcodeStatus.作废);
            // All matched rows are saved as 作废 in one update.
            await bdRep.UpdateRangeAsync(bdBarcodes);
        }
        /// <summary>
        /// 作废条码
        /// </summary>
        /// <param name="barcodes"></param>
        /// <returns></returns>
        public async Task SyncDisuseBarBarcode(List<BdBarcode> barcodes)
        {
            var bdRep = App.GetService<SqlSugarRepository<BarBarcode>>(_serviceProvider);
            var barIds = barcodes.Select(r => r.Id);
            // Voiding is left to BarBarcodeService.DisuseAsync, which receives the Ids of the
            // given BdBarcode rows.
            await App.GetService<BarBarcodeService>(_serviceProvider).DisuseAsync(new BarBarcodeDisuseInput() { BarcodeIds = barIds.ToList() });
        }
    }
}
