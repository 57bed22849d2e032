/*
 * Builds the master data for one production test and gives the test direct access to the app's
 * SqlSugar client. It first makes sure a bill-number rule exists for each listed entity, then
 * inserts a unit, a product, a part, two operations and an employee. Every number ends with Key,
 * so several instances can share one database. AuditedMi uses these ids to create and audit a
 * production order through the API. Entry and DispatchLine read order lines back and format
 * dispatch input.
 */
using Admin.NET.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using Xunit;

namespace Lanvirex.Tests.Production;

/// <summary>Units, materials, operations, an employee and bill-number rules for the production tests.</summary>
public sealed class ProdData
{
    public ISqlSugarClient Db { get; }
    public long Unit, Product, Part, Oper10, Oper20, Employee;
    /// <summary>
    /// The last six characters of a fresh id, appended to every number so that one instance's rows
    /// do not collide with another's.
    /// </summary>
    public string Key { get; } = NewId().ToString()[^6..];

    public static long NewId() => Yitter.IdGenerator.YitIdHelper.NextId();

    public ProdData(AppFactory app)
    {
        Db = app.Services.GetRequiredService<ISqlSugarClient>();
        // A rule is added only when no rule with that number exists, so instances sharing a
        // database do not create duplicates. Each rule is a fixed element equal to the entity name
        // followed by a 4-digit serial.
        foreach (var e in new[] { "PrdMi", "PrdDispatch", "PrdOperReport", "QmInspectBill", "QmBarcodeBatchRelease", "QmBarcodeRepair", "QmInspectionReport", "QmInspectPlan" })
            if (!Db.Queryable<SysCodeRule>().Any(u => u.Number == e + "_BillNo"))
            {
                var rule = Add(new SysCodeRule { Number = e + "_BillNo", Name = e, EntityName = e });
                Db.Insertable(new List<SysCodeRuleEntry> { new() { EntryId = NewId(), Id = rule, Seq = 1, ElementValue = e }, new() { EntryId = NewId(), Id = rule, Seq = 2, ElementType = ElementType.Serial, Length = 4 } }).ExecuteCommand();
            }
        Unit = Add(new BdUnit { Number = "U" + Key, Name = "个" });
        Product = Add(new BdMaterial { Number = "P" + Key, Name = "成品", JobSwitchTime = 10 });
        Part = Add(new BdMaterial { Number = "R" + Key, Name = "原料" });
        Oper10 = Add(new EngOper { Number = "A" + Key, Name = "组装", WorkTime = 2 });
        Oper20 = Add(new EngOper { Number = "B" + Key, Name = "测试", WorkTime = 1 });
        Employee = Add(new BdEmployee { Number = "E" + Key, Name = "张三" });
    }

    /// <summary>
    /// Gives the entity a fresh id before inserting it and returns that id, so callers can link
    /// rows without reading them back.
    /// </summary>
    public long Add<T>(T entity) where T : EntityBaseId, new()
    {
        entity.Id = NewId();
        Db.Insertable(entity).ExecuteCommand();
        return entity.Id;
    }

    /// <summary>An audited production order of the product with operations 10 and 20 of qty each.</summary>
    public async Task<(long Mi, long Entry10, long Entry20)> AuditedMi(AppFactory app, decimal qty, int deliveryDays = 20)
    {
        // Both operations are created for the full order quantity, with work times 2 and 1.
        var r = await app.PostAsync("prdMi/add", new
        {
            date = DateTime.Today, materialId = Product, unitId = Unit, qty, deliveryTime = DateTime.Today.AddDays(deliveryDays), followLineBillNo = "F" + Key,
            entries = new[] { new { seq = 1, operNo = 10, operId = Oper10, operQty = qty, workTime = 2m }, new { seq = 2, operNo = 20, operId = Oper20, operQty = qty, workTime = 1m } }
        });
        Assert.True(r.Ok, r.ToString());
        var mi = r.Result.GetValue<long>();
        // Audit replies with one result per id; the first result must report success.
        Assert.True((await app.PostAsync("prdMi/audit", new { ids = new[] { mi } })).Result[0]["isSuccess"].GetValue<bool>());
        // Lines are sorted in memory by operation number, so Entry10 and Entry20 come back in that
        // order.
        var entries = Db.Queryable<PrdMiEntry>().Where(u => u.Id == mi).ToList().OrderBy(u => u.OperNo).ToList();
        return (mi, entries[0].EntryId, entries[1].EntryId);
    }

    /// <summary>
    /// Reads the order line again on every call, so it reflects changes that API calls made after
    /// AuditedMi.
    /// </summary>
    public PrdMiEntry Entry(long entryId) => Db.Queryable<PrdMiEntry>().First(u => u.EntryId == entryId);

    /// <summary>One dispatch line "begin|end|qty|operator||equipment" for the dispatch API.</summary>
    public string DispatchLine(decimal qty, long? equipment = null) =>
        $"{DateTime.Today:yyyy-MM-dd}|{DateTime.Today.AddDays(1):yyyy-MM-dd}|{qty}|{Employee}||{equipment}";
}
