/*
 * Looks up warehouse area and bin pairs for the PDA. Each query method starts from areas
 * left-joined to their bins and runs through a context that has warehouse and area filters added
 * on BdWhArea columns. Each returns a DataTable with the same six columns, which GetLookupOutput
 * turns into lookup entries. The entry key has the form area id, underscore, bin id, and
 * GetBasicData splits that key to find the single row again.
 */
using Admin.NET.Core;
using Magicodes.ExporterAndImporter.Core.Extension;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core.Entity;
using SqlSugar;
using System.Data;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Local;
public class PdaLocalBdStockLocModel : PdaLocalBasicLookupModel<BdWhLoc>
{
    public override string LookupKey => "PdaLocalBdStockLocModel";

    public PdaLocalBdStockLocModel(IServiceProvider serviceProvider, SqlSugarRepository<BdWhLoc> rep) : base(serviceProvider, rep)
    {
    }

    public override List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable table)
    {
        var results = new List<PdaLookupOutput>();
        foreach (DataRow row in table.Rows)
        {
            // For area 5 and bin 12 the key is "5_12". An area with no bins has an empty bin id,
            // so its key is "5_".
            var input = new PdaLookupOutput()
            {
                Key = $"{row["WhAreaId"]}_{row["WhLocId"]}",
                Title = $"{row["WhAreaNumber"]} {row["WhLocNumber"]}",
                SubTitle = $"{row["WhAreaName"]} {row["WhLocName"]}"
            };
            results.Add(input);
        }

        return results;
    }

    public override DataTable QueryBasicData(long tranId, string filter)
    {
        // The filters are added to the repo's context. The query is then run through
        // repo.Queryable, so the filters apply to the rows it reads.
        var repo = Rep.Context.AddWarehouseFilter<BdWhArea>(ServiceProvider, u => u.WarehouseId)
            .AddWhAreaFilter<BdWhArea>(ServiceProvider, u => u.Id);

        // The left join keeps areas that have no bins, and their bin columns come back null. An
        // empty filter skips the text match. Otherwise a row matches when the area or the bin
        // number or name contains the filter text.
        var query = Rep.Change<BdWhArea>().AsQueryable()
            .LeftJoin<BdWhLoc>((s, l) => s.Id == l.WhAreaId)
            .WhereIF(!string.IsNullOrEmpty(filter), (s, l) =>
                s.Number.Contains(filter)
                || s.Name.Contains(filter)
                || l.Number.Contains(filter)
                || l.Name.Contains(filter));

        // The bin id is cast to a nullable long so rows without a bin can hold null. Take(20) caps
        // the result at twenty rows.
        var data = repo.Queryable(query.Select((s, l) => new
        {
            WhAreaId = s.Id,
            WhAreaNumber = s.Number,
            WhAreaName = s.Name,
            WhLocId = (long?)l.Id,
            WhLocNumber = l.Number,
            WhLocName = l.Name
        })).Take(20).ToList();

        return data.ToDataTable();
    }

    public override DataTable GetBasicData(long tranId, string filter)
    {
        // WhAreaId_WhLocId
        var key = filter.Split("_");
        // The filter must contain an underscore, or reading the second part throws. An id that
        // fails to parse stays 0. An empty bin id matches areas that have no bins.
        long.TryParse(key[0], out long whAreaId);
        long.TryParse(key[1], out long whLocId);

        var repo = Rep.Context.AddWarehouseFilter<BdWhArea>(ServiceProvider, u => u.WarehouseId)
            .AddWhAreaFilter<BdWhArea>(ServiceProvider, u => u.Id);

        var query = Rep.Change<BdWhArea>().AsQueryable()
            .LeftJoin<BdWhLoc>((s, l) => s.Id == l.WhAreaId)
            .Where((s, l) => s.Id == whAreaId && SqlFunc.IsNull(l.Id, 0L) == whLocId);

        var data = repo.Queryable(query.Select((s, l) => new
        {
            WhAreaId = s.Id,
            WhAreaNumber = s.Number,
            WhAreaName = s.Name,
            WhLocId = (long?)l.Id,
            WhLocNumber = l.Number,
            WhLocName = l.Name
        })).ToList();

        return data.ToDataTable();
    }

    public override DataTable QueryCustomData(long tranId, string filter)
    {
        // WhAreaNumber_WhLocNumber
        var key = filter.Split("_");
        var whAreaNumber = key[0] ?? "";
        // With no underscore the bin number becomes "". Any parts after the second are ignored, so
        // "A_01_L03" gives area "A" and bin "01".
        var whLocNumber = key.Length > 1 ? key[1] ?? "" : "";

        var repo = Rep.Context.AddWarehouseFilter<BdWhArea>(ServiceProvider, u => u.WarehouseId)
            .AddWhAreaFilter<BdWhArea>(ServiceProvider, u => u.Id);

        var query = Rep.Change<BdWhArea>().AsQueryable()
            .LeftJoin<BdWhLoc>((s, l) => s.Id == l.WhAreaId)
            .Where((s, l) => s.Number == whAreaNumber && l.Number == whLocNumber);

        var data = repo.Queryable(query.Select((s, l) => new
        {
            WhAreaId = s.Id,
            WhAreaNumber = s.Number,
            WhAreaName = s.Name,
            WhLocId = (long?)l.Id,
            WhLocNumber = l.Number,
            WhLocName = l.Name
        })).ToList();

        return data.ToDataTable();
    }
}
