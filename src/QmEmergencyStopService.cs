/*
 * These HTTP endpoints show and toggle an emergency-stop flag on production lines and on
 * PrdMiEntry rows of approved PrdMi bills. Lookup endpoints join each entry with its material and
 * operation and return a flat list. Set endpoints run a single bulk update keyed by ids from those
 * lookups: stopping stamps the current user and time, and releasing clears them. A scan code is
 * resolved through the barcode table to a bill id first, with a match on bill numbers as the
 * fallback. Apart from the repositories and user manager fetched at construction, no state is
 * shared.
 */
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Furion.Localization;
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application;

#region DTO
public class EmergencyStopLineInput
{
    public List<long> LineIds { get; set; } = new();
    /// <summary>
    /// Defaults to true, so a body that leaves this out stops the rows. Sending false releases them
    /// and nulls the stop time and user columns.
    /// </summary>
    public bool IsEmergencyStop { get; set; } = true;
}

public class EmergencyStopMiInput
{
    public List<long> MiEntryIds { get; set; } = new();
    public bool IsEmergencyStop { get; set; } = true;
}

public class EmergencyStopProductInput
{
    public long MaterialId { get; set; }
    public List<long> MiEntryIds { get; set; } = new();
    public bool IsEmergencyStop { get; set; } = true;
}

public class EmergencyStopScanInput
{
    public string ScanCode { get; set; }
}

public class EmergencyStopLineOutput
{
    public long Id { get; set; }
    public string Number { get; set; }
    public string Name { get; set; }
    public bool IsEmergencyStop { get; set; }
    public DateTime? EmergencyStopTime { get; set; }
    public string EmergencyStopUserName { get; set; }
}

public class EmergencyStopMiEntryOutput
{
    public long MiId { get; set; }
    /// <summary>
    /// This is entry.EntryId, the per-entry key that the set endpoints match against. MiId is the
    /// parent bill's Id.
    /// </summary>
    public long MiEntryId { get; set; }
    public string BillNo { get; set; }
    public long MaterialId { get; set; }
    public string MaterialNumber { get; set; }
    public string MaterialName { get; set; }
    public string MaterialSpecification { get; set; }
    public int OperNo { get; set; }
    public string OperName { get; set; }
    public decimal OperQty { get; set; }
    public bool IsEmergencyStop { get; set; }
    public DateTime? EmergencyStopTime { get; set; }
    public string EmergencyStopUserName { get; set; }
}
#endregion

[ApiDescriptionSettings("默认业务分组", Name = "QmEmergencyStop", Order = 100)]
public class QmEmergencyStopService : IDynamicApiController, ITransient
{
    private readonly IServiceProvider _serviceProvider;
    private readonly SqlSugarRepository<PrdLine> _lineRep;
    private readonly SqlSugarRepository<PrdMi> _miRep;
    private readonly SqlSugarRepository<PrdMiEntry> _miEntryRep;
    private readonly SqlSugarRepository<BdBarcode> _barcodeRep;
    private readonly UserManager _userManager;

    /// <summary>
    /// GetService returns null for an unregistered type, so a missing registration only shows up
    /// when a method uses that field.
    /// </summary>
    public QmEmergencyStopService(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
        _lineRep = serviceProvider.GetService<SqlSugarRepository<PrdLine>>();
        _miRep = serviceProvider.GetService<SqlSugarRepository<PrdMi>>();
        _miEntryRep = serviceProvider.GetService<SqlSugarRepository<PrdMiEntry>>();
        _barcodeRep = serviceProvider.GetService<SqlSugarRepository<BdBarcode>>();
        _userManager = serviceProvider.GetService<UserManager>();
    }

    #region 产线紧急停用

    /// <summary>
    /// 获取产线列表
    /// </summary>
    [HttpGet("getLineList")]
    public async Task<List<EmergencyStopLineOutput>> GetLineList()
    {
        // Only lines that are neither deleted nor forbidden are listed, sorted by Number.
        return await _lineRep.AsQueryable()
            .Where(u => !u.IsDelete && !u.IsForbid)
            .OrderBy(u => u.Number)
            .Select(u => new EmergencyStopLineOutput
            {
                Id = u.Id,
                Number = u.Number,
                Name = u.Name,
                IsEmergencyStop = u.IsEmergencyStop,
                EmergencyStopTime = u.EmergencyStopTime,
                EmergencyStopUserName = u.EmergencyStopUserName
            })
            .ToListAsync();
    }

    /// <summary>
    /// 批量设置产线紧急停用
    /// </summary>
    [HttpPost("emergencyStopLine")]
    public async Task EmergencyStopLine([FromBody] EmergencyStopLineInput input)
    {
        // An empty or null list is rejected with a localized friendly error before any SQL runs.
        if (input.LineIds == null || input.LineIds.Count == 0)
            throw Oops.Bah(L.Text["请选择要操作的产线"]);

        var userId = _userManager.UserId;
        var userName = _userManager.RealName;
        // One timestamp is read here so every row in the batch gets the same stop time.
        var now = DateTime.Now;

        // One UPDATE covers all listed ids. Ids with no matching row are ignored and nothing
        // reports how many rows changed.
        await _lineRep.AsUpdateable()
            .SetColumns(u => new PrdLine
            {
                IsEmergencyStop = input.IsEmergencyStop,
                EmergencyStopTime = input.IsEmergencyStop ? now : null,
                EmergencyStopUserId = input.IsEmergencyStop ? userId : null,
                EmergencyStopUserName = input.IsEmergencyStop ? userName : null
            })
            .Where(u => input.LineIds.Contains(u.Id))
            .ExecuteCommandAsync();
    }
    #endregion

    #region 制令单明细紧急停用
    /// <summary>
    /// 通过箱码或制令单号获取制令单明细列表
    /// </summary>
    [HttpGet("scanMiEntries")]
    public async Task<List<EmergencyStopMiEntryOutput>> ScanMiEntries(string scanCode)
    {
        if (string.IsNullOrWhiteSpace(scanCode))
            throw Oops.Bah(L.Text["请输入扫描码"]);

        // Stays null unless a barcode row supplies a bill id. While null, the query below matches
        // on bill numbers instead.
        long? billId = null;

        // 按箱码查箱码档案的来源单据
        var barcode = await _barcodeRep.GetFirstAsync(u => u.Barcode == scanCode);
        if (barcode != null)
        {
            // The last executing bill wins over the source bill. For example, LastExecBillId null
            // and SrcBillId 10 gives billId 10. If both are null, the bill-number match is used
            // even though a barcode was found.
            billId = barcode.LastExecBillId ?? barcode.SrcBillId;
        }

        // An entry links to its bill through entry.Id == mi.Id, so Id on PrdMiEntry holds the
        // parent bill id. Only approved bills are searched.
        var query = _miRep.AsQueryable()
            .LeftJoin<PrdMiEntry>((mi, entry) => mi.Id == entry.Id)
            .LeftJoin<BdMaterial>((mi, entry, mat) => mi.MaterialId == mat.Id)
            .LeftJoin<EngOper>((mi, entry, mat, oper) => entry.OperId == oper.Id)
            .Where((mi, entry, mat, oper) => mi.DocumentStatus == DocumentStatus.Approve); // 已审核

        if (billId.HasValue)
        {
            // Once a barcode resolves, bill numbers are not compared. A resolved bill that is not
            // approved returns nothing and leads to the not-found error below.
            query = query.Where((mi, entry, mat, oper) => mi.Id == billId.Value);
        }
        else
        {
            // The scan code can match either BillNo or EsBillNo.
            query = query.Where((mi, entry, mat, oper) =>
                mi.BillNo == scanCode || mi.EsBillNo == scanCode);
        }

        var list = await query
            .OrderBy((mi, entry, mat, oper) => entry.OperNo)
            .Select((mi, entry, mat, oper) => new EmergencyStopMiEntryOutput()
            {
                MiId = mi.Id,
                MiEntryId = entry.EntryId,
                BillNo = mi.BillNo,
                MaterialId = mat.Id,
                MaterialNumber = mat.Number,
                MaterialName = mat.Name,
                MaterialSpecification = mat.Specification,
                OperNo = entry.OperNo,
                OperName = oper.Name,
                OperQty = entry.OperQty,
                IsEmergencyStop = entry.IsEmergencyStop,
                EmergencyStopTime = entry.EmergencyStopTime,
                EmergencyStopUserName = entry.EmergencyStopUserName
            })
            .ToListAsync();

        // An empty result becomes a friendly error that includes the scanned code, so callers
        // never get an empty list back.
        if (list.Count == 0)
            throw Oops.Bah(L.Text["{0} 未找到对应的制令单", scanCode]);

        return list;
    }

    /// <summary>
    /// 设置制令单明细紧急停用
    /// </summary>
    [HttpPost("emergencyStopMiEntry")]
    public async Task EmergencyStopMiEntry([FromBody] EmergencyStopMiInput input)
    {
        if (input.MiEntryIds == null || input.MiEntryIds.Count == 0)
            throw Oops.Bah(L.Text["请选择要操作的制令单明细"]);

        var userId = _userManager.UserId;
        var userName = _userManager.RealName;
        var now = DateTime.Now;

        // Rows are matched on EntryId alone, with no check of bill status or current stop state.
        // Repeating a stop overwrites the earlier time and user.
        await _miEntryRep.AsUpdateable()
            .SetColumns(u => new PrdMiEntry
            {
                IsEmergencyStop = input.IsEmergencyStop,
                EmergencyStopTime = input.IsEmergencyStop ? now : null,
                EmergencyStopUserId = input.IsEmergencyStop ? userId : null,
                EmergencyStopUserName = input.IsEmergencyStop ? userName : null
            })
            .Where(u => input.MiEntryIds.Contains(u.EntryId))
            .ExecuteCommandAsync();
    }

    /// <summary>
    /// 通过物料Id获取制令单明细列表
    /// </summary>
    [HttpGet("getMiEntriesByMaterial")]
    public async Task<List<EmergencyStopMiEntryOutput>> GetMiEntriesByMaterial(long materialId, bool excludeEmergencyStop = true)
    {
        // Zero and negative ids are rejected, because only positive ids are treated as real
        // materials.
        if (materialId <= 0)
            throw Oops.Bah(L.Text["物料Id不能为空"]);

        var query = _miRep.AsQueryable()
            .LeftJoin<PrdMiEntry>((mi, entry) => mi.Id == entry.Id)
            .LeftJoin<BdMaterial>((mi, entry, mat) => mi.MaterialId == mat.Id)
            .LeftJoin<EngOper>((mi, entry, mat, oper) => entry.OperId == oper.Id)
            .Where((mi, entry, mat, oper) => mi.DocumentStatus == DocumentStatus.Approve && mi.MaterialId == materialId);

        // By default entries that are already stopped are hidden, leaving only candidates to stop.
        // Pass false to list stopped entries too, for example to release them.
        if (excludeEmergencyStop)
        {
            query = query.Where((mi, entry, mat, oper) => !entry.IsEmergencyStop);
        }

        // Results are sorted with BillNo and OperNo so each bill's entries appear in operation
        // order.
        return await query
            .OrderBy((mi, entry, mat, oper) => mi.BillNo)
            .OrderBy((mi, entry, mat, oper) => entry.OperNo)
            .Select((mi, entry, mat, oper) => new EmergencyStopMiEntryOutput()
            {
                MiId = mi.Id,
                MiEntryId = entry.EntryId,
                BillNo = mi.BillNo,
                MaterialId = mat.Id,
                MaterialNumber = mat.Number,
                MaterialName = mat.Name,
                MaterialSpecification = mat.Specification,
                OperNo = entry.OperNo,
                OperName = oper.Name,
                OperQty = entry.OperQty,
                IsEmergencyStop = entry.IsEmergencyStop,
                EmergencyStopTime = entry.EmergencyStopTime,
                EmergencyStopUserName = entry.EmergencyStopUserName
            })
            .ToListAsync();
    }

    /// <summary>
    /// 通过物料设置制令单明细紧急停用
    /// </summary>
    [HttpPost("emergencyStopProduct")]
    public async Task EmergencyStopProduct([FromBody] EmergencyStopProductInput input)
    {
        if (input.MiEntryIds == null || input.MiEntryIds.Count == 0)
            throw Oops.Bah(L.Text["请选择要操作的制令单明细"]);

        var userId = _userManager.UserId;
        var userName = _userManager.RealName;
        var now = DateTime.Now;

        // The same update as EmergencyStopMiEntry. Only MiEntryIds decides which rows change;
        // input.MaterialId is not part of the filter.
        await _miEntryRep.AsUpdateable()
            .SetColumns(u => new PrdMiEntry
            {
                IsEmergencyStop = input.IsEmergencyStop,
                EmergencyStopTime = input.IsEmergencyStop ? now : null,
                EmergencyStopUserId = input.IsEmergencyStop ? userId : null,
                EmergencyStopUserName = input.IsEmergencyStop ? userName : null
            })
            .Where(u => input.MiEntryIds.Contains(u.EntryId))
            .ExecuteCommandAsync();
    }
    #endregion
}
