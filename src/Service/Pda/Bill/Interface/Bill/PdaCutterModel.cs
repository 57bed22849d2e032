/*
 * Shared head handling for cutter screens. Initialization stamps today's date. Lookup queries and
 * selections fill head objects in the per-transaction data, and field edits go straight into
 * HeadCells. Each change then ends with RefreshShow, which rebuilds the display from that data.
 * Subclasses supply the title through SetTitle.
 */
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Prd;
using Lanvirex.Application.Pda.Proxy.Dto;

namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

/// <summary>
/// 刀具(入库, 领用, 调拨)模型基类: 表头(日期, 库区库位, 人员, 部门, 工单, 工序, 备注)和扫描的刀具
/// </summary>
public abstract class PdaCutterModel : PdaModelBillBase<PdaCutterShow, PdaCutterData>
{
    protected PdaCutterModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>界面标题</summary>
    protected abstract string SetTitle();

    /// <summary>
    /// The date is stored in HeadCells as yyyy-MM-dd text, so it shows like any other head field.
    /// </summary>
    public override void BillDataInitialization(IPdaData pdaData)
    {
        var data = (PdaCutterData)pdaData;
        data.Title = SetTitle();
        data.BillDate = DateTime.Today;
        data.HeadCells["BillDate"] = data.BillDate.ToString("yyyy-MM-dd");
        // The screen shows the title and date at once, without waiting for a later edit.
        RefreshShow(data.TranId);
    }

    public override void RefreshShow(long tranId)
    {
        var data = GetPdaData(tranId);
        var show = GetPdaShow(tranId);
        show.Title = data.Title;
        // A copy of HeadCells is built, so the display keys added here never reach the stored
        // data. WhArea is empty when no area is chosen. A missing location leaves empty brackets,
        // as in "[A1]Main []".
        show.HeadCells = new Dictionary<string, string>(data.HeadCells)
        {
            ["WhArea"] = data.CurrWhArea == null ? "" : $"[{data.CurrWhArea.Number}]{data.CurrWhArea.Name} [{data.CurrWhLoc?.Number}]{data.CurrWhLoc?.Name}",
            ["Employee"] = data.Employee?.Name ?? "",
            ["Department"] = data.Department?.Name ?? "",
            ["OrderBillNo"] = data.OrderBillNo ?? "",
            ["Oper"] = data.CurrEngOper == null ? "" : $"[{data.CurrEngOper.Number}]{data.CurrEngOper.Name}"
        };
        // Value shows the finished quantity, unless a destination area is set; then it shows that
        // area and location. IsUpkeep drives the check mark. Every r.Cutter must be non-null for
        // the Id and Title.
        show.Cutters = data.CutterInfos.Select(r => new PdaApiVanCell
        {
            Id = $"{r.Cutter.Id}",
            Title = $"[{r.Cutter.Number}]{r.Cutter.Name}",
            Label = $"[{r.WhArea?.Number}]{r.WhArea?.Name} [{r.WhLoc?.Number}]{r.WhLoc?.Name}",
            Value = r.DestWhArea == null ? $"{r.FinishQty}" : $"[{r.DestWhArea.Number}]{r.DestWhArea.Name} [{r.DestWhLoc?.Number}]{r.DestWhLoc?.Name}",
            IsCheck = r.IsUpkeep
        }).ToList();
    }

    public override async Task<List<PdaLookupOutput>> LookupQuery(long tranId, string lookupKey, string lookupValue)
    {
        // A null search text becomes empty, so the Contains filters below never compare against
        // null.
        lookupValue ??= "";
        switch (lookupKey)
        {
            case "head.Employee":
                return (await Rep.Change<BdEmployee>().GetListAsync(r => r.Number.Contains(lookupValue) || r.Name.Contains(lookupValue)))
                    .Select(r => new PdaLookupOutput { Key = $"{r.Id}", Title = r.Number, SubTitle = r.Name }).ToList();
            case "head.Department":
                return (await Rep.Change<BdDepartment>().GetListAsync(r => r.Number.Contains(lookupValue) || r.Name.Contains(lookupValue)))
                    .Select(r => new PdaLookupOutput { Key = $"{r.Id}", Title = r.Number, SubTitle = r.Name }).ToList();
            case "head.WhArea":
                // Locations are listed together with their area. The key is the location Id, and
                // the title reads area|location, as in A1|L03.
                return await Rep.Change<BdWhLoc>().AsQueryable().InnerJoin<BdWhArea>((t1, t2) => t1.WhAreaId == t2.Id)
                    .Where((t1, t2) => t1.Number.Contains(lookupValue) || t2.Number.Contains(lookupValue))
                    .Select((t1, t2) => new PdaLookupOutput { Key = t1.Id.ToString(), Title = t2.Number + "|" + t1.Number, SubTitle = t2.Name + " " + t1.Name })
                    .ToListAsync();
            case "head.OrderBillNo":
                // The key is the bill's OrderBillNo rather than an Id, which is why
                // SelectLookupData handles this lookup on its own path.
                return (await Rep.Change<PrdMi>().GetListAsync(r => r.OrderBillNo.Contains(lookupValue)))
                    .Select(r => new PdaLookupOutput { Key = r.OrderBillNo, Title = r.OrderBillNo, SubTitle = r.BillNo }).ToList();
            case "head.Oper":
                return (await Rep.Change<EngOper>().GetListAsync(r => r.Number.Contains(lookupValue) || r.Name.Contains(lookupValue)))
                    .Select(r => new PdaLookupOutput { Key = $"{r.Id}", Title = r.Number, SubTitle = r.Name }).ToList();
            // Unknown lookup keys throw, the same way SelectLookupData does.
            default:
                throw Oops.Bah(L.Text["没有找到指定Lookup[{0}]", lookupKey]);
        }
    }

    public override async Task SelectLookupData(long tranId, string lookupKey, string valueKey)
    {
        var data = GetPdaData(tranId);
        // Order bill keys are text, so this case returns before the numeric conversion below,
        // which would throw on them.
        if (lookupKey == "head.OrderBillNo")
        {
            // The first bill with that order number must exist, but only its number is kept.
            data.OrderBillNo = (await Rep.Change<PrdMi>().GetFirstAsync(r => r.OrderBillNo == valueKey))?.OrderBillNo ?? throw Oops.Bah(L.Text["没有找到[{0}]", valueKey]);
            RefreshShow(tranId);
            return;
        }

        // The remaining lookups use numeric Ids. A non-numeric value throws here, before any query
        // runs.
        var id = Convert.ToInt64(valueKey);
        switch (lookupKey)
        {
            case "head.Employee":
                data.Employee = await Rep.Change<BdEmployee>().GetFirstAsync(r => r.Id == id) ?? throw Oops.Bah(L.Text["没有找到[{0}]", valueKey]);
                break;
            case "head.Department":
                data.Department = await Rep.Change<BdDepartment>().GetFirstAsync(r => r.Id == id) ?? throw Oops.Bah(L.Text["没有找到[{0}]", valueKey]);
                break;
            case "head.Oper":
                data.CurrEngOper = await Rep.Change<EngOper>().GetFirstAsync(r => r.Id == id) ?? throw Oops.Bah(L.Text["没有找到[{0}]", valueKey]);
                break;
            case "head.WhArea":
                // Choosing a location also sets its area. If that area is not found, CurrWhArea
                // becomes null and the head shows no area.
                data.CurrWhLoc = await Rep.Change<BdWhLoc>().GetFirstAsync(r => r.Id == id) ?? throw Oops.Bah(L.Text["没有找到[{0}]", valueKey]);
                data.CurrWhArea = await Rep.Change<BdWhArea>().GetFirstAsync(r => r.Id == data.CurrWhLoc.WhAreaId);
                break;
            default:
                throw Oops.Bah(L.Text["没有找到指定Lookup[{0}]", lookupKey]);
        }

        RefreshShow(tranId);
    }

    /// <summary>修改表头字段(head.BillDate, head.Memo, ...)</summary>
    public override Task SelectFieldData(long tranId, string fieldKey, string fieldValue)
    {
        // A key such as head.Memo is stored under Memo. A key without the prefix is stored as
        // given.
        GetPdaData(tranId).HeadCells[fieldKey.Replace("head.", "")] = fieldValue;
        RefreshShow(tranId);
        return Task.CompletedTask;
    }

    /// <summary>删除扫描的刀具(valueKey 为刀具 Id)</summary>
    public override Task DeleteData(long tranId, string dataKey, string valueKey)
    {
        // Every cutter with that Id is removed, and an unknown Id changes nothing.
        GetPdaData(tranId).CutterInfos.RemoveAll(r => $"{r.Cutter.Id}" == valueKey);
        RefreshShow(tranId);
        return Task.CompletedTask;
    }
}
