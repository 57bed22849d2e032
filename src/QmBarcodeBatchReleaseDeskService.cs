/*
 * Serves a workbench that turns repair inspection results into barcode release documents. ScanCode
 * loads a barcode with its material and rejects it if it is unknown or still in production. It
 * then finds an audited inspection marked for repair whose barcode entry has no repair result yet,
 * and returns the source bill, inspection, quantity, material and operation details. Submit takes
 * the rows gathered by such scans, reloads the matching inspection entries, and builds one release
 * document with a numbered entry per row. It then adds and audits that document inside one unit of
 * work.
 */
using Admin.NET.Core;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Furion;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Furion.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using SqlSugar;
using Yitter.IdGenerator;


namespace Lanvirex.Application;

/// <summary>
/// 返修完工入库-工作台API
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "QmBarcodeBatchReleaseDesk", Order = 100)]
public class QmBarcodeBatchReleaseDeskService: IDynamicApiController
{
    private readonly IServiceProvider _serviceProvider;
    /// <summary>
    /// Release-document repository; Change&lt;T&gt; reuses its context to query the barcode and
    /// inspection tables.
    /// </summary>
    private readonly SqlSugarRepository<QmBarcodeBatchRelease> _rep;
    private readonly QmBarcodeBatchReleaseService _barcodeBatchReleaseService;

    public QmBarcodeBatchReleaseDeskService(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
        _rep = _serviceProvider.GetService<SqlSugarRepository<QmBarcodeBatchRelease>>();
        _barcodeBatchReleaseService = _serviceProvider.GetService<QmBarcodeBatchReleaseService>();
    }

    /// <summary>
    /// 扫描条码
    /// </summary>
    /// <returns></returns>
    [HttpGet("scanCode")]
    public async Task<QmBarcodeBatchReleaseDeskOutput> ScanCode(string scanCode)
    {
        // No match yields null rather than an exception, so the check below turns it into a
        // readable error.
        var barcode = await _rep.Change<BdBarcode>().AsQueryable().Includes(u => u.Material).Where(u => u.Barcode == scanCode).FirstAsync();
        if (barcode == null)
        {
            throw Oops.Bah(L.Text["条码：{0} 不存在", scanCode]);
        }

        // Only InProduction is rejected here; every other barcode status goes on to the inspection
        // lookup.
        if (barcode.Status == BdBarcodeStatus.InProduction)
        {
            throw Oops.Bah(L.Text["条码：{0} 非待维修状态", barcode.Barcode]);
        }

        // Barcode entries share the inspection header's Id, which is the join key. The filters
        // keep audited inspections handled as repair whose entry for this barcode has no
        // RepairResult. If several inspections qualify, only the first row is returned.
        var data = await _rep.Change<QmInspect>().AsQueryable()
            .LeftJoin<QmInspectBarcodeEntry>((i, ib) => i.Id == ib.Id)
            .LeftJoin<BdMaterial>((i, ib, mat) => i.MaterialId == mat.Id)
            .LeftJoin<EngOper>((i, ib, mat, o) => i.OperId == o.Id)
            .LeftJoin<PrdLine>((i, ib, mat, o, l) => i.LineId == l.Id)
            .LeftJoin<QmDefectReason>((i, ib, mat, o, l, r) => ib.DefectReasonId == r.Id)
            .Where((i, ib, mat, o, l, r) => i.DocumentStatus == DocumentStatus.Audited && ib.BarcodeId == barcode.Id)
            .Where((i, ib, mat, o, l, r) => i.InspectHandle == QmInspectHandle.Repair && ib.RepairResult == null)
            .Select((i, ib, mat, o, l, r) => new QmBarcodeBatchReleaseDeskOutput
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
                ApplyOperName = o.Name
            })
            .FirstAsync();

        if (data == null)
        {
            throw Oops.Bah(L.Text["条码：{0} 未找到对应的检验单", barcode.Barcode]);
        }

        return data;
    }

    /// <summary>
    /// 提交
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("submit")]
    public async Task Submit([FromBody] QmBarcodeBatchReleaseDeskSubmitInput input)
    {
        // A null list and an empty list are both rejected before any query runs.
        if ((input.BarcodeInfoList?.Count ?? 0) == 0)
        {
            throw Oops.Bah(L.Text["没有条码明细数据"]);
        }

        // Inspection ids are deduplicated; barcode ids may repeat, which does not change the
        // Contains filter.
        var inspectIds = input.BarcodeInfoList.Select(u => u.InspectBillId).Distinct().ToList();
        var barcodeIds = input.BarcodeInfoList.Select(u => u.BarcodeId).ToList();

        // The two Contains filters are independent, so a pair can load even when its inspection id
        // and barcode id come from different input rows. Each input row's own pair is picked out
        // again below.
        var inspectList = await _rep.Change<QmInspect>().AsQueryable()
          .LeftJoin<QmInspectBarcodeEntry>((i, ib) => i.Id == ib.Id)
          .Where((i, ib) => inspectIds.Contains(i.Id) && barcodeIds.Contains(ib.BarcodeId))
          .Select((i, ib) => new
          {
              Id = i.Id,
              BillNo = i.BillNo,
              LineId = i.LineId,
              MaterialId = i.MaterialId,
              OperId = i.OperId,
              SrcBillNo = i.SrcBillNo,
              SrcBillId = i.SrcBillId,
              BarcodeId = ib.BarcodeId,
              DefectReasonId = ib.DefectReasonId,
              InspectQty = ib.InspectQty
          })
          .ToListAsync();

        var barcodeBatchRelease = new QmBarcodeBatchRelease
        {
            Id = YitIdHelper.NextId(),
            Memo = null,
            Entries = input.BarcodeInfoList.Select((u, index) =>
            {
                // Pairs each input row with its own inspection and barcode; if no loaded row
                // matches, First throws and nothing is saved.
                var info = inspectList.First(p => p.Id == u.InspectBillId && p.BarcodeId == u.BarcodeId);
                // Seq follows input order from 1, so the third scanned row gets Seq 3. Quantity,
                // material, operation and source bill come from the inspection data, not from the
                // client input.
                return new QmBarcodeBatchReleaseEntry
                {
                    EntryId = YitIdHelper.NextId(),
                    Id = 0,
                    Seq = index + 1,
                    BarcodeId = u.BarcodeId,
                    MaterialId = info.MaterialId,
                    ApplyOperId = info.OperId,
                    ApplyQty = info.InspectQty,
                    MiId = info.SrcBillId.Value,
                    MiBillNo = info.SrcBillNo,
                    InspectId = info.Id,
                    InspectBillNo = info.BillNo
                };
            }).ToList()
        };

        // 开启事务(可以确保连接不被释放，直到代码块结束)，必须事务中所有执行都使用同一个对象才能有事务的特性
        using (var uow = _rep.RootContext.CreateContext(_rep.Context.Ado.IsNoTran()))
        {
            // Insert and audit run in the same unit of work, so a failed audit leaves before
            // Commit and the insert is not committed.
            await _barcodeBatchReleaseService.AddAsync(barcodeBatchRelease);

            // 直接审核该单据
            var result = await _barcodeBatchReleaseService.AuditAsync(new IdsInput { Ids = new List<long> { barcodeBatchRelease.Id } });
            // Audit returns one result per id; only one id is passed, so the first result is the
            // one for this document.
            if (!result.First().IsSuccess)
            {
                throw Oops.Bah(result.First().Message);
            }
            // Reached only after the audit reports success.
            uow.Commit();
        }
    }
}
