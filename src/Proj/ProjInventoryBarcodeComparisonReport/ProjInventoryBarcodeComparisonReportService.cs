/*
 * Serves a paged report and an adjustment endpoint over labels and stock. The report compares
 * summed stock quantity with the summed quantity of Status=5 labels for each material and batch,
 * and keeps only rows that differ. The adjustment takes signed differences per material, batch,
 * date and location. It raises the first matching label or drains matching labels in query order,
 * mirrors each change onto the second label table row with the same code, and queues a log row per
 * change. The queued updates and log inserts are written in four batches only after every input
 * row has been processed.
 */
using Admin.NET.Core;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Furion.Localization;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Proj.ProjInventoryBarcodeComparisonReport.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using SqlSugar;
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application.Proj.ProjInventoryBarcodeComparisonReport
{
    [ApiDescriptionSettings("默认业务分组", Name = "ProjInventoryBarcodeComparisonReport", Order = 100)]
    public class ProjInventoryBarcodeComparisonReportService : LanvirexBaseService<StkInventory, ProjInventoryBarcodeComparisonInput, ProjInventoryBarcodeComparisonOutput>, IDynamicApiController, ITransient
    {
        /// <summary>
        /// Raw client used only by PageAsync for the hand-written SQL; the repositories below serve
        /// AdjustBarcodeQuantity.
        /// </summary>
        private readonly ISqlSugarClient _db;
        /// <summary>
        /// Labels queried and updated by AdjustBarcodeQuantity; named _rep although the base class
        /// receives the StkInventory repository.
        /// </summary>
        private readonly SqlSugarRepository<BdBarcode> _rep;
        /// <summary>
        /// Second label table, matched to a BdBarcode row by equal Barcode text and changed by the
        /// same amount.
        /// </summary>
        private readonly SqlSugarRepository<BarBarcode> _barBarcode;
        /// <summary>
        /// This and the next repository only receive inserts: one log row per label change queued
        /// in AdjustBarcodeQuantity.
        /// </summary>
        private readonly SqlSugarRepository<BdBarcodeLog> _bdBarcodeLog;
        private readonly SqlSugarRepository<BarBarcodeLog> _barBarcodeLog;

        /// <summary>
        /// The extra repositories are resolved from the service provider; GetService returns null
        /// for an unregistered type, so each must be registered for AdjustBarcodeQuantity to work.
        /// </summary>
        public ProjInventoryBarcodeComparisonReportService(ISqlSugarClient db, IServiceProvider serviceProvider, SqlSugarRepository<StkInventory> req) : base(serviceProvider, req)
        {
            _db = db;
            _rep = serviceProvider.GetService<SqlSugarRepository<BdBarcode>>();
            _barBarcode = serviceProvider.GetService<SqlSugarRepository<BarBarcode>>();
            _bdBarcodeLog = serviceProvider.GetService<SqlSugarRepository<BdBarcodeLog>>();
            _barBarcodeLog = serviceProvider.GetService<SqlSugarRepository<BarBarcodeLog>>();
        }
        /// <summary>
        /// 分页查询【即时库存与标签对比】
        /// </summary>
        public override async Task<SqlSugarPagedList<ProjInventoryBarcodeComparisonOutput>> PageAsync(ProjInventoryBarcodeComparisonInput input)
        {

            // Inv sums stock from v_stkInventory per material and batch, and Bar sums Qty of
            // Bd_Barcode rows with Status=5 per material and batch. The left join keeps stock rows
            // without labels, and isnull turns their missing BarcodeQty into 0. Example: InvQty 10
            // and BarcodeQty 7 give Difference -3. Labels for a material and batch with no stock
            // row never appear, because the join starts from Inv. The name filters are added
            // around the raw query as substring matches, and only for non-empty input.
            var data=await _db.SqlQueryable<ProjInventoryBarcodeComparisonOutput>(@$"
select Inv.*,Bar.BarcodeQty,isnull(BarcodeQty,0)-isnull(InvQty,0) [Difference] from 
(select MaterialId,MaterialNumber,MaterialName,BatchNo,sum(Qty) InvQty from v_stkInventory 
group by MaterialId,MaterialNumber,MaterialName,BatchNo)Inv
left join
(select MaterialId,BatchNo,sum(Qty)BarcodeQty from Bd_Barcode 
where  Status=5
group by MaterialId,BatchNo)Bar
on Inv.MaterialId=Bar.MaterialId
and Inv.BatchNo=Bar.BatchNo
where isnull(BarcodeQty,0)-isnull(InvQty,0)<>0
").WhereIF(!string.IsNullOrEmpty(input.MaterialNumber), p => p.MaterialNumber.Contains(input.MaterialNumber))
    .WhereIF(!string.IsNullOrEmpty(input.MaterialName), p => p.MaterialName.Contains(input.MaterialName))
    .ToPagedListAsync(input.Page, input.PageSize);
            return data;
        }
        /// <summary>
        /// Each input row carries a signed Qty: positive adds to label quantities, negative
        /// removes, and zero skips the row; a localized completion text is returned even when
        /// nothing matched.
        /// </summary>
        [HttpPost("adjustBarcodeQuantity")]
        public async Task<string> AdjustBarcodeQuantity(AdjustBarcodeQuantityInput input)
        {
            // List is read without a null check, so the request must carry one; an empty list
            // writes nothing.
            if (input.List.Count > 0)
            {
                //总标签表
                List<BdBarcode> bdbarcodeList = new List<BdBarcode>();
                //关联库存标签表
                List<BarBarcode> barBarcodeList = new List<BarBarcode>();
                //标签日志表
                List<BdBarcodeLog> barcodeLogList = new List<BdBarcodeLog>();
                //库存标签日志表
                List<BarBarcodeLog> barBarcodeLogList = new List<BarBarcodeLog>();
                // Rows are handled one after another, with one label query per row plus one
                // second-table query per label touched.
                foreach (var item in input.List)
                {
                    if (item.Qty != 0)
                    {
                        // Labels must match all six key fields exactly and have status 二维码解析; no
                        // ordering is applied, so the database's row order decides which label is
                        // raised or drained first.
                        var barcodeList = await _rep.AsQueryable().Where(x => x.MaterialId == item.MaterialId && x.BatchNo == item.BatchNo && x.ProduceDate == item.ProduceDate && x.WarehouseId == item.WarehouseId && x.WhAreaId == item.WhAreaId && x.WhLocId == item.WhLocId && x.Status == BdBarcodeStatus.二维码解析).ToListAsync();

                        // A row whose matching labels total zero, or that matches none, is skipped
                        // entirely, so a gain never lands where no label currently holds quantity.
                        if (barcodeList.Sum(t => t.Qty) != 0)
                        {
                            decimal diffQty = 0;
                            //补货
                            if (item.Qty > 0)
                            {
                                //差异数量 = 库存数 - 标签数              减去现在标签的数量   则为正数
                                diffQty = item.Qty;
                                // The whole gain goes onto the first matched label and the others
                                // stay as they are. Example: labels 4 and 6 with Qty 3 become 7
                                // and 6.
                                if (barcodeList.Count > 0)
                                {
                                    BdBarcode model = barcodeList[0];
                                    model.Qty = model.Qty + diffQty;
                                    bdbarcodeList.Add(model);
                                    barcodeLogList.Add(BdBarcodeLogAdd(model, model.Qty + diffQty));

                                    // Looked up by Barcode text alone; FirstAsync returns null
                                    // when nothing matches, which the following check handles.
                                    var barBarcode = await _barBarcode.AsQueryable().Where(x => x.Barcode == model.Barcode).FirstAsync();
                                    if (barBarcode != null)
                                    {
                                        barBarcode.Qty = barBarcode.Qty + diffQty;
                                        barBarcodeList.Add(barBarcode);
                                        barBarcodeLogList.Add(BarBarcodeLogAdd(barBarcode, model.Qty + diffQty));
                                    }
                                }
                            }
                            //盘亏
                            if (item.Qty < 0)
                            {
                                // diffQty holds the positive amount still to remove, and labels
                                // are drained in list order. Example: labels 4 and 6 with Qty -5:
                                // the first drops to 0, leaving 1, and the second drops to 5.
                                diffQty = -item.Qty;
                                foreach (var v in barcodeList)
                                {
                                    // One query per label, issued for every label in the list.
                                    var barBarcode = await _barBarcode.AsQueryable().Where(x => x.Barcode == v.Barcode).FirstAsync();
                                    // As in the gain path, a label with no linked stock label only
                                    // has its own quantity changed.
                                    if (diffQty >= v.Qty)
                                    {
                                        //剩多少
                                        diffQty = diffQty - v.Qty;
                                        //有多少扣完多少
                                        if (barBarcode != null) barBarcode.Qty -= v.Qty;
                                        // Reached when the label holds no more than the remaining
                                        // shortage, an exact match included, so the label is
                                        // emptied to 0 rather than going negative.
                                        v.Qty = 0;
                                        if (barBarcode != null) barBarcodeLogList.Add(BarBarcodeLogAdd(barBarcode, 0));

                                        barcodeLogList.Add(BdBarcodeLogAdd(v, 0));
                                    }
                                    else
                                    {
                                        // This label covers the rest of the shortage, keeps its
                                        // surplus, and diffQty is cleared. Every later label then
                                        // passes through this branch with nothing subtracted.
                                        v.Qty = v.Qty - diffQty;
                                        if (barBarcode != null) barBarcode.Qty -= diffQty;
                                        diffQty = 0;

                                        barcodeLogList.Add(BdBarcodeLogAdd(v, v.Qty - diffQty));
                                        if (barBarcode != null) barBarcodeLogList.Add(BarBarcodeLogAdd(barBarcode, v.Qty - diffQty));
                                    }
                                    // Every label in the list is queued for update and logged,
                                    // changed or not, and any shortage larger than the labels'
                                    // total is not applied anywhere.
                                    bdbarcodeList.Add(v);
                                    if (barBarcode != null) barBarcodeList.Add(barBarcode);
                                }
                            }
                        }
                    }
                }
                // Label updates run before log inserts, and each of the four writes is skipped
                // when its list is empty.
                if (bdbarcodeList.Count > 0)
                {
                    await _rep.UpdateRangeAsync(bdbarcodeList);
                }
                if (barBarcodeList.Count > 0)
                {
                    await _barBarcode.UpdateRangeAsync(barBarcodeList);
                }
                if (barcodeLogList.Count > 0)
                {
                    await _bdBarcodeLog.InsertRangeAsync(barcodeLogList);
                }
                if (barBarcodeLogList.Count > 0)
                {
                    await _barBarcodeLog.InsertRangeAsync(barBarcodeLogList);
                }
            }
            // L.Text returns the localized form of this key, so the text depends on the request
            // culture.
            return L.Text["调整完成"];
        }
        /// <summary>
        /// NonAction keeps this public helper from being exposed as an endpoint.
        /// </summary>
        [NonAction]
        public BdBarcodeLog BdBarcodeLogAdd(BdBarcode input, decimal Qty)
        {
            // OriginQty copies input.Qty as it stands at the call, which AdjustBarcodeQuantity
            // makes after changing the label, and OpQty takes the passed amount. Source and
            // destination area and location are both the label's own, and the status is recorded
            // unchanged in both fields.
            BdBarcodeLog model = new BdBarcodeLog()
            {
                OpTranId = 0,
                BarcodeId = input.Id,
                Barcode = input.Barcode,
                OriginQty = input.Qty,
                OpQty = Qty,
                UnitId = input.UnitId,
                OriginStatus = input.Status,
                CurStatus = input.Status,
                MaterialId = input.MaterialId,
                BatchNo = input.BatchNo,
                ProduceDate = input.ProduceDate,
                ExpiryDate = input.ExpiryDate,

                RelBillEntrySeq = input.SrcBillEntrySeq,

                SrcWhAreaId = input.WhAreaId,
                SrcWhLocId = input.WhLocId,
                DestWhAreaId = input.WhAreaId,
                DestWhLocId = input.WhLocId,
                OriginBarcodeJson = "",

                SrcBillKey = input.SrcBillKey,
                SrcBillType = "",
                SrcBillId = input.SrcBillId,
                SrcBillEntryId = input.SrcBillEntryId,
                SrcBillNo = input.SrcBillNo,
                SrcBillEntrySeq = input.SrcBillEntrySeq,
            };
            return model;
        }
        /// <summary>
        /// Builds a second-table log row. OriginQty is the label's Qty when called and OpQty is the
        /// passed amount. The in-stock flags are copied unchanged into both origin and current
        /// fields. Source stock fields are filled while every target field is an empty string.
        /// </summary>
        public BarBarcodeLog BarBarcodeLogAdd(BarBarcode input, decimal Qty)
        {
            BarBarcodeLog log = new BarBarcodeLog();
            // The Id comes from the Yitter generator, so it is set in code before insert instead
            // of by the database.
            log.Id = Yitter.IdGenerator.YitIdHelper.NextId();
            log.OpTranId = 0;
            log.OpFuncKey = input.FuncKey;
            log.BarcodeId = input.Id;
            log.Barcode = input.Barcode;
            log.OriginQty = input.Qty;
            log.OpQty = Qty;
            log.BatchNo = input.BatchNo;
            log.ProduceDate = input.ProduceDate;
            log.ExpiryDate = input.ExpiryDate;
            // OpType is fixed to 创建 for every entry this helper makes.
            log.OpType = BarOpType.创建;
            log.IsInStockOrigin = input.IsInStock;
            log.IsOnceInStockOrigin = input.IsOnceInStock;
            log.IsInStock = input.IsInStock;
            log.IsOnceInStock = input.IsOnceInStock;
            log.TargetBillKey = "";
            log.TargetBillId = "";
            log.TargetBillEntryId = "";
            log.TargetBillNo = "";
            log.TargetBillEntrySeq = "";
            log.SourceStockId = input.StockId;
            log.SourceStockNumber = input.StockNumber;
            log.SourceStockName = input.StockName;
            log.SourceStockLocId = input.StockLocId;
            log.SourceStockLocNumber = input.StockLocNumber;
            log.SourceStockLocName = input.StockLocName;
            log.TargetStockId = "";
            log.TargetStockNumber = "";
            log.TargetStockName = "";
            log.TargetStockLocId = "";
            log.TargetStockLocNumber = "";
            log.TargetStockLocName = "";
            return log;

        }
    }
}

namespace Lanvirex.Application.Proj.ProjInventoryBarcodeComparisonReport.Dto
{
    /// <summary>
    /// Request body for AdjustBarcodeQuantity; List must be non-null.
    /// </summary>
    public class AdjustBarcodeQuantityInput
    {
        /// <summary>
        /// 数据
        /// </summary>
        public List<BarCodeInfo> List { get; set; }
    }
    /// <summary>
    /// One adjustment row: its six key fields must all equal a label's fields for that label to be
    /// changed.
    /// </summary>
    public class BarCodeInfo
    {
        /// <summary>
        /// 物料Id
        /// </summary>
        public long MaterialId { get; set; }
        /// <summary>
        /// 批次号
        /// </summary>
        public string BatchNo { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public DateTime? ProduceDate { get; set; }
        /// <summary>
        /// 仓库Id
        /// </summary>
        public long WarehouseId { get; set; }
        /// <summary>
        /// 仓区Id
        /// </summary>
        public long WhAreaId { get; set; }
        /// <summary>
        /// 仓位Id
        /// </summary>
        public long WhLocId { get; set; }
        /// <summary>
        /// 差异数量
        /// </summary>
        public decimal Qty { get; set; }
    }
    /// <summary>
    /// Paging input for PageAsync; a null or empty name field applies no filter.
    /// </summary>
    public class ProjInventoryBarcodeComparisonInput : BasePageInput
    {
        /// <summary>
        /// 物料编码
        /// </summary>
        public string MaterialNumber { get; set; }
        /// <summary>
        /// 物料名称
        /// </summary>
        public string MaterialName { get; set; }
    }
    /// <summary>
    /// Result row of PageAsync, where Difference is BarcodeQty minus InvQty, each missing side
    /// counted as 0.
    /// </summary>
    public class ProjInventoryBarcodeComparisonOutput
    {
        /// <summary>
        /// 物料Id
        /// </summary>
        public long MaterialId { get; set; }
        /// <summary>
        /// 物料编码
        /// </summary>
        public string MaterialNumber { get; set; }
        /// <summary>
        /// 物料名称
        /// </summary>
        public string MaterialName { get; set; }
        /// <summary>
        /// 批次号
        /// </summary>
        public string BatchNo { get; set; }
        /// <summary>
        /// 即时库存量
        /// </summary>
        public decimal InvQty { get; set; }
        /// <summary>
        /// 标签Id
        /// </summary>
        public long BarcodeId { get; set; }
        /// <summary>
        /// 标签码
        /// </summary>
        public string Barcode { get; set; }
        /// <summary>
        /// 标签量
        /// </summary>
        public decimal BarcodeQty { get; set; }
        /// <summary>
        /// 差异
        /// </summary>
        public decimal Difference { get; set; }
        /// <summary>
        /// 仓库Id
        /// </summary>
        public long WarehouseId { get; set; }
        /// <summary>
        /// 仓库名称
        /// </summary>
        public string WarehouseName { get; set; }
        /// <summary>
        /// 仓区Id
        /// </summary>
        public long WhAreaId { get; set; }
        /// <summary>
        /// 仓区名称
        /// </summary>
        public string WhAreaName { get; set; }
        /// <summary>
        /// 仓位Id
        /// </summary>
        public long WhLocId { get; set; }
        /// <summary>
        /// 仓位名称
        /// </summary>
        public string WhLocName { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public DateTime? ProduceDate { get; set; }
    }
    public class BdBarcodeTemp
    {
        /// <summary>
        /// 物料Id
        /// </summary>
        public long MaterialId { get; set; }
        /// <summary>
        /// 批次号
        /// </summary>
        public string BatchNo { get; set; }
        /// <summary>
        /// 条码状态
        /// </summary>
        public BdBarcodeStatus Status { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public DateTime ProduceDate { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 货主Id
        /// </summary>
        public long OwnerId { get; set; }
        /// <summary>
        /// 仓库Id
        /// </summary>
        public long WarehouseId { get; set; }
        /// <summary>
        /// 仓区Id
        /// </summary>
        public long WhAreaId { get; set; }
        /// <summary>
        /// 仓位Id
        /// </summary>
        public long WhLocId { get; set; }
    }
}
