/*
 * Supplies PDA lookup data for production BOM verification records that are still unverified. Each
 * of the three query methods runs the same query. It loads first-layer navigation data, optionally
 * matches the filter against the linked PrdMi bill numbers, and keeps records with IsVerified
 * false, newest first, capped at 100 rows. The result is a DataTable with Id, prdBillNo and
 * orderBillNo columns. GetLookupOutput turns such a table into lookup items.
 */
using Admin.NET.Core;
using Lanvirex.Application.Pda.Bill.Model.Basic.Local;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core.Entity.Prd;
using System.Data;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud;

public class PdaPrdBomVerificationModel : PdaLocalBasicLookupModel<PrdBomVerification>
{
    public PdaPrdBomVerificationModel(IServiceProvider serviceProvider, SqlSugarRepository<PrdBomVerification> rep) : base(serviceProvider, rep)
    {
    }


    public override DataTable QueryBasicData(long tranId, string filter)
    {
        // A null or empty filter skips the text condition, so the newest 100 unverified records
        // come back. Otherwise a record matches when either BillNo or EsBillNo contains the
        // filter.
        var data = App.GetRequiredService<SqlSugarRepository<PrdBomVerification>>().AsQueryable()
        .IncludesAllFirstLayer()
        .WhereIF(!string.IsNullOrEmpty(filter),
        f => f.PrdMi.BillNo.Contains(filter) || f.PrdMi.EsBillNo.Contains(filter))
        .Where(f => f.IsVerified == false)
        .OrderByDescending(o => o.CreateTime)
        .Select(s => new
        {
            s.Id,
            prdBillNo = s.PrdMi.BillNo,
            orderBillNo = s.PrdMi.EsBillNo,
        })
        .Take(100)
        .ToDataTable();

        return data;
    }

    public override List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable table)
    {
        var ls = new List<PdaLookupOutput>();

        // An empty table yields an empty list.
        foreach (DataRow row in table.Rows)
        {
            // DataRow name lookup ignores case, so "OrderBillNo" reads the orderBillNo column. For
            // example, prdBillNo P1 and orderBillNo S9 give Key P1, Title P1_S9 and SubTitle S9.
            var po = new PdaLookupOutput()
            {
                Key = $"{row["prdBillNo"]}",
                Title = $"{row["prdBillNo"]}_{row["OrderBillNo"]}",
                SubTitle = $"{row["OrderBillNo"]}",
            };

            ls.Add(po);
        }

        return ls;
    }

    public override DataTable GetBasicData(long tranId, string filter)
    {
        // Same query, filter and 100-row cap as QueryBasicData.
        var data = App.GetRequiredService<SqlSugarRepository<PrdBomVerification>>().AsQueryable()
            .IncludesAllFirstLayer()
            .WhereIF(!string.IsNullOrEmpty(filter),
                f => f.PrdMi.BillNo.Contains(filter) || f.PrdMi.EsBillNo.Contains(filter))
            .Where(f => f.IsVerified == false)
            .OrderByDescending(o => o.CreateTime)
            .Select(s => new
            {
                s.Id,
                prdBillNo = s.PrdMi.BillNo,
                orderBillNo = s.PrdMi.EsBillNo,
            })
            .Take(100)
            .ToDataTable();

        return data;
    }

    public override DataTable QueryCustomData(long tranId, string filter)
    {
        // Same query, filter and 100-row cap as QueryBasicData.
        var data = App.GetRequiredService<SqlSugarRepository<PrdBomVerification>>().AsQueryable()
            .IncludesAllFirstLayer()
            .WhereIF(!string.IsNullOrEmpty(filter),
                f => f.PrdMi.BillNo.Contains(filter) || f.PrdMi.EsBillNo.Contains(filter))
            .Where(f => f.IsVerified == false)
            .OrderByDescending(o => o.CreateTime)
            .Select(s => new
             {
                 s.Id,
                 prdBillNo = s.PrdMi.BillNo,
                 orderBillNo = s.PrdMi.EsBillNo,
            })
            .Take(100)
            .ToDataTable();

        return data;
    }
}
