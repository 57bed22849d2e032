/*
 * Backs a barcode repair workstation exposed as dynamic API endpoints. A scan resolves the barcode
 * and finds the approved inspection bill that marked it as scrap and has no repair result yet. It
 * then adds the matching repair inspection item, the count of earlier repairs and the rework
 * operation list. Two lookup endpoints drive the client's choices: defect reasons by inspection
 * item entry, then handling measures by defect reason. Submit rebuilds the repair record from the
 * inspection bill plus those choices, then adds and audits it through the repair service before
 * committing one transaction context.
 */
using Yitter.IdGenerator;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using SqlSugar;

namespace Lanvirex.Application;

/// <summary>
/// 条码维修工作台服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "QmBarcodeRepairDesk", Order = 100)]
public class QmBarcodeRepairDeskService : IDynamicApiController
{
    private readonly IServiceProvider _serviceProvider;
    private readonly SqlSugarRepository<QmBarcodeRepair> _rep;
    private readonly QmInspectService _inspectService;
    private readonly QmBarcodeRepairService _barcodeRepairService;

    /// <summary>
    /// Dependencies are resolved from the provider rather than injected individually. GetService
    /// returns null for an unregistered service, so a missing registration shows up only when the
    /// field is first used.
    /// </summary>
    public QmBarcodeRepairDeskService(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
        _rep = serviceProvider.GetService<SqlSugarRepository<QmBarcodeRepair>>();
        _inspectService = serviceProvider.GetService<QmInspectService>();
        _barcodeRepairService = serviceProvider.GetService<QmBarcodeRepairService>();
    }

    /// <summary>
    /// 扫描条码
    /// </summary>
    /// <returns></returns>
    [HttpGet("scanCode")]
    public async Task<QmBarcodeRepairDeskOutput> ScanCode(string scanCode)
    {
        // Material is loaded with the barcode because its id and material group select the
        // inspection item further down.
        var barcode = await _rep.Change<BdBarcode>().AsQueryable()
            .Includes(u => u.Material)
            .Where(u => u.Barcode == scanCode)
            .FirstAsync();

        // 判断是否存在条码
        if (barcode == null) throw Oops.Bah(L.Text["条码：{0} 不存在", scanCode]);

        // 检查条码状态
        if (barcode.Status == BdBarcodeStatus.Locked) throw Oops.Bah(L.Text["条码：{0} 非待维修状态", barcode.Barcode]);

        var material = barcode.Material;

        // The barcode qualifies only through an approved bill whose handling is Scrap and whose
        // barcode entry has no repair result yet. No ordering is applied, so if several bills
        // match, whichever row the database returns first is used. The source bill, operation
        // number and defect reason are read through .Value, so they must be set on the matched
        // rows.
        var deskOutput = await _rep.Change<QmInspect>().AsQueryable()
            .LeftJoin<QmInspectBarcodeEntry>((i, ib) => i.Id == ib.Id)
            .LeftJoin<BdMaterial>((i, ib, mat) => i.MaterialId == mat.Id)
            .LeftJoin<EngOper>((i, ib, mat, o) => i.OperId == o.Id)
            .LeftJoin<PrdLine>((i, ib, mat, o, l) => i.LineId == l.Id)
            .LeftJoin<QmDefectReason>((i, ib, mat, o, l, r) => ib.DefectReasonId == r.Id)
            .Where((i, ib, mat, o, l, r) => i.DocumentStatus == DocumentStatus.Approved && ib.BarcodeId == barcode.Id)
            .Where((i, ib, mat, o, l, r) => i.InspectHandle == QmInspectHandle.Scrap &&
                                            ib.RepairResult == null)
            .Select((i, ib, mat, o, l, r) => new QmBarcodeRepairDeskOutput
            {
                BarcodeId = barcode.Id,
                Barcode = barcode.Barcode,

                MiId = i.SrcBillId.Value,
                MiEntryId = i.SrcBillEntryId.Value,
                MiBillNo = i.SrcBillNo,

                InspectBillId = i.Id,
                InspectBillNo = i.BillNo,
                InspectBusinessType = i.BusinessType,

                ApplyQty = ib.InspectQty,

                MaterialId = mat.Id,
                MaterialNumber = mat.Number,
                MaterialName = mat.Name,
                MaterialSpecification = mat.Specification,

                ApplyOperId = o.Id,
                ApplyOperName = o.Name,
                ApplyOperNo = i.OperNo.Value,
                
                ApplyDefectReasonId = ib.DefectReasonId.Value,
                ApplyDefectReasonName = r.Name,
                
                LineId = i.LineId,
                LineName = l.Name
            })
            .FirstAsync();
        
        // Reached when the barcode exists but no pending scrapped inspection entry refers to it.
        if (deskOutput == null)
            throw Oops.Bah(L.Text["条码：{0} 未找到对应的检验单", barcode.Barcode]);
        
        // 添加检验项目信息
        var inspectItem = await _rep.Change<QmInspectItem>().AsQueryable()
            .IncludeNavCol()
            .Where(u => u.IsForbid == false && u.BusinessType == QmInspectBusinessType.Repair)
            .Where(u => u.MaterialId == material.Id || u.MaterialGroupId == material.MaterialGroupId)
            .FirstAsync();

        // The first enabled repair-type item wins, whether it matches the material directly or
        // only through the material's group.
        if (inspectItem == null)
            throw Oops.Bah(L.Text["条码：{0} 未找到物料[{1}]所对应的检验项目", barcode.Barcode, material.Name]);
        
        // Each child item carries its entry id, which the client later sends to GetDefectReason
        // and back as Submit's InspectItemEntryId.
        deskOutput.InspectItemInfo = new QmBarcodeRepairDeskInspectItemInfo
        {
            InspectItemId = inspectItem.Id,
            InspectItemNumber = inspectItem.Number,
            InspectItemName = inspectItem.Name,
            InspectChildItemInfos = inspectItem.Entries.Select(u => new QmBarcodeRepairDeskInspectChildItemInfo
            {
                InspectItemEntryId = u.EntryId,
                InspectChildItem = u.InspectChildItem
            }).ToList()
        };
        
        // 添加维修次数
        deskOutput.RepairTimes = await _rep.Change<QmBarcodeRepair>().AsQueryable()
            .Where(u => u.BarcodeId == barcode.Id)
            .CountAsync();
        
        // 添加工序控制
        deskOutput.ReworkOperList = await _inspectService.GetReworkOperList(deskOutput.MiId, deskOutput.ApplyOperNo);
        
        return deskOutput;
    }

    /// <summary>
    /// 获取不良原因
    /// </summary>
    /// <param name="inspectItemEntryId"></param>
    /// <returns></returns>
    [HttpGet("getDefectReason")]
    public async Task<List<QmBarcodeRepairDeskDefectReason>> GetDefectReason([FromQuery] long inspectItemEntryId)
    {
        // Reason entries attached to the chosen item entry supply defect reason type ids, not
        // reason ids. If the entry links types 5 and 7, every enabled reason of type 5 or 7 is
        // returned. No linked entries gives an empty list.
        var inspectItemReasonList = await _rep.Change<QmInspectItemReasonEntry>().GetListAsync(u => u.RelEntryId == inspectItemEntryId);

        // Projection to the output shape happens in memory after ToListAsync.
        return (await _rep.Change<QmDefectReason>().AsQueryable()
            .Where(u => u.IsForbid == false && inspectItemReasonList.Select(p => p.DefectReasonTypeId).Contains(u.DefectTypeId))
            .ToListAsync())
            .Select(u => new QmBarcodeRepairDeskDefectReason
            {
                DefectReasonId = u.Id,
                DefectReasonNumber = u.Number,
                DefectReasonName = u.Name
            })
            .ToList();
    }

    /// <summary>
    /// 获取不良原因对应的处理措施
    /// </summary>
    /// <returns></returns>
    [HttpGet("getDefectProcess")]
    public async Task<List<QmBarcodeRepairDeskDefectProcess>> GetDefectProcess([FromQuery] long defectReasonId)
    {
        // IncludeNavCol loads the DefectReason navigation, whose number and name are copied into
        // each result.
        return (await _rep.Change<QmDefectProcess>().AsQueryable()
            .IncludeNavCol()
            .Where(u => u.IsForbid == false && u.DefectReasonId == defectReasonId)
            .ToListAsync())
            .Select(u => new QmBarcodeRepairDeskDefectProcess
            {
                DefectReasonId = u.DefectReasonId,
                DefectReasonNumber = u.DefectReason.Number,
                DefectReasonName = u.DefectReason.Name,
                DefectProcessId = u.Id,
                DefectProcessNumber = u.Number,
                DefectProcessName = u.Name
            })
            .ToList();
    }

    /// <summary>
    /// 提交
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("submit")]
    public async Task Submit([FromBody] QmBarcodeRepairDeskSubmitInput input)
    {
        // 查询检验结果
        var inspectResult = await _rep.Change<QmInspect>().AsQueryable()
            .LeftJoin<QmInspectBarcodeEntry>((i, ib) => i.Id == ib.Id)
            .Where((i, ib) => i.Id == input.InspectBillId && ib.BarcodeId == input.BarcodeId)
            .Select((i, ib) => new
            {
                i.Id, i.BillNo, i.LineId, i.MaterialId, i.OperId, i.OperNo, i.SrcBillNo, i.SrcBillId,
                ib.BarcodeId, ib.DefectReasonId, ib.InspectQty
            })
            .FirstAsync();

        // 查询检验项目信息
        var inspectItemEntry = await _rep.Change<QmInspectItemEntry>().AsQueryable()
            .Where(u => u.EntryId == input.InspectItemEntryId)
            .FirstAsync();

        // The id is generated here, before insertion, so the same id can be handed to AuditAsync
        // after AddAsync. Header fields come from the inspection bill, and the user's choices come
        // from the input. The inspection item fields stay null when no item entry matches the
        // given id. Rework entries start empty and are filled only for a rework result.
        var barcodeRepair = new QmBarcodeRepair
        {
            Id = YitIdHelper.NextId(),

            BarcodeId = inspectResult.BarcodeId,

            MaterialId = inspectResult.MaterialId,

            ApplyQty = inspectResult.InspectQty,
            ApplyOperId = inspectResult.OperId!.Value,
            ApplyDefectReasonId = inspectResult.DefectReasonId,

            MiId = inspectResult.SrcBillId!.Value,
            MiBillNo = inspectResult.SrcBillNo,

            InspectId = inspectResult.Id,
            InspectBillNo = inspectResult.BillNo,

            LineId = inspectResult.LineId,

            RepairResult = input.RepairResult,
            UnqualifiedQty = input.UnqualifiedQty,
            OperEmpId = input.OperEmpId,
            EquipmentId = input.EquipmentId,
            RepairEmpId = input.RepairEmpId,

            InspectItemId = inspectItemEntry?.Id,
            InspectItemEntryId = inspectItemEntry?.EntryId,
            InspectChildItem = inspectItemEntry?.InspectChildItem,

            DefectReasonId = input.DefectReasonId,
            DefectProcessId = input.DefectProcessId,
            ReworkEntries = new()
        };
        
        // 判断选中了返工
        if (input.RepairResult == QmBarcodeRepairResult.Rework)
        {
            // Operations before the chosen rework operation are dropped, and numbering restarts at
            // 1 from that operation. For example, with operations 10, 20, 30 and 40 and operation
            // 20 chosen, the entries are 20, 30 and 40 with Seq 1, 2 and 3. If the chosen
            // operation is not in the list, SkipWhile drops everything and no rework entries are
            // stored.
            barcodeRepair.ReworkEntries = (await _inspectService.GetReworkOperList(inspectResult.SrcBillId!.Value, inspectResult.OperNo!.Value))
                .SkipWhile(u => u.OperId != input.ReworkOperId)
                .ToList()
                .Select((u, index) => new QmBarcodeRepairReworkEntry
                {
                    Seq = index + 1,
                    ReworkOperNo = u.OperNo,
                    ReworkOperId = u.OperId
                }).ToList();
        }
        
        // 事务开启
        var db = _rep.RootContext.CreateContext(_rep.Context.Ado.IsNoTran());
        // The record is added and then audited in that order, because the audit looks the record
        // up by id. Only the first audit result is checked, since exactly one id is submitted. A
        // failed audit throws its own message.
        try
        {
            // 添加条码维修
            await _barcodeRepairService.AddAsync(barcodeRepair);

            // 审核条码维修
            var execResults = await _barcodeRepairService.AuditAsync(new IdsInput
            {
                Ids = new() { barcodeRepair.Id }
            });

            // 检查是否有异常
            if (!execResults.First().IsSuccess)
                throw Oops.Bah(execResults.First().Message);

            // Commit is reached only when both the add and the audit succeed. Any exception skips
            // it and goes straight to disposal.
            db.Commit();
        }
        finally
        {
            // Disposal runs whether or not the commit happened.
            db?.Dispose();
        }
    }
}
