/*
 * Sets up what a handheld local-bill test needs on top of StockData: bill types with their
 * next-bill links, warehouse, area and owner grants for a role, and the localwarehouse request
 * header. Bill types, links and the user-role row are only added when missing, so each test can
 * build one on the shared database. The static helpers wrap the pdaModel calls in the order a
 * session needs: Open returns a tranId, and Select, Scan and Submit then pass that tranId with the
 * same key.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Lanvirex.Core.Entity;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Core.Entity.Stk;
using Lanvirex.Tests.Stock;
using Xunit;

namespace Lanvirex.Tests.Handheld;

/// <summary>Stock basic data (StockData), the bill types the local-bill links filter on, and barcodes; the handheld calls go to api/pdaModel.</summary>
public sealed class LocalBillData
{
    public StockData D { get; }

    public LocalBillData(AppFactory app)
    {
        D = new StockData(app);
        // source bill types and the target bill type each one turns into
        foreach (var (entity, number, next, nextNumber) in new[] { ("StkInNotice", "QTRKD", "StkInStock", "QTRK"), ("StkOutNotice", "QTCKD", "StkOutStock", "QTCK"),
                     ("StkInNotice", "SLTZD", "StkReceive", "SHD"), ("StkReceive", "SHD", "StkInStock", "QTRK"), ("StkTask", "DBSQD", "StkTransfer", "DBD"),
                     ("StkTransferNotice", "DBTZ", "StkTransfer", "DBD"), ("StkInNotice", "QTRKD", "StkInNotice", "QTRKD") })
        {
            // A type is looked up by entity and number and created only when missing. A link is
            // added only when the type has none to that NextEntityName, whatever its
            // NextBillTypeNumber. StkInNotice QTRKD appears twice, so it ends with two links, one
            // to StkInStock and one to StkInNotice.
            var type = D.Db.Queryable<StkBillType>().First(u => u.EntityName == entity && u.Number == number);
            var typeId = type?.Id ?? D.Add(new StkBillType { EntityName = entity, Number = number, Name = number });
            if (!D.Db.Queryable<StkBillTypeNextEntry>().Any(u => u.Id == typeId && u.NextEntityName == next))
                D.Db.Insertable(new StkBillTypeNextEntry { Id = typeId, EntryId = Yitter.IdGenerator.YitIdHelper.NextId(), Seq = 1, NextEntityName = next, NextBillTypeNumber = nextNumber }).ExecuteCommand();
        }
        // the signed-in user's role may use the warehouse, its areas and the owner (the handheld filters source bills by them)
        if (!D.Db.Queryable<SysUserRole>().Any(u => u.UserId == UserId && u.RoleId == RoleId))
            D.Add(new SysUserRole { UserId = UserId, RoleId = RoleId });
        D.Add(new StkRoleWarehouse { RoleId = RoleId, WarehouseId = D.Warehouse });
        D.Add(new StkRoleWhArea { RoleId = RoleId, WarehouseId = D.Warehouse, WhAreaId = D.Area });
        D.Add(new StkRoleWhArea { RoleId = RoleId, WarehouseId = D.Warehouse, WhAreaId = D.Area2 });
        D.Add(new StkRoleOwner { RoleId = RoleId, OwnerId = D.Owner });
        // the handheld sends its login warehouse with each call
        app.Client.DefaultRequestHeaders.Remove("localwarehouse");
        // Removing the header first matters: Add on an existing header name appends a second value
        // instead of replacing it, and the client is shared by every test of the fixture.
        app.Client.DefaultRequestHeaders.Add("localwarehouse", $"{D.Warehouse}");
        var cache = app.Services.GetRequiredService<SysCacheService>();
        // Drops the per-user cached lists, for example stk_user_whArea:1300000000111, so the next
        // handheld call reads the grants added above.
        foreach (var name in new[] { "warehouse", "whArea", "owner" }) cache.Remove($"stk_user_{name}:{UserId}");
    }

    private const long UserId = 1300000000111, RoleId = 1300000000102;

    /// <summary>A barcode of the material with a unique text.</summary>
    public string Barcode(long material, decimal qty, long? loc = null)
    {
        // P9 plus the first 10 hex digits of a new Guid, 12 characters in all.
        var code = "P9" + Guid.NewGuid().ToString("N")[..10];
        // Without loc the barcode has no warehouse, area or location; with D.Loc it gets D.Area,
        // and with any other location it gets D.Area2.
        D.Add(new BdBarcode { Barcode = code, MaterialId = material, Qty = qty, UnitId = D.Unit, OwnerId = D.Owner,
            WarehouseId = loc == null ? null : D.Warehouse, WhAreaId = loc == null ? null : loc == D.Loc ? D.Area : D.Area2, WhLocId = loc });
        return code;
    }

    /// <summary>An audited bill of the service (e.g. stkInNotice) with two lines.</summary>
    public async Task<long> Notice(AppFactory app, string service, string billType, decimal qty1, decimal qty2)
    {
        // Two lines, seq 1 and 2 taken from the index: D.Material with qty1 and D.Material2 with
        // qty2, both in D.Area at D.Loc. The bill is audited before its id is returned.
        var id = await StockData.AddBill(app, service, new
        {
            billType, date = DateTime.Today, warehouseId = D.Warehouse,
            entries = new[] { (D.Material, qty1), (D.Material2, qty2) }.Select((u, i) => new { seq = i + 1, materialId = u.Item1, qty = u.Item2, unitId = D.Unit, ownerId = D.Owner, whAreaId = D.Area, whLocId = D.Loc }),
        });
        await StockData.Audit(app, service, id);
        return id;
    }

    public static async Task<long> Open(AppFactory app, string key)
    {
        var created = await app.PostAsync("pdaModel/create?key=" + key);
        Assert.True(created.Ok, created.ToString());
        return (long)created.Result["tranId"];
    }

    public static Task<Envelope> Select(AppFactory app, string key, long tranId, string lookupKey, string valueKey) =>
        app.PostAsync("pdaModel/selectLookupData", new { key, tranId, lookupKey, valueKey });

    public static Task<Envelope> Scan(AppFactory app, string key, long tranId, string barcode) =>
        app.PostAsync("pdaModel/scanBarcode", new { key, tranId, barcode });

    public static Task<Envelope> Submit(AppFactory app, string key, long tranId) =>
        app.PostAsync("pdaModel/submit", new { key, tranId, submitKey = "submit" });

    /// <summary>Scans the barcodes in turn, then submits; each call must succeed.</summary>
    public static async Task ScanAndSubmit(AppFactory app, string key, long tranId, params string[] barcodes)
    {
        // Barcodes are scanned in the order given, and the first failed scan stops the test before
        // submit.
        foreach (var barcode in barcodes)
        {
            var scan = await Scan(app, key, tranId, barcode);
            Assert.True(scan.Ok, scan.ToString());
        }
        var submit = await Submit(app, key, tranId);
        Assert.True(submit.Ok, submit.ToString());
    }
}
