/*
 * Runs the release bill for barcodes and ties its audit state to barcodes and inspection lines.
 * After a bill is audited, each entry's barcode is rewritten to the 已完成 status, the matching
 * inspection barcode lines are marked 合格, and status is refreshed for the entries' MiId values.
 * Unauditing reverses this: the barcode changes keyed to this bill are rolled back, those
 * inspection lines' results are cleared, and the same refresh runs. Each hook calls its base
 * method first.
 */
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Magicodes.IE.Core;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Mapster;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanvirex.Application;

/// <summary>
/// 标签放行单服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "QmBarcodeBatchRelease", Order = 100)]
public class QmBarcodeBatchReleaseService : QmBaseBillService<QmBarcodeBatchRelease>, IDynamicApiController, ITransient
{
    /// <summary>
    /// Used as RelBillKey when barcodes are changed and again as the key for the rollback, so both
    /// paths must see the same value.
    /// </summary>
    protected string EntityName => nameof(QmBarcodeBatchRelease);
    protected BdBarcodeService BarcodeService { get; }

    protected PrdMiService MiService { get; }


    /// <summary>
    /// 默认构造函数
    /// </summary>
    public QmBarcodeBatchReleaseService(IServiceProvider serviceProvider, SqlSugarRepository<QmBarcodeBatchRelease> rep) : base(serviceProvider, rep)
    {
        // Both services are resolved from the provider and are used only inside the audit and
        // unaudit hooks.
        BarcodeService = serviceProvider.GetService<BdBarcodeService>();
        MiService = serviceProvider.GetService<PrdMiService>();
    }

    /// <summary>
    /// Default list filters are bill number and memo, both matched with Like.
    /// </summary>
    protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        return new()
        {
            new() { FieldName = nameof(BillEntityBase.BillNo),   Op=DataQueryOp.Like,     InputCtrl=InputCtrlType.Input },
            new() { FieldName = nameof(BillEntityBase.Memo),   Op=DataQueryOp.Like,     InputCtrl=InputCtrlType.Input },
        };
    }

    /// <summary>
    /// Entry fields are named as the collection, an underscore, then the property path joined
    /// without a separator; for example, Barcode then Barcode gives "Entries_BarcodeBarcode", and
    /// Material then Name gives "Entries_MaterialName".
    /// </summary>
    protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        return new()
        {
            nameof(QmBarcodeBatchRelease.BillNo),
            nameof(QmBarcodeBatchRelease.DocumentStatus),
            $"{nameof(QmBarcodeBatchRelease.Entries)}_{nameof(QmBarcodeBatchReleaseEntry.Barcode)}{nameof(QmBarcodeBatchReleaseEntry.Barcode.Barcode)}",
            $"{nameof(QmBarcodeBatchRelease.Entries)}_{nameof(QmBarcodeBatchReleaseEntry.ApplyOperName)}",
            $"{nameof(QmBarcodeBatchRelease.Entries)}_{nameof(QmBarcodeBatchReleaseEntry.Material)}{nameof(QmBarcodeBatchReleaseEntry.Material.Name)}",
            nameof(QmBarcodeBatchRelease.CreateTime),
            nameof(QmBarcodeBatchRelease.CreateUserName)
        };
    }

    protected override void OnAfterAudit(QmBarcodeBatchRelease entity)
    {
        base.OnAfterAudit(entity);

        // Barcodes are updated before the inspection lines and the status refresh.
        UpdateBarcodeInfo(entity);

        var miIds = entity.Entries.Select(u => u.MiId).Distinct().ToList();
        var inspectIds = entity.Entries.Select(u => u.InspectId).Distinct().ToList();
        // Duplicates are left in because this list only feeds Contains.
        var barcodeIds = entity.Entries.Select(u => u.BarcodeId).ToList();

        var sdkDb = Rep.Change<QmInspectBarcodeEntry>();
        // The two lists narrow the query, then each line is kept only when its Id and BarcodeId
        // belong to the same release entry.
        var entries = sdkDb.AsQueryable()
             .Where(u => inspectIds.Contains(u.Id) && barcodeIds.Contains(u.BarcodeId))
             .ToList()
             .Where(u => entity.Entries.Any(e => e.InspectId == u.Id && e.BarcodeId == u.BarcodeId))
             .ToList();

        // Each inspection line that passes the pairing filter is updated one at a time.
        foreach (var item in entries)
        {
            item.RepairResult = QmBarcodeRepairResult.合格;
            sdkDb.Update(item);
        }

        MiService.RefreshStatus(miIds);
    }

    protected override void OnAfterUnAudit(QmBarcodeBatchRelease entity)
    {
        base.OnAfterUnAudit(entity);

        // Undoes the changes made in UpdateBarcodeInfo, found by this bill's key and Id.
        BarcodeService.RollbackBarcodeInfo(EntityName, entity.Id);

        var miIds = entity.Entries.Select(u => u.MiId).Distinct().ToList();
        var inspectIds = entity.Entries.Select(u => u.InspectId).Distinct().ToList();
        var barcodeIds = entity.Entries.Select(u => u.BarcodeId).ToList();

        var sdkDb = Rep.Change<QmInspectBarcodeEntry>();
        // Same pairing filter as the audit path, so only lines this bill marked are cleared.
        var entries = sdkDb.AsQueryable()
             .Where(u => inspectIds.Contains(u.Id) && barcodeIds.Contains(u.BarcodeId))
             .ToList()
             .Where(u => entity.Entries.Any(e => e.InspectId == u.Id && e.BarcodeId == u.BarcodeId))
             .ToList();
        foreach (var item in entries)
        {
            // Clearing to null leaves the line with no repair result, unlike the 合格 value set on
            // audit.
            item.RepairResult = null;
            sdkDb.Update(item);
        }

        MiService.RefreshStatus(miIds);
    }

    private void UpdateBarcodeInfo(QmBarcodeBatchRelease entity)
    {
        // Builds one change per entry. Replace with the barcode's own Qty keeps the quantity
        // unchanged, and the batch, dates, destination location and owner are copied from the
        // barcode, so the status and the bill link are what actually change.
        var barcodeChanges = entity.Entries.Select(entry => new BdBarcodeChange
        {
            OpTranId = null,
            BarcodeId = entry.BarcodeId,
            OpQty = entry.Barcode.Qty,
            OpQtyType = OpQtyType.Replace,
            CurStatus = BdBarcodeStatus.已完成,

            // 保持
            BatchNo = entry.Barcode.BatchNo,
            ProduceDate = entry.Barcode.ProduceDate,
            ExpiryDate = entry.Barcode.ExpiryDate,
            RelBillKey = EntityName,
            RelBillId = entity.Id,
            RelBillEntryId = entry.EntryId,
            RelBillNo = entity.BillNo,
            RelBillType = null,
            RelBillEntrySeq = entry.Seq,
            SrcWhAreaId = null,
            SrcWhLocId = null,
            DestWhAreaId = entry.Barcode.WhAreaId,
            DestWhLocId = entry.Barcode.WhLocId,
            SrcOwnerId = null,
            DestOwnerId = entry.Barcode.OwnerId,
            NotUpdateLastExecBillInfo = true
        }).ToList();

        BarcodeService.UpdateBarcodeInfo(barcodeChanges);
    }
}

/// <summary>
/// Request shape for submitting a list of barcodes, each paired with an inspection bill Id.
/// </summary>
public class QmBarcodeBatchReleaseDeskSubmitInput
{
    public List<QmBarcodeBatchReleaseDeskSubmitBarcodeInfo> BarcodeInfoList { get; set; }
}

public class QmBarcodeBatchReleaseDeskSubmitBarcodeInfo
{
    public long BarcodeId { get; set; }

    public long InspectBillId { get; set; }
}
