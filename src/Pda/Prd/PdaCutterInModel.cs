/*
 * Runs a handheld tool stock-in session kept under tranId. ScanBarcode either sets the current
 * storage area and location from a CK…|CW… barcode, or adds a cutter tagged with that area and
 * location. A location scan must come before any cutter scan, and a later location scan changes
 * only the cutters scanned after it. Submit turns the collected cutters into one PrdCutterIn bill,
 * then adds and audits it through PrdCutterInService inside a SqlSugar unit of work. It commits
 * only when the audit succeeds. The nested schema lists the header fields the handheld shows.
 */
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Mapster;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using System.Text.RegularExpressions;
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Application.Pda.Prd;

public class PdaCutterInModel : PdaCutterModel
{
    public override IPdaSchema BillSchema { get; } = new PdaCutterInSchema();

    public PdaCutterInModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    public override string Key => "CutterIn";
    protected override string SetTitle()
    {
        return "刀具入库";
    }

    public override async Task ScanBarcode(long tranId, string barcode, bool isRepeat, ExtensionObject ext)
    {
        var pdaData = GetPdaData(tranId);
        // The pattern is unanchored and case-insensitive, so leading text and "ck" are accepted.
        // For "CKA01|CWB02", CK is "A01" and CW is "B02". Both groups are greedy, so "CKA|CWB|CWC"
        // gives CK "A|CWB" and CW "C". Any barcode that does not match is treated as a cutter
        // number.
        var regex = @"CK(?<CK>.+)\|CW(?<CW>.+)";
        var regexObj = new Regex(regex, RegexOptions.IgnoreCase);
        var match = regexObj.Match(barcode);
        if (match.Success)
        {
            var ckCode = match.Groups["CK"].Value;
            var cwCode = match.Groups["CW"].Value;
            var areaRep = Furion.App.GetService<SqlSugarRepository<BdWhArea>>();
            // Joins each area to its locations on WhAreaId and keeps pairs whose area number
            // equals CK and location number equals CW. The context first passes through the
            // warehouse and area filter extensions, keyed on WarehouseId and Id. Ids come back as
            // strings through + "".
            var areaLocs = await areaRep
                .Context.AddWarehouseFilter<BdWhArea>(ServiceProvider, it => it.WarehouseId)
                .AddWhAreaFilter<BdWhArea>(ServiceProvider, it => it.Id)
                .Queryable<PdaLocalBillStockInfo>(areaRep.AsQueryable().InnerJoin<BdWhLoc>((t1, t2) => t1.Id == t2.WhAreaId)
                    .Where((t1, t2) => t1.Number == ckCode && t2.Number == cwCode)
                    .Select((t1, t2) => new PdaLocalBillStockInfo()
                    {
                        WhAreaId = t1.Id + "",
                        WhAreaNumber = t1.Number,
                        WhAreaName = t1.Name,
                        WhLocId = t2.Id + "",
                        WhLocNumber = t2.Number,
                        WhLocName = t2.Name
                    })).ToListAsync();

            // Exactly one pair must match. None raises Pda1043, and two or more raise Pda1044,
            // both with the two codes.
            if (areaLocs.Count <= 0) throw Oops.Bah(PdaErrorCode.Pda1043, ckCode, cwCode);
            if (areaLocs.Count > 1) throw Oops.Bah(PdaErrorCode.Pda1044, ckCode, cwCode);
            // The single match is reloaded as full entities and stored as the current area and
            // location. Every later cutter scan copies them until the next location scan replaces
            // them.
            pdaData.CurrWhArea = await Furion.App.GetService<SqlSugarRepository<BdWhArea>>(ServiceProvider).GetByIdAsync(areaLocs[0].WhAreaId);
            pdaData.CurrWhLoc = await Furion.App.GetService<SqlSugarRepository<BdWhArea>>(ServiceProvider)
                .Change<BdWhLoc>().GetByIdAsync(areaLocs[0].WhLocId);
        }
        else
        {
            // Cutter scans are refused until an area is set, which keeps WhArea non-null on every
            // CutterInfo that Submit dereferences.
            if (pdaData.CurrWhArea == null) throw Oops.Bah("请先扫描或选择库区库位");
            var cutter = await Furion.App.GetService<SqlSugarRepository<EngCutter>>(ServiceProvider)
                .GetFirstAsync(r => r.Number == barcode);
            if (cutter == null) throw Oops.Bah($"没有找到刀具[{barcode}]");
            // A null and a zero WhAreaId both count as not in stock; any other value means the
            // cutter is already stored.
            if ((cutter.WhAreaId ?? 0) != 0) throw Oops.Bah($"刀具[{barcode}]已在库");
            // Duplicates are detected by cutter Id, and only within this session's pending list.
            if (pdaData.CutterInfos.Any(r => r.Cutter.Id == cutter.Id))
                throw Oops.Bah($"刀具[{barcode}]已扫描");

            decimal finishQty = 0;
            // The quantity is only computed when outbound date, order number and work step are all
            // set. Otherwise it stays 0; for example, a cutter never checked out enters with
            // FinishQty 0.
            if (cutter.OutboundDate.HasValue && cutter.OrderBillNo != null && cutter.OperId.HasValue)
            {
                // Sums the FinishQty of entries with this order and work step, inside the window
                // from checkout to now. An entry is counted once when at least one report row
                // matches.
                finishQty = await Furion.App.GetService<SqlSugarRepository<EngCutter>>(ServiceProvider)
                    .Change<PrdMi>()
                    .AsQueryable()
                    .InnerJoin<PrdMiEntry>((t1, t2) => t1.Id == t2.Id)
                    .Where((t1, t2) => t1.OrderBillNo == cutter.OrderBillNo
                                       && t2.OperId == cutter.OperId
                                       && SqlFunc.Subqueryable<PrdOperReport>()
                                           .Where(t3 => t3.MiId == t1.Id && t3.CreateTime >= cutter.OutboundDate && t3.CreateTime <= DateTime.Now)
                                           .Any())
                    .SumAsync((t1, t2) => t2.FinishQty);
            }

            // The work step found by the cutter's OperId is kept as InEngOper, which Submit copies
            // into the entry's Oper.
            var engOper = await Furion.App.GetService<SqlSugarRepository<EngCutter>>(ServiceProvider)
                .Change<EngOper>()
                .GetFirstAsync(e => e.Id == cutter.OperId);

            pdaData.CutterInfos.Add(new PdaCutterData.CutterInfo()
            {
                Cutter = cutter,
                WhArea = pdaData.CurrWhArea,
                WhLoc = pdaData.CurrWhLoc,
                InEngOper = engOper,
                FinishQty = finishQty,
                IsUpkeep = false
            });
        }

        RefreshShow(tranId);
    }

    public override async Task Submit(long tranId, string submitKey, object submitData, bool isRepeat)
    {
        PdaCutterData pdaData = GetPdaData(tranId);
        // An empty list fails before a missing employee, and both fail before any database work
        // starts.
        if (pdaData.CutterInfos.Count <= 0) throw Oops.Bah("没有提交数据");
        PrdCutterInService service = Furion.App.GetService<PrdCutterInService>(ServiceProvider);
        var entries = new List<PrdCutterInEntry>();
        if (pdaData.Employee == null) throw Oops.Bah("请填写入库人！");
        // Every entry gets zero ids and Seq 1. Order number and work-step id come from the cutter
        // record; area, location, quantity and upkeep flag come from the scan.
        pdaData.CutterInfos.ForEach(r => entries.Add(new PrdCutterInEntry
        {
            EntryId = 0,
            Id = 0,
            Seq = 1,
            CutterId = r.Cutter.Id,
            Cutter = r.Cutter,
            WhAreaId = r.WhArea.Id,
            WhArea = r.WhArea,
            WhLocId = r.WhLoc.Id,
            WhLoc = r.WhLoc,
            OrderBillNo = r.Cutter.OrderBillNo,
            OperId = r.Cutter.OperId,
            Oper = r.InEngOper,
            FinishQty = r.FinishQty,
            IsUpkeep = r.IsUpkeep
        }));
        var sugarRepository = Furion.App.GetService<SqlSugarRepository<BarBarcode>>(ServiceProvider);
        // IsNoTran() is passed as the transaction flag, so the unit of work begins a transaction
        // only when none is already open on the connection.
        SugarUnitOfWork uow = sugarRepository.RootContext.CreateContext(sugarRepository.Context.Ado.IsNoTran());
        try
        {
            var addInput = new PrdCutterIn
            {
                Date = Convert.ToDateTime(pdaData.HeadCells["BillDate"]),
                EmployeeId = pdaData.Employee?.Id,
                DepartmentId = pdaData.Department?.Id,
                Memo = pdaData.HeadCells.TryGetValue("Memo", out var val) ? val : "",
                Entries = entries
            };
            var id = await service.AddAsync(addInput);
            var executeResults = await service.AuditAsync(new IdsInput() { Ids = new() { id } });
            // Only the first audit result for the single new id is checked. A failure throws its
            // message before Commit, so Commit is skipped.
            if (!executeResults.First().IsSuccess) throw Oops.Bah(executeResults.First().Message);
            uow.Commit();
            // The cached bill data for tranId is removed only after a successful commit; any
            // exception skips this call.
            DataCacheService.DelBillData(tranId);
        }
        catch (Exception e)
        {
            // Only the message is logged. throw; rethrows the original exception with its stack,
            // and finally disposes the unit of work on every path.
            Logger.LogError(e.Message);
            throw;
        }
        finally
        {
            uow.Dispose();
        }
    }

    private class PdaCutterInSchema : IPdaSchema
    {
        public PdaCutterInSchema()
        {
            // Fields are billDate, whArea, employee, department and memo. Each lookup's LookupKey
            // equals its FieldDataKey, with LookupDataKey and LookupMappings left null.
            HeadCells = 
            [
                new() { Fieldname = "billDate", Caption = "单据日期", Type = "date", Readonly = false, IsShow = true, FieldDataKey = "head.BillDate" },
                new()
                {
                    Fieldname = "whArea", Caption = "库区库位", Type = "lookup", Readonly = false, IsShow = true, FieldDataKey = "head.WhArea",
                    Lookup = new PdaLookup { LookupKey = "head.WhArea", LookupDataKey = null, LookupMappings = null }
                },
                new()
                {
                    Fieldname = "employee", Caption = "入库人", Type = "lookup", Readonly = false, IsShow = true, FieldDataKey = "head.Employee",
                    Lookup = new PdaLookup { LookupKey = "head.Employee", LookupDataKey = null, LookupMappings = null }
                },
                new()
                {
                    Fieldname = "department", Caption = "入库部门", Type = "lookup", Readonly = false, IsShow = true, FieldDataKey = "head.Department",
                    Lookup = new PdaLookup { LookupKey = "head.Department", LookupDataKey = null, LookupMappings = null }
                },
                new() { Fieldname = "memo", Caption = "备注", Type = "string", Readonly = false, IsShow = true, FieldDataKey = "head.Memo" }
            ];
        }

        public List<PdaColumn> HeadCells { get; }
    }
}
