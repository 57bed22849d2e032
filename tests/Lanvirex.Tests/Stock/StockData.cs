/*
 * Inserts per-test basic data straight into the store and wraps the HTTP calls the stock tests
 * share. The constructor adds a unit, two owners, a warehouse with two areas holding one location
 * each, and three materials, the last batch-managed. Every number ends with the last six
 * characters of a fresh id. It also adds the bill types and bill-number code rules the tests post
 * against, unless rows for them already exist in the shared store. The helpers post bills, run
 * per-id actions such as audit, and sum inventory rows back for checks.
 */
using Admin.NET.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Stk;
using Lanvirex.Core.Enum;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using Xunit;

namespace Lanvirex.Tests.Stock;

/// <summary>Basic data the stock tests post bills against, written straight into the test store.</summary>
public sealed class StockData
{
    /// <summary>
    /// This is the client from the app's own services, so the rows written here are the ones its
    /// routes read.
    /// </summary>
    public ISqlSugarClient Db { get; }
    /// <summary>
    /// These hold the ids of the rows the constructor inserts; Loc sits in Area and Loc2 in Area2.
    /// </summary>
    public long Unit, Owner, Owner2, Warehouse, Area, Area2, Loc, Loc2, Material, Material2, BatchMaterial;

    private static long NewId() => Yitter.IdGenerator.YitIdHelper.NextId();

    public StockData(AppFactory app)
    {
        Db = app.Services.GetRequiredService<ISqlSugarClient>();
        // [^6..] keeps the last six characters of the id's text.
        var key = NewId().ToString()[^6..];
        Unit = Add(new BdUnit { Number = "U" + key, Name = "个" });
        Owner = Add(new BdOwner { Number = "O" + key, Name = "货主甲" });
        Owner2 = Add(new BdOwner { Number = "P" + key, Name = "货主乙" });
        Warehouse = Add(new BdWarehouse { Number = "W" + key, Name = "成品仓" });
        Area = Add(new BdWhArea { Number = "A" + key, Name = "收货区", WarehouseId = Warehouse });
        Area2 = Add(new BdWhArea { Number = "B" + key, Name = "存储区", WarehouseId = Warehouse });
        Loc = Add(new BdWhLoc { Number = "L" + key, Name = "L1", WarehouseId = Warehouse, WhAreaId = Area });
        Loc2 = Add(new BdWhLoc { Number = "M" + key, Name = "L2", WarehouseId = Warehouse, WhAreaId = Area2 });
        Material = Add(new BdMaterial { Number = "MA" + key, Name = "螺丝" });
        Material2 = Add(new BdMaterial { Number = "MB" + key, Name = "螺母" });
        BatchMaterial = Add(new BdMaterial { Number = "MC" + key, Name = "胶水", IsBatchManage = true });
        // Bill types are matched by entity and number, and are inserted only when missing, with
        // the number also used as the name.
        foreach (var (entity, number) in BillTypes)
            if (!Db.Queryable<StkBillType>().Any(u => u.EntityName == entity && u.Number == number))
                Add(new StkBillType { EntityName = entity, Number = number, Name = number });
        // bill numbers: prefix + serial, one code rule per bill entity
        foreach (var entity in BillTypes.Select(u => u.Item1).Distinct().Append("StkTask"))
            if (!Db.Queryable<SysCodeRule>().Any(u => u.Number == entity + "_BillNo"))
            {
                var ruleId = Add(new SysCodeRule { Number = entity + "_BillNo", Name = entity, EntityName = entity });
                Db.Insertable(new List<SysCodeRuleEntry>
                {
                    new() { Id = ruleId, EntryId = NewId(), Seq = 1, ElementType = ElementType.Const, ElementValue = entity[3..] },
                    new() { Id = ruleId, EntryId = NewId(), Seq = 2, ElementType = ElementType.Serial, Length = 4 },
                }).ExecuteCommand();
            }
    }

    /// <summary>
    /// StkAdjustment appears twice, which is why the code-rule loop takes Distinct.
    /// </summary>
    private static readonly (string, string)[] BillTypes =
    [
        ("StkInStock", "QTRK"), ("StkOutStock", "QTCK"), ("StkInNotice", "RKTZ"), ("StkReceive", "SHD"), ("StkOutNotice", "CKTZ"),
        ("StkTransferNotice", "DBTZ"), ("StkTransfer", "DBD"), ("StkAdjustment", "KCTZRK"), ("StkAdjustment", "KCTZCK"),
        ("StkBatchAdjust", "PCTZ"), ("StkFreeze", "KCDJD"), ("StkOwnerTransfer", "HZZH"), ("StkAssembledApp", "ZZD"), ("StkStockCount", "PD"),
    ];

    public long Add<T>(T entity) where T : EntityBaseId, new()
    {
        // Any Id already set on the entity is overwritten with a new one.
        entity.Id = NewId();
        Db.Insertable(entity).ExecuteCommand();
        return entity.Id;
    }

    /// <summary>The stock of a material at a location (all rows summed).</summary>
    public (decimal Qty, decimal Lock, decimal Freeze) Stock(long materialId, long whLocId, long? ownerId = null, string batchNo = null)
    {
        // The database query filters by material and location only; owner and batch are filtered
        // in memory after ToList, and null means any. For example, batchNo "B1" sums only the B1
        // rows at that location.
        var rows = Db.Queryable<StkInventory>().Where(u => u.MaterialId == materialId && u.WhLocId == whLocId).ToList()
            .Where(u => (ownerId == null || u.OwnerId == ownerId) && (batchNo == null || u.BatchNo == batchNo)).ToList();
        return (rows.Sum(u => u.Qty), rows.Sum(u => u.LockQty), rows.Sum(u => u.FreezeQty));
    }

    /// <summary>A line of a bill at a location of the warehouse.</summary>
    public object Line(int seq, long materialId, decimal qty, long loc, string batchNo = null) => new
    {
        seq, materialId, qty, batchNo, unitId = Unit, ownerId = Owner,
        whAreaId = loc == Loc ? Area : Area2, whLocId = loc,
    };

    /// <summary>Puts stock in through an audited in-stock bill.</summary>
    public async Task<long> StockIn(AppFactory app, params (long Material, decimal Qty, long Loc)[] lines)
    {
        // Lines are numbered from 1 in the order given. Loc is placed in Area and any other
        // location in Area2. The bill is audited before its id is returned, so its stock is
        // already booked.
        var id = await AddBill(app, "stkInStock", new
        {
            billType = "QTRK", date = DateTime.Today, warehouseId = Warehouse,
            entries = lines.Select((u, i) => new { seq = i + 1, materialId = u.Material, qty = u.Qty, unitId = Unit, ownerId = Owner,
                destWhAreaId = u.Loc == Loc ? Area : Area2, destWhLocId = u.Loc }),
        });
        await Audit(app, "stkInStock", id);
        return id;
    }

    public static async Task<long> AddBill(AppFactory app, string service, object bill)
    {
        // The new bill's id is the Result of a successful add; any refusal fails the test with the
        // full response.
        var r = await app.PostAsync(service + "/add", bill);
        Assert.True(r.Ok, r.ToString());
        return r.Result!.GetValue<long>();
    }

    /// <summary>Runs a per-id action (audit, unAudit, ...) and returns its first result.</summary>
    public static async Task<(bool IsSuccess, string Message)> Exec(AppFactory app, string route, long id)
    {
        // Per-id routes take an array of ids and answer with one result per id; only the first is
        // read, and its message may be null.
        var r = await app.PostAsync(route, new { ids = new[] { id } });
        Assert.True(r.Ok, r.ToString());
        var first = r.Result![0]!;
        return (first["isSuccess"]!.GetValue<bool>(), first["message"]?.GetValue<string>());
    }

    public static async Task Audit(AppFactory app, string service, long id)
    {
        // A failed audit fails the test, with the per-id message as the reason.
        var (ok, message) = await Exec(app, service + "/audit", id);
        Assert.True(ok, message);
    }
}
