/*
 * Manages barcode records and their change log. NewBarcode asks the BdBaseBarcodeBuildService
 * registered for a function key for draft barcodes and splits their quantities. BuildAsync fills
 * material-driven fields and numbers the barcodes through code rules. It can check the build
 * service's remaining quantity, then inserts the barcodes with one log each and has the build
 * service recompute made quantities. Disuse and UpdateBarcodeInfo write one log per barcode
 * holding the prior barcode as JSON. RollbackBarcodeInfo later restores that JSON for one related
 * bill.
 */
using Furion.Localization;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core.Extension;
using Newtonsoft.Json;
using Yitter.IdGenerator;

namespace Lanvirex.Application;

/// <summary>
/// 本地条码服务：条码的新建、生成、作废、查询，以及单据对条码的变动（记日志，可按单据回滚）
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "BdBarcode", Order = 100)]
public class BdBarcodeService : LanvirexBaseService<BdBarcode, BdBarcodeInput, BdBarcodeOutput>, IDynamicApiController, ITransient
{
    /// <summary>
    /// 不计入已生成数量的状态（作废、报废、销毁）
    /// </summary>
    public static readonly List<BdBarcodeStatus> InvalidStatuses = [BdBarcodeStatus.Void, BdBarcodeStatus.作废, BdBarcodeStatus.Scrapped, BdBarcodeStatus.Destroy];

    /// <summary>
    /// 可以作废的状态（尚未入库使用）
    /// </summary>
    private static readonly List<BdBarcodeStatus> DisusableStatuses = [BdBarcodeStatus.NoUse, BdBarcodeStatus.未使用, BdBarcodeStatus.待打印, BdBarcodeStatus.Ready, BdBarcodeStatus.Init];

    public BdBarcodeService(IServiceProvider serviceProvider, SqlSugarRepository<BdBarcode> rep) : base(serviceProvider, rep)
    {
    }

    /// <summary>
    /// Obtained from Rep through Change on every access.
    /// </summary>
    private SimpleClient<BdBarcodeLog> LogRep => Rep.Change<BdBarcodeLog>();

    /// <summary>
    /// 条码分页查询
    /// </summary>
    public override async Task<SqlSugarPagedList<BdBarcodeOutput>> PageAsync(BdBarcodeInput input)
    {
        // Left joins keep barcodes whose material, container, warehouse, area, location, unit or
        // owner is missing; those names come back null. Text filters match substrings, FuncKey,
        // BuildTranId and Status match exactly, and the creation-time range includes both ends.
        var query = Rep.AsQueryable()
            .LeftJoin<BdMaterial>((u, m) => u.MaterialId == m.Id)
            .LeftJoin<BdContainer>((u, m, c) => u.ContainerId == c.Id)
            .LeftJoin<BdWarehouse>((u, m, c, w) => u.WarehouseId == w.Id)
            .LeftJoin<BdWhArea>((u, m, c, w, a) => u.WhAreaId == a.Id)
            .LeftJoin<BdWhLoc>((u, m, c, w, a, l) => u.WhLocId == l.Id)
            .LeftJoin<BdUnit>((u, m, c, w, a, l, n) => u.UnitId == n.Id)
            .LeftJoin<BdOwner>((u, m, c, w, a, l, n, o) => u.OwnerId == o.Id)
            .WhereIF(!string.IsNullOrEmpty(input.Barcode), (u, m, c, w, a, l, n, o) => u.Barcode.Contains(input.Barcode))
            .WhereIF(!string.IsNullOrEmpty(input.FuncKey), (u, m, c, w, a, l, n, o) => u.FuncKey == input.FuncKey)
            .WhereIF(input.BuildTranId > 0, (u, m, c, w, a, l, n, o) => u.BuildTranId == input.BuildTranId)
            .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber), (u, m, c, w, a, l, n, o) => m.Number.Contains(input.MaterialNumber))
            .WhereIF(!string.IsNullOrEmpty(input.MaterialName), (u, m, c, w, a, l, n, o) => m.Name.Contains(input.MaterialName))
            .WhereIF(!string.IsNullOrEmpty(input.BatchNo), (u, m, c, w, a, l, n, o) => u.BatchNo.Contains(input.BatchNo))
            .WhereIF(!string.IsNullOrEmpty(input.SrcBillNo), (u, m, c, w, a, l, n, o) => u.SrcBillNo.Contains(input.SrcBillNo))
            .WhereIF(!string.IsNullOrEmpty(input.ContainerNumber), (u, m, c, w, a, l, n, o) => c.Number.Contains(input.ContainerNumber))
            .WhereIF(!string.IsNullOrEmpty(input.WarehouseNumber), (u, m, c, w, a, l, n, o) => w.Number.Contains(input.WarehouseNumber))
            .WhereIF(!string.IsNullOrEmpty(input.WarehouseName), (u, m, c, w, a, l, n, o) => w.Name.Contains(input.WarehouseName))
            .WhereIF(!string.IsNullOrEmpty(input.WhAreaNumber), (u, m, c, w, a, l, n, o) => a.Number.Contains(input.WhAreaNumber))
            .WhereIF(!string.IsNullOrEmpty(input.WhAreaName), (u, m, c, w, a, l, n, o) => a.Name.Contains(input.WhAreaName))
            .WhereIF(!string.IsNullOrEmpty(input.WhLocNumber), (u, m, c, w, a, l, n, o) => l.Number.Contains(input.WhLocNumber))
            .WhereIF(!string.IsNullOrEmpty(input.WhLocName), (u, m, c, w, a, l, n, o) => l.Name.Contains(input.WhLocName))
            .WhereIF(!string.IsNullOrEmpty(input.CreateUserName), (u, m, c, w, a, l, n, o) => u.CreateUserName.Contains(input.CreateUserName))
            .WhereIF(input.CreateTimeBegin.HasValue, (u, m, c, w, a, l, n, o) => u.CreateTime >= input.CreateTimeBegin)
            .WhereIF(input.CreateTimeEnd.HasValue, (u, m, c, w, a, l, n, o) => u.CreateTime <= input.CreateTimeEnd)
            .WhereIF(input.Status.HasValue, (u, m, c, w, a, l, n, o) => u.Status == input.Status)
            .Select((u, m, c, w, a, l, n, o) => new BdBarcodeOutput
            {
                Id = u.Id,
                Barcode = u.Barcode,
                FuncKey = u.FuncKey,
                SrcBillKey = u.SrcBillKey,
                SrcBillNo = u.SrcBillNo,
                SrcBillEntrySeq = u.SrcBillEntrySeq,
                SrcBillId = u.SrcBillId,
                SrcBillEntryId = u.SrcBillEntryId,
                Status = u.Status,
                BarcodeExpiryDate = u.BarcodeExpiryDate,
                MaterialId = u.MaterialId,
                MaterialNumber = m.Number,
                MaterialName = m.Name,
                BatchNo = u.BatchNo,
                Qty = u.Qty,
                UnitId = u.UnitId,
                UnitNumber = n.Number,
                UnitName = n.Name,
                OwnerId = u.OwnerId ?? 0,
                OwnerNumber = o.Number,
                OwnerName = o.Name,
                ContainerNumber = c.Number,
                WarehouseNumber = w.Number,
                WarehouseName = w.Name,
                WhAreaId = u.WhAreaId,
                WhAreaNumber = a.Number,
                WhAreaName = a.Name,
                WhLocId = u.WhLocId,
                WhLocNumber = l.Number,
                WhLocName = l.Name,
                LastExecBillKey = u.LastExecBillKey,
                LastExecBillNo = u.LastExecBillNo,
                LastExecBillType = u.LastExecBillType,
                LastExecBillEntrySeq = u.LastExecBillEntrySeq,
                LastExecBillId = u.LastExecBillId,
                LastExecBillEntryId = u.LastExecBillEntryId,
                LastPrintTime = u.LastPrintTime,
                PrintedQty = u.PrintedQty,
                LastPrintUserName = u.LastPrintUserName,
                CreateTime = u.CreateTime,
                CreateUserName = u.CreateUserName,
                CreateUserAccount = u.CreateUserAccount,
            });
        // Sorting comes from the input, then the page is taken.
        return await query.OrderBuilder(input).ToPagedListAsync(input.Page, input.PageSize);
    }

    /// <summary>
    /// 条码日志分页查询
    /// </summary>
    [HttpPost("logPage")]
    public async Task<SqlSugarPagedList<BdBarcodeLogOutput>> LogPageAsync(BdBarcodeLogInput input)
    {
        // Only material and the source location are joined, so SrcWhLocNumber filters on where the
        // barcode came from, not where it went.
        var query = LogRep.AsQueryable()
            .LeftJoin<BdMaterial>((u, m) => u.MaterialId == m.Id)
            .LeftJoin<BdWhLoc>((u, m, l) => u.SrcWhLocId == l.Id)
            .WhereIF(input.OpTranId > 0, (u, m, l) => u.OpTranId == input.OpTranId)
            .WhereIF(!string.IsNullOrEmpty(input.Barcode), (u, m, l) => u.Barcode.Contains(input.Barcode))
            .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber), (u, m, l) => m.Number.Contains(input.MaterialNumber))
            .WhereIF(!string.IsNullOrEmpty(input.MaterialName), (u, m, l) => m.Name.Contains(input.MaterialName))
            .WhereIF(!string.IsNullOrEmpty(input.BatchNo), (u, m, l) => u.BatchNo.Contains(input.BatchNo))
            .WhereIF(!string.IsNullOrEmpty(input.RelBillNo), (u, m, l) => u.RelBillNo.Contains(input.RelBillNo))
            .WhereIF(!string.IsNullOrEmpty(input.SrcWhLocNumber), (u, m, l) => l.Number.Contains(input.SrcWhLocNumber))
            .WhereIF(!string.IsNullOrEmpty(input.CreateUserName), (u, m, l) => u.CreateUserName.Contains(input.CreateUserName))
            .WhereIF(input.CreateTimeBegin.HasValue, (u, m, l) => u.CreateTime >= input.CreateTimeBegin)
            .WhereIF(input.CreateTimeEnd.HasValue, (u, m, l) => u.CreateTime <= input.CreateTimeEnd)
            .Select((u, m, l) => new BdBarcodeLogOutput
            {
                Id = u.Id,
                OpTranId = u.OpTranId,
                BarcodeId = u.BarcodeId,
                Barcode = u.Barcode,
                OriginQty = u.OriginQty,
                OpQty = u.OpQty,
                UnitId = u.UnitId,
                OriginStatus = u.OriginStatus,
                CurStatus = u.CurStatus,
                MaterialId = u.MaterialId,
                MaterialNumber = m.Number,
                MaterialName = m.Name,
                BatchNo = u.BatchNo,
                ProduceDate = u.ProduceDate,
                ExpiryDate = u.ExpiryDate,
                RelBillKey = u.RelBillKey,
                RelBillId = u.RelBillId,
                RelBillEntryId = u.RelBillEntryId,
                RelBillNo = u.RelBillNo,
                RelBillType = u.RelBillType,
                RelBillEntrySeq = u.RelBillEntrySeq,
                SrcWhAreaId = u.SrcWhAreaId,
                SrcWhLocId = u.SrcWhLocId,
                SrcWhLocNumber = l.Number,
                SrcWhLocName = l.Name,
                DestWhAreaId = u.DestWhAreaId,
                DestWhLocId = u.DestWhLocId,
                CreateUserName = u.CreateUserName,
                CreateTime = u.CreateTime,
            });
        return await query.OrderBuilder(input).ToPagedListAsync(input.Page, input.PageSize);
    }

    /// <summary>
    /// 按条码值取条码（含物料、单位、仓库等关联）
    /// </summary>
    [HttpGet("getBarcode")]
    public async Task<BdBarcode> GetBarcodeAsync(string barcode)
    {
        return await Rep.AsQueryable().IncludeNavCol(false).FirstAsync(u => u.Barcode == barcode);
    }

    /// <summary>
    /// 按来源单据行新建条码（未保存）：由功能点的条码生成服务带出，PerQty 大于 0 时按每个条码数量拆分
    /// </summary>
    [HttpPost("newBarcode")]
    public Task<List<BdBarcode>> NewBarcode(string funcKey, NewBarcodeInput input)
    {
        // A function key with no registered build service throws BarModel1002.
        var buildService = GetBuildService(funcKey) ?? throw Oops.Bah(BarErrorCode.BarModel1002, funcKey);
        var result = new List<BdBarcode>();
        // remain is shared across all drafts, so TotalQty caps the whole result, not each draft.
        var remain = input.TotalQty;
        foreach (var barcode in buildService.CreateNewBarcodes(funcKey, input.ComboIds))
        {
            var qty = barcode.Qty;
            // TotalQty of zero or less means no cap, and each draft keeps its own Qty.
            if (input.TotalQty > 0)
                qty = Math.Min(qty, remain);
            // Without PerQty each draft is kept whole; once remain reaches 0, later drafts are
            // still added with Qty 0.
            if (input.PerQty <= 0)
            {
                barcode.Qty = input.TotalQty > 0 ? qty : barcode.Qty;
                remain -= barcode.Qty;
                result.Add(barcode);
                continue;
            }
            // Worked case: TotalQty 10, PerQty 4, drafts of 6 and 8. The first gives min(6,10)=6,
            // split into 4 and 2, leaving remain 4. The second gives min(8,4)=4, one piece of 4.
            // The result is 4, 2, 4.
            while (qty > 0)
            {
                // Each piece is a new copy of the draft, so changing one piece's Qty does not
                // touch the others.
                var item = barcode.Adapt<BdBarcode>();
                item.Qty = Math.Min(input.PerQty, qty);
                qty -= item.Qty;
                remain -= item.Qty;
                result.Add(item);
            }
        }
        return Task.FromResult(result);
    }

    /// <summary>
    /// 生成（保存）条码，返回生成交易号；严格控制时各来源单据行的数量不能超过可生成数量
    /// </summary>
    [HttpPost("build")]
    [UnitOfWork]
    public async Task<long> BuildAsync(BdBarcodeBuildInput input)
    {
        // Null or empty input throws BarBarcode1000 before any id is taken.
        if (input.Barcodes == null || input.Barcodes.Count == 0)
            throw Oops.Bah(BarErrorCode.BarBarcode1000, nameof(input.Barcodes));

        // One transaction id is shared by all barcodes and their logs and returned. PageAsync
        // filters on it as BuildTranId and LogPageAsync as OpTranId.
        var buildTranId = YitIdHelper.NextId();
        var materialIds = input.Barcodes.Select(u => u.MaterialId).Distinct().ToList();
        // Materials are loaded in one query; an unknown MaterialId then throws Base1000 for that
        // barcode.
        var materials = Rep.Change<BdMaterial>().GetList(u => materialIds.Contains(u.Id));
        foreach (var item in input.Barcodes)
        {
            var material = materials.FirstOrDefault(u => u.Id == item.MaterialId) ?? throw Oops.Bah(BaseErrorCode.Base1000, item.MaterialId);
            // Batch-managed materials need a BatchNo (else BarBarcode1001); for other materials
            // any given BatchNo is cleared.
            if (!material.IsBatchManage)
                item.BatchNo = null;
            else if (string.IsNullOrEmpty(item.BatchNo))
                throw Oops.Bah(BarErrorCode.BarBarcode1001, material.Number);
            // Shelf-life materials must carry at least one of ProduceDate and ExpiryDate; the
            // other is derived.
            if (material.IsKfPeriod)
                FillPeriod(item, material);
            if (item.UnitId == 0)
                item.UnitId = material.UnitId;
            // The warehouse is taken from the area only when the caller gave none; an unknown area
            // leaves it null.
            if (item.WhAreaId != null && item.WarehouseId == null)
                item.WarehouseId = Rep.Change<BdWhArea>().GetFirst(u => u.Id == item.WhAreaId)?.WarehouseId;

            // A caller-supplied Id is kept; only 0 gets a new one.
            item.Id = item.Id == 0 ? YitIdHelper.NextId() : item.Id;
            item.BuildTranId = buildTranId;
            item.CreateTime = DateTime.Now;
            item.CreateUserId = CurUserId;
            item.CreateUserName = CurUserName;
            // Null when there is no current user or no account claim.
            item.CreateUserAccount = App.User?.FindFirst(ClaimConst.Account)?.Value;
            // Must run before the empty-barcode check, because code rules can fill Barcode here.
            await GenericNoAsync(item);
            if (string.IsNullOrEmpty(item.Barcode))
                throw Oops.Bah(BarErrorCode.BarBarcode1000, nameof(BdBarcode.Barcode));
        }

        // Runs after every barcode is complete and before anything is written, so an over-quantity
        // batch inserts nothing.
        if (input.IsStrictControlMadeQty)
            CheckMadeQty(input.Barcodes);

        await Rep.Context.Insertable(input.Barcodes).ExecuteCommandAsync();
        // Build logs pass a null origin JSON, so NewLog records OriginQty 0 and OpQty equal to the
        // new Qty. RollbackBarcodeInfo skips such logs.
        await LogRep.InsertRangeAsync(input.Barcodes.Select(u => NewLog(u, buildTranId, 0, u.Status, null)).ToList());
        // Runs after the insert so the new barcodes count toward made quantity.
        ReCalcMadeQty(input.Barcodes);
        return buildTranId;
    }

    /// <summary>
    /// 作废条码：只能作废尚未使用的条码
    /// </summary>
    [HttpPost("disuse")]
    [UnitOfWork]
    public async Task DisuseAsync(BdBarcodeDisuseInput input)
    {
        // Ids that match no barcode are ignored; if none match, Disuse throws BarBarcode1000.
        var barcodes = await Rep.GetListAsync(u => input.BarcodeIds.Contains(u.Id));
        var used = barcodes.Where(u => !DisusableStatuses.Contains(u.Status)).Select(u => u.Barcode).ToList();
        // One barcode outside DisusableStatuses blocks the whole batch, and the message lists
        // every such barcode.
        if (used.Count > 0)
            throw Oops.Bah(L.Text["条码: {0} 已使用，不能作废", string.Join(",", used)]);
        await Disuse(barcodes);
    }

    /// <summary>
    /// 作废条码，不检查条码状态
    /// </summary>
    [NonAction]
    public async Task DisuseWithoutCheckStatus(BdBarcodeDisuseInput input)
    {
        await Disuse(await Rep.GetListAsync(u => input.BarcodeIds.Contains(u.Id)));
    }

    private async Task Disuse(List<BdBarcode> barcodes)
    {
        if (barcodes.Count == 0)
            throw Oops.Bah(BarErrorCode.BarBarcode1000, nameof(BdBarcodeDisuseInput.BarcodeIds));
        var opTranId = YitIdHelper.NextId();
        // Logs are built before the status changes, so OriginStatus and the JSON hold the pre-void
        // barcode for rollback.
        var logs = barcodes.Select(u => NewLog(u, opTranId, u.Qty, BdBarcodeStatus.Void, JsonConvert.SerializeObject(u))).ToList();
        foreach (var barcode in barcodes)
            barcode.Status = BdBarcodeStatus.Void;
        await Rep.UpdateRangeAsync(barcodes);
        await LogRep.InsertRangeAsync(logs);
        // Void is in InvalidStatuses, so recalculating after the update drops these barcodes from
        // made quantity.
        ReCalcMadeQty(barcodes);
    }

    /// <summary>
    /// 回写打印次数
    /// </summary>
    [HttpPost("updatePrintedQty")]
    public async Task UpdatePrintedQtyAsync(BdBarcodeDisuseInput input)
    {
        // Each found barcode gets exactly one increment per call, even if its id is listed twice;
        // unknown ids are ignored.
        var barcodes = await Rep.GetListAsync(u => input.BarcodeIds.Contains(u.Id));
        foreach (var barcode in barcodes)
        {
            barcode.PrintedQty += 1;
            barcode.LastPrintTime = DateTime.Now;
            barcode.LastPrintUserId = CurUserId;
            barcode.LastPrintUserName = CurUserName;
        }
        await Rep.UpdateRangeAsync(barcodes);
    }

    /// <summary>
    /// 执行一个条码变动
    /// </summary>
    [NonAction]
    public void UpdateBarcodeInfo(BdBarcodeChange change) => UpdateBarcodeInfo([change]);

    /// <summary>
    /// 执行条码变动：数量、状态、批号、位置、货主与最后执行单据；每个变动记一条日志（含变动前的条码，供回滚）
    /// </summary>
    [NonAction]
    public void UpdateBarcodeInfo(List<BdBarcodeChange> changes)
    {
        // An empty list writes nothing and takes no transaction id.
        if (changes.Count == 0) return;
        // Shared by every change that has no OpTranId of its own.
        var defaultTranId = YitIdHelper.NextId();
        var ids = changes.Select(u => u.BarcodeId).Distinct().ToList();
        var barcodes = Rep.GetList(u => ids.Contains(u.Id));
        var areaIds = changes.Where(u => u.DestWhAreaId != null).Select(u => u.DestWhAreaId).Distinct().ToList();
        // Areas are loaded once to derive each barcode's WarehouseId below.
        var areas = Rep.Change<BdWhArea>().GetList(u => areaIds.Contains(u.Id));
        var logs = new List<BdBarcodeLog>();
        foreach (var change in changes)
        {
            // An unknown barcode throws Base1000 before any update or log is written, since both
            // happen after the loop.
            var barcode = barcodes.FirstOrDefault(u => u.Id == change.BarcodeId) ?? throw Oops.Bah(BaseErrorCode.Base1000, change.BarcodeId);
            // Built before the barcode is changed, so OriginQty, OriginStatus and the JSON are
            // pre-change values. If one barcode appears in two changes, the second log holds the
            // result of the first.
            var log = NewLog(barcode, change.OpTranId ?? defaultTranId, change.OpQty, change.CurStatus, JsonConvert.SerializeObject(barcode));
            log.RelBillKey = change.RelBillKey;
            log.RelBillId = change.RelBillId;
            log.RelBillEntryId = change.RelBillEntryId;
            log.RelBillNo = change.RelBillNo;
            log.RelBillType = change.RelBillType;
            log.RelBillEntrySeq = change.RelBillEntrySeq;
            // Source location defaults to where the barcode is now.
            log.SrcWhAreaId = change.SrcWhAreaId ?? barcode.WhAreaId;
            log.SrcWhLocId = change.SrcWhLocId ?? barcode.WhLocId;
            // Overrides the current location that NewLog put in the destination fields.
            log.DestWhAreaId = change.DestWhAreaId;
            log.DestWhLocId = change.DestWhLocId;
            log.SrcBillKey = change.SrcBillKey;
            log.SrcBillType = change.SrcBillType;
            log.SrcBillId = change.SrcBillId;
            log.SrcBillEntryId = change.SrcBillEntryId;
            log.SrcBillNo = change.SrcBillNo;
            log.SrcBillEntrySeq = change.SrcBillEntrySeq;
            log.BatchNo = change.BatchNo;
            log.ProduceDate = change.ProduceDate;
            log.ExpiryDate = change.ExpiryDate;
            logs.Add(log);

            // OpQty replaces the quantity; it is not added. A change from 10 to 8 passes OpQty 8.
            barcode.Qty = change.OpQty;
            barcode.Status = change.CurStatus;
            barcode.BatchNo = change.BatchNo;
            barcode.ProduceDate = change.ProduceDate;
            barcode.ExpiryDate = change.ExpiryDate;
            // Location, warehouse and owner are always overwritten, so a change with null
            // destinations clears them. OkNg and IsRepair change only when given.
            barcode.WhAreaId = change.DestWhAreaId;
            barcode.WhLocId = change.DestWhLocId;
            // WarehouseId comes from the destination area and is null if that area was not found.
            barcode.WarehouseId = change.DestWhAreaId == null ? null : areas.FirstOrDefault(u => u.Id == change.DestWhAreaId)?.WarehouseId;
            barcode.OwnerId = change.DestOwnerId;
            if (change.OkNg != null) barcode.OkNg = change.OkNg;
            if (change.IsRepair != null) barcode.IsRepair = change.IsRepair;
            // When set, the previous last-executed bill fields are kept.
            if (!change.NotUpdateLastExecBillInfo)
            {
                barcode.LastExecBillKey = change.RelBillKey;
                barcode.LastExecBillId = change.RelBillId;
                barcode.LastExecBillEntryId = change.RelBillEntryId;
                barcode.LastExecBillNo = change.RelBillNo;
                barcode.LastExecBillType = change.RelBillType;
                barcode.LastExecBillEntrySeq = change.RelBillEntrySeq;
            }
        }
        Rep.UpdateRange(barcodes);
        LogRep.InsertRange(logs);
    }

    /// <summary>
    /// 回滚单据对条码的变动：条码恢复为该单据第一次变动前的样子，并删去该单据的条码日志
    /// </summary>
    [NonAction]
    public void RollbackBarcodeInfo(string relBillKey, long relBillId)
    {
        // Ordered by CreateTime and Id so that g.First() below is each barcode's earliest log for
        // this bill.
        var logs = LogRep.AsQueryable()
            .Where(u => u.RelBillKey == relBillKey && u.RelBillId == relBillId)
            .OrderBy(u => u.CreateTime).OrderBy(u => u.Id)
            .ToList();
        // A bill with no logs leaves everything unchanged.
        if (logs.Count == 0) return;
        // Logs without origin JSON are skipped. Example: a bill changed barcode A from 10 to 8,
        // then 8 to 5; the logs hold snapshots with 10 and 8, and rollback restores 10.
        var origins = logs.Where(u => !string.IsNullOrEmpty(u.OriginBarcodeJson))
            .GroupBy(u => u.BarcodeId)
            .Select(g => JsonConvert.DeserializeObject<BdBarcode>(g.First().OriginBarcodeJson))
            .ToList();
        Rep.UpdateRange(origins);
        // All of the bill's logs are deleted, including those without origin JSON.
        LogRep.Delete(logs);
    }

    /// <summary>
    /// 按条码值重算其来源单据行的已生成数量
    /// </summary>
    [NonAction]
    public void ReCalcMadeQty(List<string> barcodes)
    {
        ReCalcMadeQty(Rep.GetList(u => barcodes.Contains(u.Barcode)));
    }

    private void ReCalcMadeQty(List<BdBarcode> barcodes)
    {
        // Only barcodes with a source bill id and a function key count. Each function key's group
        // goes to its own build service, and keys without one are skipped.
        foreach (var group in barcodes.Where(u => u.SrcBillId != null && !string.IsNullOrEmpty(u.FuncKey)).GroupBy(u => u.FuncKey))
        {
            var comboIds = ToComboIds(group);
            GetBuildService(group.Key)?.ReCalcMadeQty(group.Key, comboIds);
        }
    }

    private void CheckMadeQty(List<BdBarcode> barcodes)
    {
        // Rows the build service leaves out of GetCanMakeQty are not checked.
        foreach (var group in barcodes.Where(u => u.SrcBillId != null && !string.IsNullOrEmpty(u.FuncKey)).GroupBy(u => u.FuncKey))
        {
            var buildService = GetBuildService(group.Key);
            if (buildService == null) continue;
            var canMakeQtys = buildService.GetCanMakeQty(group.Key, ToComboIds(group));
            foreach (var (comboId, canMakeQty) in canMakeQtys)
            {
                // A null entry id counts as 0, matching ToComboIds. Example: CanMakeQty 100 and
                // barcodes of 60 and 50 on one row give 110, which throws.
                var qty = group.Where(u => u.SrcBillId == comboId.Id && (u.SrcBillEntryId ?? 0) == comboId.EntryId).Sum(u => u.Qty);
                if (qty > canMakeQty)
                    throw Oops.Bah(L.Text["来源单据: {0} 生成数量 {1} 超过可生成数量 {2}", group.First(u => u.SrcBillId == comboId.Id).SrcBillNo, qty, canMakeQty]);
            }
        }
    }

    /// <summary>
    /// Null ids become 0, and rows repeated across barcodes are kept once by (Id, EntryId).
    /// </summary>
    private static List<ComboId> ToComboIds(IEnumerable<BdBarcode> barcodes)
        => barcodes.Select(u => new ComboId { Id = u.SrcBillId ?? 0, EntryId = u.SrcBillEntryId ?? 0 })
            .DistinctBy(u => (u.Id, u.EntryId)).ToList();

    /// <summary>
    /// Named lookup of "BdBarcodeFuncKey:" plus the key; null when no INamedServiceProvider is
    /// registered.
    /// </summary>
    private BdBaseBarcodeBuildService GetBuildService(string funcKey)
        => ServiceProvider.GetService<INamedServiceProvider<BdBaseBarcodeBuildService>>()?.GetService(BdBaseBarcodeBuildService.NamePrefix + funcKey);

    /// <summary>
    /// 字段值为 "codeRuleId_{编码规则Id}" 时按该规则生成；条码为空时按功能点绑定的默认规则生成
    /// </summary>
    private async Task GenericNoAsync(BdBarcode barcode)
    {
        const string prefix = "codeRuleId_";
        var codeRuleService = App.GetService<SysCodeRuleService>(ServiceProvider);
        // Every writable string property is scanned, Barcode included.
        foreach (var property in typeof(BdBarcode).GetProperties().Where(u => u.PropertyType == typeof(string) && u.CanWrite))
        {
            var value = property.GetValue(barcode)?.ToString() ?? "";
            // The prefix is matched without regard to case. "codeRuleId_123" calls
            // GenerateNoAsync(123, barcode), and a non-numeric suffix makes long.Parse throw.
            if (value.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                property.SetValue(barcode, await codeRuleService.GenerateNoAsync(long.Parse(value[prefix.Length..]), barcode));
        }
        if (string.IsNullOrEmpty(barcode.Barcode))
        {
            // Falls back to the function key's default Barcode rule; without one Barcode stays
            // empty and BuildAsync throws BarBarcode1000.
            var rule = await Rep.Change<BarBarcodeCodeRule>().GetFirstAsync(u => u.FuncKey == barcode.FuncKey && u.PropertyName == nameof(BdBarcode.Barcode) && u.IsDefault);
            if (rule != null)
                barcode.Barcode = await codeRuleService.GenerateNoAsync(rule.CodeRuleId, barcode);
        }
    }

    private static void FillPeriod(BdBarcode item, BdMaterial material)
    {
        // With neither date there is nothing to derive from, so BarBarcode1002 is thrown.
        if (item.ProduceDate == null && item.ExpiryDate == null)
            throw Oops.Bah(BarErrorCode.BarBarcode1002, material.Number);
        // Safe to dereference: the check above ensures ExpiryDate is set whenever ProduceDate is
        // null. With a 6-month period, ProduceDate becomes ExpiryDate.AddMonths(-6).
        item.ProduceDate ??= AddPeriod(item.ExpiryDate!.Value, material, -1);
        item.ExpiryDate ??= AddPeriod(item.ProduceDate.Value, material, 1);
        // When both dates are given neither is recomputed; both are cut to the date part.
        item.ProduceDate = item.ProduceDate.Value.Date;
        item.ExpiryDate = item.ExpiryDate.Value.Date;
    }

    /// <summary>
    /// Any ExpUnit other than Month or Year counts as days, and sign -1 steps back from an expiry
    /// date.
    /// </summary>
    private static DateTime AddPeriod(DateTime date, BdMaterial material, int sign) => material.ExpUnit switch
    {
        ExpUnit.Month => date.AddMonths(sign * material.ExpPeriod),
        ExpUnit.Year => date.AddYears(sign * material.ExpPeriod),
        _ => date.AddDays(sign * material.ExpPeriod),
    };

    /// <summary>
    /// With a null originJson, OriginQty is 0 and OpQty is the barcode's Qty; otherwise OriginQty
    /// is the current Qty and OpQty the value passed. Destination fields start as the barcode's
    /// current location.
    /// </summary>
    private BdBarcodeLog NewLog(BdBarcode barcode, long opTranId, decimal opQty, BdBarcodeStatus curStatus, string originJson) => new()
    {
        Id = YitIdHelper.NextId(),
        OpTranId = opTranId,
        BarcodeId = barcode.Id,
        Barcode = barcode.Barcode,
        OriginQty = originJson == null ? 0 : barcode.Qty,
        OpQty = originJson == null ? barcode.Qty : opQty,
        UnitId = barcode.UnitId,
        OriginStatus = barcode.Status,
        CurStatus = curStatus,
        MaterialId = barcode.MaterialId,
        BatchNo = barcode.BatchNo,
        ProduceDate = barcode.ProduceDate,
        ExpiryDate = barcode.ExpiryDate,
        DestWhAreaId = barcode.WhAreaId,
        DestWhLocId = barcode.WhLocId,
        SrcBillKey = barcode.SrcBillKey,
        SrcBillType = barcode.SrcBillType,
        SrcBillId = barcode.SrcBillId,
        SrcBillEntryId = barcode.SrcBillEntryId,
        SrcBillNo = barcode.SrcBillNo,
        SrcBillEntrySeq = barcode.SrcBillEntrySeq,
        OriginBarcodeJson = originJson,
        CreateTime = DateTime.Now,
        CreateUserId = CurUserId,
        CreateUserName = CurUserName,
    };
}
