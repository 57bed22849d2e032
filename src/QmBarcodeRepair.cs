/*
 * Manages barcode repair bills and applies an audited repair result to the barcode it names.
 * Before add or update, the repair result is checked against the unqualified quantity and the
 * required defect, method and item fields. After audit, the barcode's status and OK/NG flag are
 * updated, made quantity is recalculated for scrapped barcodes, the result is copied onto the
 * matching inspect barcode entry, and the MI status is refreshed. Unaudit rolls back the barcode
 * changes recorded under this bill and clears that copied result. The trailing classes are plain
 * data shapes for a repair desk.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Furion.Localization;
using Furion.UnifyResult;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Model;
using Lanvirex.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Application;

/// <summary>
/// 条码维修
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = nameof(QmBarcodeRepair), Order = 100)]
public class QmBarcodeRepairService : QmBaseBillService<QmBarcodeRepair>, IDynamicApiController, ITransient
{
    /// <summary>
    /// Used as the RelBillKey when barcode changes are recorded at audit and as the key for
    /// rollback at unaudit, so both sides must use the same value.
    /// </summary>
    protected string EntityName { get; } = nameof(QmBarcodeRepair);

    protected BdBarcodeService BarcodeService { get; }

    protected PrdMiService MiService { get; }

    public QmBarcodeRepairService(IServiceProvider serviceProvider, SqlSugarRepository<QmBarcodeRepair> rep) : base(
        serviceProvider, rep)
    {
        // The null-forgiving operator hides a missing registration, which only surfaces later as a
        // NullReferenceException during audit or unaudit.
        BarcodeService = serviceProvider.GetService<BdBarcodeService>()!;
        MiService = serviceProvider.GetService<PrdMiService>()!;
    }

    /// <summary>
    /// Three text columns match with Like, while InspectResult uses an exact Equals match through a
    /// select control.
    /// </summary>
    protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(
        IDictionary<string, QueryColumnInfo> columnInfos)
    {
        return
        [
            new LiteSearchColumn
            {
                FieldName = nameof(QmBarcodeRepair.BarcodeBarcode), Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new LiteSearchColumn
            {
                FieldName = nameof(QmBarcodeRepair.BillNo), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input
            },
            new LiteSearchColumn
            {
                FieldName = nameof(QmBarcodeRepair.ApplyOperName), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input
            },
            new LiteSearchColumn
            {
                FieldName = nameof(QmBarcodeRepair.InspectResult), Op = DataQueryOp.Equals,
                InputCtrl = InputCtrlType.Select
            }
        ];
    }

    /// <summary>
    /// Sets the default column set and order for list queries; the names are taken as they stand
    /// from the entity's members.
    /// </summary>
    protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        return
        [
            nameof(QmBarcodeRepair.BillNo),
            nameof(QmBarcodeRepair.DocumentStatus),
            nameof(QmBarcodeRepair.BarcodeBarcode),
            nameof(QmBarcodeRepair.MaterialNumber),
            nameof(QmBarcodeRepair.MaterialName),
            nameof(QmBarcodeRepair.MaterialSpecification),
            nameof(QmBarcodeRepair.ApplyOperName),
            nameof(QmBarcodeRepair.ApplyDefectReasonName),
            nameof(QmBarcodeRepair.ApplyQty),
            nameof(QmBarcodeRepair.UnqualifiedQty),
            nameof(QmBarcodeRepair.RepairResult),
            nameof(QmBarcodeRepair.MiBillNo),
            nameof(QmBarcodeRepair.InspectBillNo),
            nameof(QmBarcodeRepair.LineName),
            nameof(QmBarcodeRepair.OperEmpName),
            nameof(QmBarcodeRepair.RepairEmpName),
            nameof(QmBarcodeRepair.DefectReasonName),
            nameof(QmBarcodeRepair.DefectProcessName),
            nameof(QmBarcodeRepair.ReworkEntries_ReworkOperNo),
            nameof(QmBarcodeRepair.ReworkEntries_ReworkOperName),
            nameof(QmBarcodeRepair.CreateTime),
            nameof(QmBarcodeRepair.CreateUserName)
        ];
    }

    /// <summary>
    /// 添加前数据校验
    /// </summary>
    /// <param name="entity">Data</param>
    /// <exception cref="AppFriendlyException">异常</exception>
    protected override void OnBeforeAdd(QmBarcodeRepair entity)
    {
        // Runs the base checks first, then the same repair rules that updates use, so add and
        // update cannot diverge.
        base.OnBeforeAdd(entity);
        BeforeSaveHandle(entity);
    }

    /// <summary>
    /// 修改前数据校验
    /// </summary>
    /// <param name="entity">Data</param>
    /// <exception cref="AppFriendlyException">异常</exception>
    protected override void OnBeforeUpdate(QmBarcodeRepair entity)
    {
        base.OnBeforeUpdate(entity);
        BeforeSaveHandle(entity);
    }

    /// <summary>
    /// Splits on the repair result. Approve and Concession need UnqualifiedQty of 0 or less and
    /// nothing else: 0 passes, 1 throws. Every other result falls through to the stricter checks.
    /// </summary>
    private void BeforeSaveHandle(QmBarcodeRepair entity)
    {
        if (entity.RepairResult is QmBarcodeRepairResult.Approve or QmBarcodeRepairResult.Concession) // 维修结果为合格或让步接收时，不合格数需要为0
        {
            if (entity.UnqualifiedQty > 0)
            {
                throw Oops.Bah(L.Text["维修结果为合格或让步接收时，不合格数需要为0"]);
            }
            return;
        }

        // The checks below run in order and throw on the first failure, so the user sees only one
        // missing field at a time.
        if (entity.UnqualifiedQty == 0)
        {
            throw Oops.Bah(L.Text["维修结果为返修或报废时，不合格数需要大于0"]);
        }
        if (string.IsNullOrEmpty(entity.InspectChildItem))
        {
            throw Oops.Bah(L.Text["维修结果为返修或报废时，维修项目不能为空"]);
        }
        // Equals(x, null) is true when a nullable id has no value.
        if (Equals(entity.DefectReasonId, null))
        {
            throw Oops.Bah(L.Text["维修结果为返修或报废时，维修不良原因不能为空"]);
        }
        if (Equals(entity.DefectProcessId, null))
        {
            throw Oops.Bah(L.Text["维修结果为返修或报废时，维修方法不能为空"]);
        }
        if (Equals(entity.InspectItemId, null))
        {
            throw Oops.Bah(L.Text["维修结果为返修或报废时，维修项目Id不能为空"]);
        }
        if (Equals(entity.InspectItemEntryId, null))
        {
            throw Oops.Bah(L.Text["维修结果为返修或报废时，维修项目明细Id不能为空"]);
        }

        // Rework also needs at least one rework entry; a null collection is treated as a count of
        // 0.
        if (entity.RepairResult == QmBarcodeRepairResult.Rework) // 维修结果为返修时，返修工序不能为空
        {
            if ((entity.ReworkEntries?.Count ?? 0) == 0)
            {
                throw Oops.Bah(L.Text["维修结果为返修时，返修工序不能为空"]);
            }
        }
    }

    /// <summary>
    /// 审核通过后处理
    /// </summary>
    /// <param name="entity">Data</param>
    protected override void OnAfterAudit(QmBarcodeRepair entity)
    {
        // The order is base handling, barcode update, made-quantity recalculation (scrap only),
        // write-back to the inspect entry, then the MI status refresh.
        base.OnAfterAudit(entity);
        UpdateBarcodeInfo(entity);
        ReCalcBillMadeQty(entity);
        var repairBusiness = Rep.Change<QmInspectBarcodeEntry>();
        // Matches the entry's Id against the bill's InspectId together with the BarcodeId; when no
        // entry matches, the write-back is skipped without error.
        var barcodeDetail = repairBusiness.GetFirst(u => u.Id == entity.InspectId && u.BarcodeId == entity.BarcodeId);
        if (!Equals(barcodeDetail, null))
        {
            barcodeDetail.RepairResult = entity.RepairResult;
            repairBusiness.Update(barcodeDetail);
        }

        // Passes a one-element collection holding this bill's MiId.
        MiService.RefreshStatus([entity.MiId]); // 刷新MI状态
    }

    /// <summary>
    /// 反审核后处理
    /// </summary>
    /// <param name="entity">Data</param>
    protected override void OnAfterUnAudit(QmBarcodeRepair entity)
    {
        base.OnAfterUnAudit(entity);
        // Rolls back by the same EntityName and bill Id that UpdateBarcodeInfo recorded as
        // RelBillKey and RelBillId. The made-quantity recalculation runs after this rollback.
        BarcodeService.RollbackBarcodeInfo(EntityName, entity.Id);
        ReCalcBillMadeQty(entity);
        var repairBusiness = Rep.Change<QmInspectBarcodeEntry>();
        var barcodeDetail = repairBusiness.GetFirst(u => u.Id == entity.InspectId && u.BarcodeId == entity.BarcodeId);
        if (!Equals(barcodeDetail, null))
        {
            // Clearing the result to null undoes the value that OnAfterAudit copied onto this
            // entry.
            barcodeDetail.RepairResult = null;
            repairBusiness.Update(barcodeDetail);
        }

        MiService.RefreshStatus([entity.MiId]); // 刷新MI状态
    }

    private void UpdateBarcodeInfo(QmBarcodeRepair entity)
    {
        // Assumes the Barcode navigation is loaded on the entity; if it is null, this throws.
        var barcode = entity.Barcode!;
        var curStatus = barcode.Status;
        // Only Scrap changes the status; every other result keeps the barcode's current status.
        if (entity.RepairResult == QmBarcodeRepairResult.Scrap)
        {
            curStatus = BdBarcodeStatus.Scrapped;
        }
        var okNg = barcode.OkNg;
        bool? isRepair = null;
        // Approve or Concession sets OkNg to OK and isRepair to false. Rework or Scrap sets NG and
        // leaves isRepair null. Any other value keeps the barcode's existing OkNg.
        switch (entity.RepairResult)
        {
            case QmBarcodeRepairResult.Approve:
            case QmBarcodeRepairResult.Concession:
                okNg = "OK";
                isRepair = false;
                break;
            case QmBarcodeRepairResult.Rework:
            case QmBarcodeRepairResult.Scrap:
                okNg = "NG";
                break;
        }
        // Uses the barcode's own quantity with Replace, and its current area, location and owner
        // as destinations. Because of this, the change records the status and OK/NG result rather
        // than a move, and it is linked to this bill for rollback.
        var barcodeChange = new BdBarcodeChange
        {
            OpTranId = null,
            BarcodeId = barcode.Id,
            OpQty = barcode.Qty,
            OpQtyType = OpQtyType.Replace,
            CurStatus = curStatus,
            BatchNo = barcode.BatchNo,
            ProduceDate = barcode.ProduceDate,
            ExpiryDate = barcode.ExpiryDate,
            RelBillKey = EntityName,
            RelBillId = entity.Id,
            RelBillEntryId = null,
            RelBillNo = entity.BillNo,
            RelBillType = null,
            RelBillEntrySeq = null,
            SrcWhAreaId = null,
            SrcWhLocId = null,
            DestWhAreaId = barcode.WhAreaId,
            DestWhLocId = barcode.WhLocId,
            SrcOwnerId = null,
            DestOwnerId = barcode.OwnerId,
            NotUpdateLastExecBillInfo = true,
            OkNg = okNg,
            IsRepair = isRepair
        };
        BarcodeService.UpdateBarcodeInfo(barcodeChange);
    }

    /// <summary>
    /// Returns early unless the result is Scrap, so Approve, Concession and Rework never trigger
    /// the recalculation.
    /// </summary>
    private void ReCalcBillMadeQty(QmBarcodeRepair entity)
    {
        if (entity.RepairResult != QmBarcodeRepairResult.Scrap) // 报废
        {
            return;
        }
        // Recalculation is keyed by the barcode text, not its id.
        BarcodeService.ReCalcMadeQty([entity.Barcode!.Barcode]);
    }
}

/// <summary>
/// Input for submitting a repair from the desk. The nullable ids correspond to the fields that
/// BeforeSaveHandle requires for rework or scrap.
/// </summary>
public class QmBarcodeRepairDeskSubmitInput
{
    public long BarcodeId { get; set; }

    public long InspectBillId { get; set; }

    /// <summary>
    /// The result chooses which validation branch and which barcode OK/NG update apply.
    /// </summary>
    public QmBarcodeRepairResult RepairResult { get; set; }

    public decimal UnqualifiedQty { get; set; }

    public long? OperEmpId { get; set; }

    public long? EquipmentId { get; set; }

    public long? RepairEmpId { get; set; }

    public long? InspectItemEntryId { get; set; }

    public long? DefectReasonId { get; set; }

    public long? DefectProcessId { get; set; }

    public long? ReworkOperId { get; set; }
}

/// <summary>
/// Describes one barcode awaiting repair: its MI, inspect bill, material, applying operation and
/// defect, plus the inspect item and rework options.
/// </summary>
public class QmBarcodeRepairDeskOutput
{
    public long? BarcodeId { get; set; }

    public string? Barcode { get; set; }

    public long MiId { get; set; }

    public long MiEntryId { get; set; }

    public string? MiBillNo { get; set; }

    public long InspectBillId { get; set; }

    public string? InspectBillNo { get; set; }

    public QmInspectBusinessType InspectBusinessType { get; set; }

    public decimal ApplyQty { get; set; }

    public long MaterialId { get; set; }

    public string? MaterialNumber { get; set; }

    public string? MaterialName { get; set; }

    public string? MaterialSpecification { get; set; }

    public long ApplyOperId { get; set; }

    public string? ApplyOperName { get; set; }

    public int ApplyOperNo { get; set; }

    public long ApplyDefectReasonId{ get; set; }

    public string? ApplyDefectReasonName { get; set; }

    public long? LineId { get; set; }

    public string? LineName { get; set; }

    /// <summary>
    /// Carried to the desk as a plain count; nothing in this class computes it.
    /// </summary>
    public int RepairTimes { get; set; }
    
    /// <summary>
    /// A nullable item with nullable child lists, so callers must handle both levels being null.
    /// </summary>
    public QmBarcodeRepairDeskInspectItemInfo? InspectItemInfo { get; set; }
    
    public List<QmInspectReworkOperInfo>? ReworkOperList { get; set; }
}

/// <summary>
/// Groups the child items under one inspect item; each child carries the InspectItemEntryId that
/// the submit input sends back.
/// </summary>
public class QmBarcodeRepairDeskInspectItemInfo
{
    public long InspectItemId { get; set; }

    public string? InspectItemNumber { get; set; }
    
    public string? InspectItemName { get; set; }

    public List<QmBarcodeRepairDeskInspectChildItemInfo>? InspectChildItemInfos { get; set; }
}

public class QmBarcodeRepairDeskInspectChildItemInfo
{
    public long InspectItemEntryId { get; set; }
    
    public string? InspectChildItem { get; set; }
}

/// <summary>
/// One selectable defect reason, with its id, number and name.
/// </summary>
public class QmBarcodeRepairDeskDefectReason
{
    public long DefectReasonId { get; set; }
    
    public string? DefectReasonNumber { get; set; }

    public string? DefectReasonName { get; set; }
}

/// <summary>
/// Repeats the defect reason's id, number and name on every process row, so each row pairs a defect
/// process with its reason.
/// </summary>
public class QmBarcodeRepairDeskDefectProcess
{
    public long DefectReasonId { get; set; }

    public string? DefectReasonNumber { get; set; }

    public string? DefectReasonName { get; set; }

    public long DefectProcessId { get; set; }

    public string? DefectProcessNumber { get; set; }

    public string? DefectProcessName { get; set; }
}
