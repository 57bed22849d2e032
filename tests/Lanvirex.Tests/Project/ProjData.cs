using Admin.NET.Core;
using Lanvirex.Core.Entity;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using Xunit;

namespace Lanvirex.Tests.Project;

/// <summary>Rows the project-specific tests post against, written straight into the test store, and the code rules their bills number by.</summary>
public sealed class ProjData(AppFactory app)
{
    public ISqlSugarClient Db => app.Services.GetRequiredService<ISqlSugarClient>();
    public static long NewId() => Yitter.IdGenerator.YitIdHelper.NextId();

    public long Add<T>(T entity) where T : EntityBaseId, new()
    {
        if (entity.Id == 0) entity.Id = NewId();
        Db.Insertable(entity).ExecuteCommand();
        return entity.Id;
    }

    public void AddRange<T>(params T[] rows) where T : class, new() => Db.Insertable(rows.ToList()).ExecuteCommand();

    /// <summary>A code rule "prefix + 3-digit serial" named number (e.g. ProjDelivery_BillNo) for entity.</summary>
    public async Task Rule(string number, string entity, string prefix)
    {
        if (Db.Queryable<SysCodeRule>().Any(u => u.Number == number)) return;
        var r = await app.PostAsync("sysCodeRule/add", new { number, name = number, entityName = entity,
            entries = new object[] { new { seq = 1, elementType = 0, elementValue = prefix }, new { seq = 2, elementType = 3, length = 3 } } });
        Assert.True(r.Ok, r.ToString());
    }

    /// <summary>A barcode of material number mat, qty, from source bill src (line 1).</summary>
    public BarBarcode Barcode(string code, string mat = "M1", decimal qty = 10, string src = "PO1") =>
        new() { Id = NewId(), Barcode = code, MaterialNumber = mat, MaterialName = mat, Qty = qty, SourceBillNo = src, SourceBillEntrySeq = "1", BatchNo = "L1" };
}
