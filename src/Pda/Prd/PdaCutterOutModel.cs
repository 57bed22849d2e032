/*
 * Runs a handheld tool checkout session kept under tranId. Each ScanBarcode call finds a cutter by
 * number, requires it to be in stock and not yet scanned, and appends it with the area and
 * location it is stored in. No location barcode is used; the current area and location follow the
 * last scanned cutter. Submit builds one PrdCutterOut bill from the list plus the session's
 * employee, department, order number and work step. It then adds and audits the bill through
 * PrdCutterOutService in a SqlSugar unit of work, committing only after a successful audit.
 */
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Mapster;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using Admin.NET.Core;
using Admin.NET.Core.Service;
using SqlSugar;

namespace Lanvirex.Application.Pda.Prd;

public class PdaCutterOutModel : PdaCutterModel
{
    public override IPdaSchema BillSchema { get; } = new PdaCutterOutSchema();

    public PdaCutterOutModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    public override string Key => "CutterOut";

    protected override string SetTitle()
    {
        return "刀具出库";
    }

    public override async Task ScanBarcode(long tranId, string barcode, bool isRepeat, ExtensionObject ext)
    {
        var pdaData = GetPdaData(tranId);
        // IncludesAllFirstLayer loads the cutter's direct navigation properties, which fills
        // cutter.WhArea and cutter.WhLoc used below.
        var cutter = await Furion.App.GetService<SqlSugarRepository<EngCutter>>(ServiceProvider)
            .AsQueryable()
            .IncludesAllFirstLayer()
            .FirstAsync(r => r.Number == barcode);

        if (cutter == null) throw Oops.Bah($"没有找到刀具[{barcode}]");
        // Only a null WhAreaId counts as not in stock here; a zero value passes this check.
        if (cutter.WhAreaId == null) throw Oops.Bah($"刀具[{barcode}]不在库");
        if (pdaData.CutterInfos.Any(r => r.Cutter.Id == cutter.Id))
            throw Oops.Bah($"刀具[{barcode}]已扫描");
        // These are overwritten on each scan, so after several scans they hold the last cutter's
        // area and location.
        pdaData.CurrWhArea = cutter.WhArea;
        pdaData.CurrWhLoc = cutter.WhLoc;
        pdaData.CutterInfos.Add(new PdaCutterData.CutterInfo()
        {
            Cutter = cutter,
            WhArea = cutter.WhArea,
            WhLoc = cutter.WhLoc
        });
        RefreshShow(tranId);
    }

    public override async Task Submit(long tranId, string submitKey, object submitData, bool isRepeat)
    {
        PdaCutterData pdaData = GetPdaData(tranId);
        if (pdaData.CutterInfos.Count <= 0) throw Oops.Bah("没有提交数据");
        PrdCutterOutService service = Furion.App.GetService<PrdCutterOutService>(ServiceProvider);
        if (pdaData.Employee == null) throw Oops.Bah("请填写领用人！");
        var entries = new List<PrdCutterOutEntry>();
        // Area and location ids fall back to 0 when a scanned cutter's navigation is null. Every
        // entry gets zero ids and Seq 1.
        pdaData.CutterInfos.ForEach(r => entries.Add(new PrdCutterOutEntry
        {
            EntryId = 0,
            Id = 0,
            Seq = 1,
            CutterId = r.Cutter.Id,
            Cutter = r.Cutter,
            WhAreaId = r.WhArea?.Id ?? 0,
            WhArea = r.WhArea,
            WhLocId = r.WhLoc?.Id ?? 0,
            WhLoc = r.WhLoc,
        }));
        var sugarRepository = Furion.App.GetService<SqlSugarRepository<BarBarcode>>(ServiceProvider);
        SugarUnitOfWork uow = sugarRepository.RootContext.CreateContext(sugarRepository.Context.Ado.IsNoTran());
        try
        {
            // Order number and work step for the header come from the session data, not from the
            // scanned cutters.
            var id = await service.AddAsync(new PrdCutterOut
            {
                Date = Convert.ToDateTime(pdaData.HeadCells["BillDate"]),
                EmployeeId = pdaData.Employee?.Id,
                DepartmentId = pdaData.Department?.Id,
                OrderBillNo = pdaData.OrderBillNo,
                OperId = pdaData.CurrEngOper?.Id,
                Oper = pdaData.CurrEngOper,
                Entries = entries
            });
            var executeResults = await service.AuditAsync(new IdsInput() { Ids = new() { id } });
            // A failed first audit result throws its message, so Commit and the cache removal are
            // skipped. The finally block disposes the unit of work either way.
            if (!executeResults.First().IsSuccess) throw Oops.Bah(executeResults.First().Message);
            uow.Commit();
            DataCacheService.DelBillData(tranId);
        }
        catch (Exception e)
        {
            Logger.LogError(e.Message);
            throw;
        }
        finally
        {
            uow.Dispose();
        }
    }

    private class PdaCutterOutSchema : IPdaSchema
    {
        public PdaCutterOutSchema()
        {
            // Fields are billDate plus employee, department, orderBillNo and oper lookups. Each
            // LookupKey equals its FieldDataKey.
            HeadCells =
            [
                new() { Fieldname = "billDate", Caption = "单据日期", Type = "date", Readonly = false, IsShow = true, FieldDataKey = "head.BillDate" },
                new()
                {
                    Fieldname = "employee", Caption = "领用人", Type = "lookup", Readonly = false, IsShow = true, FieldDataKey = "head.Employee",
                    Lookup = new PdaLookup { LookupKey = "head.Employee", LookupDataKey = null, LookupMappings = null }
                },
                new()
                {
                    Fieldname = "department", Caption = "领用部门", Type = "lookup", Readonly = false, IsShow = true, FieldDataKey = "head.Department",
                    Lookup = new PdaLookup { LookupKey = "head.Department", LookupDataKey = null, LookupMappings = null }
                },
                new()
                {
                    Fieldname = "orderBillNo", Caption = "订单编号", Type = "lookup", Readonly = false, IsShow = true, FieldDataKey = "head.OrderBillNo",
                    Lookup = new PdaLookup { LookupKey = "head.OrderBillNo", LookupDataKey = null, LookupMappings = null }
                },
                new()
                {
                    Fieldname = "oper", Caption = "工序", Type = "lookup", Readonly = false, IsShow = true, FieldDataKey = "head.Oper",
                    Lookup = new PdaLookup { LookupKey = "head.Oper", LookupDataKey = null, LookupMappings = null }
                }
            ];
        }
        public List<PdaColumn> HeadCells { get; }
    }
}
