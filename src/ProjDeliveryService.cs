/*
 * Manages delivery bills: each bill is a header with entry rows, and each entry points to one
 * barcode record. The paging and lookup endpoints limit results to the current user's bound
 * supplier number when there is one. MarkSend either creates a draft bill from selected barcodes
 * or appends them to an unaudited bill, then stamps the bill number on those barcodes. The
 * lifecycle hooks keep the barcodes' IsSend, DeliveryNo and Status fields in step with add,
 * update, delete and cancel of the bill. GetAsync adds quantity totals per source document line.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Magicodes.IE.Core;
using Mapster;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application;

/// <summary>
/// 送货单服务 - 继承 BaseBillService，使用样板模式
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "ProjDelivery", Order = 100)]
public class ProjDeliveryService : BaseBillService<ProjDelivery, ProjDeliveryInput, Dictionary<string, object>>, IDynamicApiController, ITransient
{
    /// <summary>
    /// Used only in OnBeforeAdd, to find the current user's id for copying the phone number onto a
    /// new bill.
    /// </summary>
    private readonly UserManager _userManager;

    /// <summary>
    /// 获取当前用户编码（工号/账号）
    /// </summary>
    protected string CurUserCode => App.User.FindFirst("Account")?.Value;

    /// <summary>
    /// The base class receives the service provider and repository and exposes the repository as
    /// Rep, which every method here uses.
    /// </summary>
    public ProjDeliveryService(IServiceProvider serviceProvider, UserManager userManager, SqlSugarRepository<ProjDelivery> rep) : base(serviceProvider, rep)
    {
        _userManager = userManager;
    }

    /// <summary>
    /// 多条件分页查询
    /// </summary>
    /// <param name="input">查询参数</param>
    /// <returns>分页结果</returns>
    public override async Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(ProjDeliveryInput input)
    {
        // Joins header to entries on the header Id, then entries to barcodes, so each entry yields
        // one row; a header without entries still yields one row with null entry and barcode
        // columns. The BillNo input works as a keyword across the bill number and many barcode
        // fields, with ?? "" so that null columns are skipped rather than failing the match. The
        // other inputs each add one filter.
        var query = Rep.AsQueryable()
                        .LeftJoin<ProjDeliveryEntry>((t, te) => t.Id == te.Id)
                        .LeftJoin<BarBarcode>((t, te, b) => te.BarcodeId == b.Id)
                        .WhereIF(!string.IsNullOrEmpty(input.BillNo), (t, te, b) => t.BillNo.Contains(input.BillNo) ||
                                                                                    (b.SourceBillNo ?? "").Contains(input.BillNo) ||
                                                                                    b.Barcode.Contains(input.BillNo) ||
                                                                                    (b.SupplierNumber ?? "").Contains(input.BillNo) ||
                                                                                    (b.SupplierName ?? "").Contains(input.BillNo) ||
                                                                                    (b.CustomerNumber ?? "").Contains(input.BillNo) ||
                                                                                    (b.CustomerName ?? "").Contains(input.BillNo) ||
                                                                                    (b.MaterialShortNumber ?? "").Contains(input.BillNo) ||
                                                                                    (b.MaterialNumber ?? "").Contains(input.BillNo) ||
                                                                                    (b.MaterialSpec ?? "").Contains(input.BillNo) ||
                                                                                    (b.MaterialName ?? "").Contains(input.BillNo) ||
                                                                                    (b.BatchNo ?? "").Contains(input.BillNo)) //送货单编号
                        .WhereIF(!string.IsNullOrEmpty(input.Barcode), (t, te, b) => b.Barcode.Contains(input.Barcode)) //条码
                        .WhereIF(!string.IsNullOrEmpty(input.SourceBillNo), (t, te, b) => b.SourceBillNo.Contains(input.SourceBillNo)) //来源单单号
                        .WhereIF(input.BarcodeStatus != null, (t, te, b) => b.Status == input.BarcodeStatus) //条码状态
                        .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber), (t, te, b) => b.MaterialNumber.Contains(input.MaterialNumber)) //物料
                        .WhereIF(!string.IsNullOrEmpty(input.SupplierNumber), (t, te, b) => b.SupplierNumber.Contains(input.SupplierNumber)) //供应商
                        .WhereIF(!string.IsNullOrEmpty(input.SupplierName), (t, te, b) => b.SupplierName.Contains(input.SupplierName)) //供应商
                        .WhereIF(!string.IsNullOrEmpty(input.MaterialName), (t, te, b) => b.MaterialName.Contains(input.MaterialName)) //物料名称
                        .WhereIF(!string.IsNullOrEmpty(input.MaterialSpec), (t, te, b) => b.MaterialSpec.Contains(input.MaterialSpec)) //规格型号
                        .WhereIF(!string.IsNullOrEmpty(input.BatchNo), (t, te, b) => b.BatchNo.Contains(input.BatchNo)) //批号
                        .WhereIF(!string.IsNullOrEmpty(input.DeliveryType), (t, te, b) => t.DeliveryType.Contains(input.DeliveryType)) //运货类型
                        .WhereIF(input.ReceivingAddress != null, (t, te, b) => t.ReceivingAddress == input.ReceivingAddress) //产品签收地点
                        .WhereIF(!string.IsNullOrEmpty(GetUserBindSupplierNumber(CurUserId)), (t, te, b) => t.SupplyNumber == GetUserBindSupplierNumber(CurUserId))
                        .WhereIF(input.ArriveDateBegin != null, (t, te, b) => t.ArriveDate >= input.ArriveDateBegin) //预计到货日期
                        .WhereIF(input.ArriveDateEnd != null, (t, te, b) => t.ArriveDate <= input.ArriveDateEnd) //预计到货日期
                        .WhereIF(input.CreateDateBegin != null, (t, te, b) => t.CreateTime >= input.CreateDateBegin) //创建时间
                        .WhereIF(input.CreateDateEnd != null, (t, te, b) => t.CreateTime <= input.CreateDateEnd) //创建时间
                        .Select((t, te, b) => new
                        {
                            t.Id, // 主表主键ID
                            te.EntryId, // 明细表主键ID
                            t.BillNo, // 单据编号
                            t.ReceivingAddress, // 收货地址编码
                            t.DocumentStatus,// 单据状态
                            t.IsConfirmed, // 是否已复核
                            te.Seq, // 明细行号
                            b.Barcode, // 条码
                            b.Status, // 条码状态
                            b.MaterialNumber, // 物料编码
                            b.MaterialName, // 物料名称
                            b.MaterialShortNumber, // 物料简码
                            b.MaterialSpec, // 物料规格
                            b.BatchNo, // 批次号
                            te.Qty,// 数量
                            b.UnitNumber,// 单位编码
                            b.UnitName, // 单位
                            b.ProduceDate, // 生产日期
                            b.ExpiryDate, // 失效日期
                            b.CustomerNumber, // 客户编码
                            b.CustomerName, // 客户名称
                            b.SupplierNumber, // 供应商编码
                            b.SupplierName, // 供应商名称
                            b.SourceBillNo, // 来源单号
                            b.SourceBillEntrySeq, // 来源单行号
                            b.SourceBillDate, // 来源单据日期
                            b.IsReceive, // 签收接收状态
                            t.CreateTime, // 创建时间
                            t.CreateUserName, // 创建人
                            t.UpdateTime, // 修改时间
                            t.UpdateUserName, // 修改人
                            t.IsCancel, // 是否已作废
                            t.DeliveryType, // 送货时间类型
                            t.ArriveDate, // 预计到货日期
                        });
        //分页查询返回Dictionary格式
        var pagedResult = await Rep.Context.Queryable(query).Clone().Select<object>(u => u)
     .OrderBuilder(input)
     .ToPagedListAsync(input.Page, input.PageSize);

        // The projection is wrapped as a subquery and selected as object, so each page item comes
        // back as a dictionary keyed by the projected column names, after the ordering from
        // OrderBuilder.
        return pagedResult;
    }

    /// <summary>
    /// 审核后的后置规则
    /// </summary>
    protected override void OnAfterAudit(ProjDelivery entity)
    {
        base.OnAfterAudit(entity);
    }

    /// <summary>
    /// 取消后的后置规则
    /// </summary>
    protected override void OnAfterCancel(ProjDelivery entity)
    {
        base.OnAfterCancel(entity);
        // Voids every barcode whose DeliveryNo equals this bill's number, so its barcodes cannot
        // be put on another bill later.
        Rep.Change<BarBarcode>().AsUpdateable().SetColumns(x => x.Status == BarcodeStatus.作废).Where(f => f.DeliveryNo == entity.BillNo).ExecuteCommand();
    }

    /// <summary>
    /// Lookup list of bill numbers, filtered by the caller's function type and the supplier scope.
    /// </summary>
    [HttpPost("lookupQuery")]
    public async Task<SqlSugarPagedList<DeliveryLookupOutput>> LookupQueryAsync(DeliveryLookupInput input)
    {
        var query = Rep.AsQueryable();
        // FunctionType "PC" lists draft bills and any other value lists audited ones; deleted,
        // cancelled and already confirmed bills are always excluded, and Name and Number both
        // carry the bill number.
        var list = await Rep.Context.Queryable<DeliveryLookupOutput>(query
                .WhereIF(!string.IsNullOrEmpty(input.Number), u => u.BillNo.Contains(input.Number))
                .Where(f => f.DocumentStatus == (input.FunctionType == "PC"? DocumentStatus.草稿: DocumentStatus.已审核) && f.IsDelete == false && f.IsCancel == false && f.IsConfirmed == false)
                .WhereIF(!string.IsNullOrEmpty(GetUserBindSupplierNumber(CurUserId)), f => f.SupplyNumber == GetUserBindSupplierNumber(CurUserId))
                .Select(u => new DeliveryLookupOutput { Id = u.Id, Name = u.BillNo, Number = u.BillNo, DeliveryType = u.DeliveryType, ArriveDate = u.ArriveDate }))
                .OrderBuilder(input).ToPagedListAsync(input.Page, input.PageSize);
        return list;
    }

    /// <summary>
    /// 标记送货
    /// </summary>
    /// <param name="input">送货单信息</param>
    /// <returns>处理结果</returns>
    [HttpPost("markSend")]
    public async Task<string> MarkSend([FromBody] ProjDeliverySubmitInput input)
    {
        // Loads the barcodes named by input.Ids; ids that match no barcode are dropped without an
        // error.
        var barcodes = await Rep.Context.Queryable<BarBarcode>().Where(u => input.Ids.Contains(u.Id)).ToListAsync();
        if (barcodes.Count == 0) throw Oops.Bah("没有需要处理的条码");
        // Rejects the call if any selected barcode is already on an entry of a bill that is
        // neither cancelled nor deleted.
        if (await Rep.AsQueryable().LeftJoin<ProjDeliveryEntry>((b, e) => b.Id == e.Id)
                            .Where((b, e) => b.IsCancel == false && b.IsDelete == false && input.Ids.Contains(e.BarcodeId))
                            .AnyAsync())
            throw Oops.Bah("条码已生成送货单，不允许重复生成");
        // Voided barcodes cannot be delivered; this is checked only after the duplicate check
        // above.
        if (barcodes.Any(x => x.Status == BarcodeStatus.作废))
            throw Oops.Bah("条码已作废，不允许生成");
        // The shipping address is taken from the Address of the current account's user record, or
        // an empty string if there is none.
        var userCode = Rep.Change<SysUser>().AsQueryable().First(f => f.Account == CurUserCode && f.IsDelete == false)?.Address ?? ""; //发货地址
        // Opens a unit of work; if anything below throws before Commit, the finally block disposes
        // it without committing.
        var conn = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());

        try
        {
            // With a DeliveryId the barcodes are appended to that bill; without one a new draft
            // bill is created.
            var deliveryId = input.DeliveryId;
            if (deliveryId != null)
            {
                var sourceBill = await Rep.Change<ProjDelivery>().GetByIdAsync(input.DeliveryId)
                             ?? throw Oops.Bah("找不到原送货单");

                // A supplier-bound user gets the same "not found" error for another supplier's
                // bill as for a missing id.
                var bindSupplierNumber = GetUserBindSupplierNumber(CurUserId);
                if (!string.IsNullOrEmpty(bindSupplierNumber) && sourceBill.SupplyNumber != bindSupplierNumber)
                    throw Oops.Bah("找不到原送货单");

                // Only bills that are not yet audited may receive more barcodes.
                if (sourceBill.DocumentStatus == DocumentStatus.已审核) throw Oops.Bah("送货单已审核");

                var deliveryEntries = await Rep.Change<ProjDeliveryEntry>().AsQueryable().Where(f => f.Id == sourceBill.Id).ToListAsync();
                // Keeps the requested barcode ids that are already on this bill; for example, with
                // existing barcodes {10, 11} and input {11, 12}, this gives [11], so only barcode
                // 12 becomes a new entry.
                var existBarcodes = deliveryEntries.Select(x => x.BarcodeId).Where(x => input.Ids.Contains(x)).ToList();

                sourceBill.ReceivingAddress = input.ReceivingAddress;
                sourceBill.ShippingAddress = userCode;
                // Existing entries are kept as loaded, and the new entries take Seq values counted
                // from 1 in the order of the barcode list. The receiving and shipping addresses
                // are overwritten with the values from this call.
                sourceBill.Entries = deliveryEntries.Concat(barcodes.Where(x => !existBarcodes.Contains(x.Id))
                .Select((u,i)=>new ProjDeliveryEntry() { Seq = i + 1, BarcodeId = u.Id, Qty = u.Qty }).ToList()).ToList();

                await UpdateAsync(sourceBill);
            }
            else
            {
                // The new bill's SupplyNumber comes straight from the user's bound supplier number
                // and may be null for an unbound user.
                var user = this.Rep.Change<SysUser>().AsQueryable().Where(u => u.Id == CurUserId)
                               .Select(u => new { u.AccountType, u.BindSupplierNumber }).First();

                var delivery = new ProjDelivery()
                {
                    DocumentStatus = DocumentStatus.草稿,
                    Memo = null,
                    DeliveryType = input.DeliveryType,
                    ArriveDate = input.ArriveDate,
                    SupplyNumber = user?.BindSupplierNumber,
                    ReceivingAddress = input.ReceivingAddress,
                    ShippingAddress = userCode,
                    Entries = barcodes.Select((u,i)=>new ProjDeliveryEntry()
                    {
                        Seq = i + 1,
                        BarcodeId = u.Id, Qty = u.Qty
                    }).ToList(),
                };
                // AddAsync runs the OnBeforeAdd and OnAfterAdd hooks below and returns the new
                // bill's id.
                deliveryId = await AddAsync(delivery);
            }

            // The bill is reloaded so that its BillNo is known, which matters for a new bill whose
            // number is assigned during the add.
            var _delivery = await Rep.Change<ProjDelivery>().GetByIdAsync(deliveryId);
            if (_delivery != null)
                Rep.Change<BarBarcode>().AsUpdateable().SetColumns(u => u.DeliveryNo == _delivery.BillNo).Where(u => input.Ids.Contains(u.Id)).ExecuteCommand();

            // Commit comes last, so the bill and the barcode stamping succeed or fail together.
            conn.Commit();
            return "处理成功";
        }
        finally
        {
            // Runs whether the call succeeded or threw.
            if (conn != null) conn.Dispose();
        }
    }

    /// <summary>
    /// 查询当前授权用户绑定的供货商编码
    /// </summary>
    private string GetUserBindSupplierNumber(long userId)
    {
        // Returns the filter value used for supplier scoping; an empty string means the caller
        // sees all suppliers.
        var q = Rep.Change<SysUser>().AsQueryable().Where(u => u.Id == userId)
                       .Select(u => new { u.AccountType, u.BindSupplierNumber }).First();
        // A missing user gives "", a non-supplier account gives its bound number or "", and a
        // supplier account gives its number. A supplier account with a blank binding throws, so it
        // can never see unscoped data.
        if (q == null) return "";
        if (q.AccountType != AccountTypeEnum.供应商) return q.BindSupplierNumber ?? "";
        if (!string.IsNullOrWhiteSpace(q.BindSupplierNumber)) return q.BindSupplierNumber;
        throw Oops.Bah("当前供应商账号未绑定供应商编码");
    }

    /// <summary>
    /// 作废前的前置规则（如校验单据状态）
    /// </summary>
    protected override void OnBeforeCancel(ProjDelivery entity)
    {
        // Audited bills cannot be voided; the check runs before the base rule.
        if (entity.DocumentStatus == DocumentStatus.已审核)
            throw Oops.Bah("单据已审核，无法作废");
        base.OnBeforeCancel(entity);
    }

    /// <summary>
    /// 反审核前的前置规则
    /// </summary>
    /// <param name="entity">送货单实体</param>
    protected override void OnBeforeUnAudit(ProjDelivery entity)
    {
        // Re-reads the stored bill so that the confirmed flag is checked against the database, not
        // the copy that was passed in.
        var entity2 = Rep.GetById(entity.Id);
        if (entity2 is { IsConfirmed: true })
        {
            throw Oops.Bah("单据已复核，不允许反审核");
        }
        // Un-audit is also blocked when any single entry is already completely confirmed, even if
        // the header is not.
        if (Rep.Change<ProjDeliveryEntry>().IsAny(x => x.Id == entity.Id && x.IsCompleteConfirm == true))
        {
            throw Oops.Bah("部分条码已复核，不允许反审核");
        }
        base.OnBeforeUnAudit(entity);
    }

    /// <summary>
    /// 反审核后的后置规则
    /// </summary>
    /// <param name="entity">送货单实体</param>
    protected override void OnAfterUnAudit(ProjDelivery entity)
    {
        base.OnAfterUnAudit(entity);
    }

    /// <summary>
    /// 暂存前的前置规则
    /// </summary>
    /// <param name="entity">送货单实体</param>
    protected override void OnBeforeAdd(ProjDelivery entity)
    {
        // Copies the creating user's phone onto the bill; if the user record is missing, the field
        // is left unchanged.
        var user = Rep.Change<SysUser>().GetById(_userManager.UserId);
        if (user != null)
        {
            entity.CreateUserPhone = user.Phone;
        }
        base.OnBeforeAdd(entity);
    }

    /// <summary>
    /// 删除后的后置规则（如清理关联数据）
    /// </summary>
    /// <param name="entity">送货单实体</param>
    protected override void OnAfterDelete(ProjDelivery entity)
    {
        base.OnAfterDelete(entity);
        // Frees the deleted bill's barcodes by clearing IsSend and DeliveryNo; this relies on
        // entity.Entries being populated when the hook runs.
        Rep.Context.Updateable<BarBarcode>().SetColumns(u => u.IsSend == false).SetColumns(u => u.DeliveryNo == string.Empty).Where(u => entity.Entries.Select(x => x.BarcodeId).Contains(u.Id)).ExecuteCommand();
    }
    protected override void OnAfterAdd(ProjDelivery entity)
    {
        base.OnAfterAdd(entity);

        // Relies on each entry's Barcode navigation being loaded. A barcode counts as already
        // delivered only when IsSend is true and DeliveryNo is non-empty; such barcodes are listed
        // in the error message.
        var barcodes = entity.Entries.Select(u => u.Barcode).Where(u => u.IsSend == true && !string.IsNullOrEmpty(u.DeliveryNo)).ToList();
        // Groups the barcodes by ExtStr09, ignoring blank values; values "A", "A" and "" give one
        // group and pass, while "A" and "B" give two groups and throw on the next checks.
        var barcodesNoGroup = entity.Entries.Select(u => u.Barcode).Where(u => !string.IsNullOrWhiteSpace(u.ExtStr09)).GroupBy(u => u.ExtStr09).ToList();
        if (barcodes.Count > 0) throw Oops.Oh("条码 " + string.Join(",", barcodes.Select(u => u.Barcode)) + " 已存在送货单，不能重复生成");
        if (barcodesNoGroup.Count > 1) throw Oops.Oh("检测到所选数据包含多个工厂，当前仅支持选择同一工厂的数据生成送货单，请重新选择。");
        // Marks the entries' barcodes as sent; DeliveryNo is stamped separately, for example by
        // MarkSend after the add.
        Rep.Context.Updateable<BarBarcode>().SetColumns(u => u.IsSend == true).Where(u => entity.Entries.Select(p => p.BarcodeId).Contains(u.Id)).ExecuteCommand();
    }

    protected override void OnAfterUpdate(ProjDelivery entity)
    {
        // The order matters: first detach every barcode currently stamped with this bill number,
        // then stamp the current entries. Running these in reverse order would clear the barcodes
        // that were just stamped, and running only the second would leave removed entries still
        // marked as sent.
        Rep.Context.Updateable<BarBarcode>().SetColumns(u => u.DeliveryNo == string.Empty).SetColumns(u => u.IsSend == false).Where(u => u.DeliveryNo == entity.BillNo).ExecuteCommand();
        Rep.Context.Updateable<BarBarcode>().SetColumns(u => u.DeliveryNo == entity.BillNo).SetColumns(u => u.IsSend == true).Where(u => entity.Entries.Select(x => x.BarcodeId).Contains(u.Id)).ExecuteCommand();
        base.OnAfterUpdate(entity);
    }

    /// <summary>
    /// 获取送货单详情（扩展：追加 EsBillEntries 汇总，按【来源单 + 来源单行号】聚合数量）
    /// </summary>
    public override async Task<ProjDelivery> GetAsync([FromQuery] IdInput input)
    {
        // Loads the bill with its entries through the base class; the summary below needs each
        // entry's Barcode to be loaded.
        var entity = await base.GetAsync(input);

        #region 添加获取EsBill中EsBillEntry数据的逻辑
        entity.EsBillEntries = new List<object>();
        foreach (var item in entity.Entries)
        {
            // Looks for an existing summary row with the same source bill number and source line
            // number.
            var _bill = ((List<dynamic>)entity.EsBillEntries).FirstOrDefault(a => a.SourceBillNo == item.Barcode.SourceBillNo &&
                                                                                 a.SourceBillEntrySeq == item.Barcode.SourceBillEntrySeq);
            if (_bill != null)
            {
                // Adds quantities that share a source line: entries with quantities 5 and 3 from
                // the same source line give one row with Qty 8, which keeps the material and batch
                // values of the first entry seen.
                _bill.Qty += item.Qty;
            }
            else
            {
                ((List<dynamic>)entity.EsBillEntries).Add(new EsBillEntry()
                {
                    SourceBillNo = item.Barcode.SourceBillNo,
                    SourceBillEntrySeq = item.Barcode.SourceBillEntrySeq,
                    Qty = item.Qty,
                    MaterialNumber = item.Barcode.MaterialNumber,
                    MaterialName = item.Barcode.MaterialName,
                    BatchNo = item.Barcode.BatchNo
                });
            }
        }
        #endregion

        return entity;
    }
}
