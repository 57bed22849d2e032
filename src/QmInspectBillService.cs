/*
 * Manages incoming-inspection bills on top of the shared bill service, hooking its add, update,
 * audit and unaudit steps. Every add or update first checks that each line has a material and that
 * the bill's purchase number matches a stored StkInNotice, then links each line to that notice's
 * line. A newly added bill is audited straight away. Auditing adds each line's quantity to its
 * linked source line's QtyInspected, and unauditing subtracts it again, so the two hooks must stay
 * symmetric. CopyForEdit returns an unsaved draft copy of an existing bill.
 */
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Core.Extension;
using Admin.NET.Core;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;
using SqlSugar;

namespace Lanvirex.Application;

/// <summary>
/// 来料检验单服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "QmInspectBill", Order = 100)]
public class QmInspectBillService : BaseBillService<QmInspectBill>, IDynamicApiController, ITransient
{
    /// <summary>
    /// 实体名称
    /// </summary>
    protected string EntityName => nameof(QmInspectBill);


    /// <summary>
    /// 构造
    /// </summary>
    /// <param name="serviceProvider"></param>
    /// <param name="rep"></param>
    public QmInspectBillService(IServiceProvider serviceProvider, SqlSugarRepository<QmInspectBill> rep) :
        base(serviceProvider, rep)
    {
    }

    /// <summary>
    /// Default search panel: like-match on the number fields and supplier name, a date range on
    /// Date and a dropdown for DocumentStatus.
    /// </summary>
    protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(
        IDictionary<string, QueryColumnInfo> columnInfos)
    {
        return
        [
            new LiteSearchColumn
            {
                FieldName = nameof(QmInspectBill.BillNo),
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new LiteSearchColumn
            {
                FieldName = nameof(QmInspectBill.Date),
                Op = DataQueryOp.Between,
                InputCtrl = InputCtrlType.DateRange
            },
            new LiteSearchColumn
            {
                FieldName = nameof(QmInspectBill.DocumentStatus),
                Op = DataQueryOp.Equals,
                InputCtrl = InputCtrlType.Select
            },
            new LiteSearchColumn
            {
                FieldName = nameof(QmInspectBill.SupplierName),
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new LiteSearchColumn
            {
                FieldName = nameof(QmInspectBill.PurchaseBillNo),
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new LiteSearchColumn
            {
                FieldName = nameof(QmInspectBill.InStockBillNo),
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            }
        ];
    }

    /// <summary>
    /// Default result-grid columns, shown in this order.
    /// </summary>
    protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        return
        [
            nameof(QmInspectBill.BillNo),
            nameof(QmInspectBill.DocumentStatus),
            nameof(QmInspectBill.Date),
            nameof(QmInspectBill.SupplierNumber),
            nameof(QmInspectBill.SupplierName),
            nameof(QmInspectBill.PurchaseBillNo),
            nameof(QmInspectBill.InStockBillNo),
            nameof(QmInspectBill.Memo),
            nameof(QmInspectBill.CreateTime),
            nameof(QmInspectBill.CreateUserName),
            nameof(QmInspectBill.UpdateTime),
            nameof(QmInspectBill.UpdateUserName),
        ];
    }

    [HttpGet("copyForEdit")]
    public async Task<QmInspectBill> CopyForEdit([FromQuery] IdInput input)
    {
        // IncludeNavCol loads the Entries too, so the copy carries its lines.
        var result = await Rep.AsQueryable().IncludeNavCol().FirstAsync(u => u.Id == input.Id);
        // 清空Id
        result.Id = 0;
        // Number, status, approval, cancel and audit stamps are reset so the copy saves as a fresh
        // draft; CreateTime is set to now and the other create and update fields are cleared.
        result.BillNo = null;
        result.DocumentStatus = DocumentStatus.Draft;
        result.ApproveTime = null;
        result.ApproveUserId = null;
        result.ApproveUserName = null;
        result.IsCancel = false;
        result.CancelTime = null;
        result.CancelUserId = null;
        result.CancelUserName = null;

        result.CreateTime = DateTime.Now;
        result.CreateUserId = null;
        result.CreateUserName = null;
        result.UpdateTime = null;
        result.UpdateUserId = null;
        result.UpdateUserName = null;

        // 清空行Id
        if (result.Entries != null)
        {
            foreach (var entry in result.Entries)
            {
                // With both line keys zeroed, the copied lines are saved as new rows and not as
                // updates to the original's lines.
                entry.Id = 0;
                entry.EntryId = 0;
            }
        }

        return result;
    }

    protected override void OnBeforeAdd(QmInspectBill entity)
    {
        base.OnBeforeAdd(entity);

        // Runs after the base hook, on both add and update.
        BeforeSaveHandle(entity);
    }

    protected override void OnBeforeUpdate(QmInspectBill entity)
    {
        base.OnBeforeUpdate(entity);

        BeforeSaveHandle(entity);
    }

    /// <summary>
    /// 保存前处理
    /// </summary>
    /// <param name="entity"></param>
    private void BeforeSaveHandle(QmInspectBill entity)
    {
        // When Entries is null, the material check and the source-bill check are both skipped.
        if (entity.Entries == null)
            return;

        // 验证物料为空的情况
        foreach (var item in entity.Entries)
        {
            // A MaterialId of 0 means no material was chosen on that line.
            if (item.MaterialId == 0)
                throw Oops.Bah(StkErrorCode.Stk1020);
        }

        // 检查源单
        CheckSrcBill(entity);
    }

    /// <summary>
    /// 检查源单
    /// </summary>
    /// <param name="entity"></param>
    private void CheckSrcBill(QmInspectBill entity)
    {
        // Looks up the notice whose NsBillNo equals the bill's PurchaseBillNo and whose BillType
        // is "CGDD", with its entries loaded for material matching.
        var stkInNotice = Rep.Change<StkInNotice>().AsQueryable().IncludeNavCol().Where(t =>
            t.NsBillNo == entity.PurchaseBillNo && t.BillType == "CGDD").First();
        if (stkInNotice == null)
            throw Oops.Bah(L.Text["源单不存在：{0}", entity.PurchaseBillNo]);

        foreach (var item in entity.Entries)
        {
            // Takes the first source line with the same material, so when the notice has several
            // lines for one material, every inspection line for it links to that first one.
            var entry = stkInNotice.Entries.FirstOrDefault(u => u.MaterialId == item.MaterialId);
            if (entry == null)
                throw Oops.Bah(L.Text["源单明细行物料不存在：{0}", item.Seq]);

            // 新增单据时，要直接写入源单主键
            if (string.IsNullOrEmpty(item.SrcBillKey))
            {
                item.SrcBillKey = nameof(StkInNotice);
                item.SrcBillNo = stkInNotice.BillNo;
                item.SrcBillEntrySeq = entry.Seq;
                item.SrcBillId = stkInNotice.Id;
                item.SrcBillEntryId = entry.EntryId;
            }
        }
    }

    protected override void OnBeforeAudit(QmInspectBill entity)
    {
        base.OnBeforeAudit(entity);

        foreach (var item in entity.Entries)
        {
            // 更新源单行
            var entry = Rep.Change<StkInNoticeEntry>().AsQueryable().Where(t => t.EntryId == item.SrcBillEntryId)
                .First();
            if (entry == null)
                throw Oops.Bah(L.Text["源单明细行不存在：{0}", item.SrcBillEntryId]);

            // Remaining quantity is Qty minus QtyInspected: with Qty 100 and QtyInspected 30, an
            // inspection quantity of 80 throws, while 50 raises QtyInspected to 80.
            if (item.Qty > (entry.Qty - entry.QtyInspected))
                throw Oops.Bah(L.Text["源单明细行数量不足：{0}", item.SrcBillEntryId]);

            entry.QtyInspected = item.Qty + entry.QtyInspected;

            // Each source line is written as soon as its line is processed.
            Rep.Change<StkInNoticeEntry>().Update(entry);
        }
    }

    protected override void OnAfterUnAudit(QmInspectBill entity)
    {
        base.OnAfterUnAudit(entity);

        // Reverses what OnBeforeAudit added, matching source lines by SrcBillEntryId.
        foreach (var item in entity.Entries)
        {
            // 反向更新源单行
            var entry = Rep.Change<StkInNoticeEntry>().AsQueryable().Where(t => t.EntryId == item.SrcBillEntryId)
                .First();
            if (entry == null)
                throw Oops.Bah(L.Text["源单明细行不存在：{0}", item.SrcBillEntryId]);

            // Here the quantity is compared with the source line's full Qty, not with what
            // remains.
            if (item.Qty > (entry.Qty))
                throw Oops.Bah(L.Text["源单明细行数量不足：{0}", item.SrcBillEntryId]);

            // With QtyInspected 80 and a line quantity of 50, the source line drops back to 30.
            entry.QtyInspected = entry.QtyInspected - item.Qty;

            Rep.Change<StkInNoticeEntry>().Update(entry);
        }
    }

    /// <summary>
    /// Audits the bill right after it is saved, blocking until done, so OnBeforeAudit runs and the
    /// source quantities are updated as part of the add.
    /// </summary>
    protected override void OnAfterAdd(QmInspectBill entity)
    {
        // 新增后自动审核
        AuditAsync(new IdsInput
        {
            Ids =
            [
                entity.Id,
            ],
        }).GetAwaiter().GetResult();
    }
}
