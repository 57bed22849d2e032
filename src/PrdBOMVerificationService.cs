using Lanvirex.Core.Extension;
using Admin.NET.Core;
using Furion.FriendlyException;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Prd;
using Lanvirex.Core.Enum;
using System.Linq;
using System.Runtime.InteropServices;

namespace Lanvirex.Application;

/// <summary>
/// 制令单物料核对服务
/// </summary>
[ApiDescriptionSettings("制令单物料核对服务", Name = "PrdBOMVerificationService", Order = 100)]
public class PrdBOMVerificationService : PrdBaseBillService<PrdBomVerification>
{
    protected readonly UserManager _userManager;
    public PrdBOMVerificationService(IServiceProvider serviceProvider, SqlSugarRepository<PrdBomVerification> rep) : base(serviceProvider, rep)
    {
        // UserManager is resolved optionally. Saving a Completed entry needs it to be registered,
        // because its UserId is read there.
        _userManager = serviceProvider.GetService<UserManager>();
    }

    /// <summary>
    /// 分页查询明细
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("detailPage")]
    public async Task<SqlSugarPagedList<Dictionary<string, dynamic>>> DetailPageAsync(PrdBOMVerificationInput input)
    {
        // The entries are left-joined, so there is one row per entry. A header with no entries
        // still appears once, with its entry, material and unit fields null. Deleted and cancelled
        // headers are always excluded.
        return await Rep.Context.Queryable(Rep.AsQueryable()
          .LeftJoin<PrdBomVerificationEntry>((a, b) => a.Id == b.Id)
          .LeftJoin<BdMaterial>((a, b, c) => c.Id == b.MaterialId)
          .LeftJoin<PrdMi>((a, b, c, d) => d.Id == a.PrdMiId)
          .LeftJoin<SysUser>((a, b, c, d, e) => e.Id == b.OpUserId)
          .LeftJoin<BdUnit>((a, b, c, d, e, f) => f.Id == c.UnitId)
          .LeftJoin<BdMaterial>((a, b, c, d, e, f, g) => g.Id == d.MaterialId)
          .LeftJoin<BdUnit>((a, b, c, d, e, f, g, h) => h.Id == g.UnitId)
          .Where((a, b, c, d, e, f, g, h) => a.IsDelete != true && a.IsCancel != true)
          .WhereIF(!string.IsNullOrEmpty(input.PrdBillNo), (a, b, c, d, e, f, g, h) => d.BillNo.Contains(input.PrdBillNo))
          .WhereIF(!string.IsNullOrEmpty(input.OrderBillNo), (a, b, c, d, e, f, g, h) => d.EsBillNo.Contains(input.OrderBillNo))
          .WhereIF(input.IsVerified.HasValue, (a, b, c, d, e, f, g, h) => b.IsVerified == input.IsVerified)
          .WhereIF(input.Status.HasValue, (a, b, c, d, e, f, g, h) => b.Status == input.Status)
          .WhereIF(!string.IsNullOrEmpty(input.MaterialName), (a, b, c, d, e, f, g, h) => c.Name.Contains(input.MaterialName))
          .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber), (a, b, c, d, e, f, g, h) => c.Number.Contains(input.MaterialNumber))
          .WhereIF(!string.IsNullOrEmpty(input.ProductName), (a, b, c, d, e, f, g, h) => g.Name.Contains(input.ProductName))
          .WhereIF(!string.IsNullOrEmpty(input.ProductNumber), (a, b, c, d, e, f, g, h) => g.Number.Contains(input.ProductNumber))
          .WhereIF(!string.IsNullOrEmpty(input.ProductSpecification), (a, b, c, d, e, f, g, h) => g.Specification.Contains(input.ProductSpecification))
          .Select<object>((a, b, c, d, e, f, g, h) => new
          {
              Id = a.Id,
              MaterialNumber = c.Number,
              MaterialName = c.Name,
              Qty = b.Qty,
              IsVerified = b.IsVerified,
              Status = b.Status,
              Memo = b.Memo,
              DocumentStatus = a.DocumentStatus,
              BillNo = d.BillNo,
              CreateTime = a.CreateTime,
              CreateUserName = a.CreateUserName,
              OpUserName = e.RealName,
              VerificationTime = b.VerificationTime,
              MaterialUnitName = f.Name,
              IsValidateBom = a.IsValidateBom,
              UpdateTime = a.UpdateTime,
              ApproveTime = a.ApproveTime,
              Specification = c.Specification,
              EsBillNo = d.EsBillNo,
              PpBomBillNo = d.PpBomBillNo,
              ProductNumber = g.Number,
              ProductName = g.Name,
              UnitName = h.Name,
              PerQty = b.PerQty,
              ValidateQty = b.ValidateQty,
              UnQty = b.Qty - b.ValidateQty,
              EntryVerificationStatus = b.Status
          }))
          .OrderBuilder(input)
          .ToPagedListAsync(input.Page, input.PageSize);
    }


    /// <summary>
    /// 条码明细记录分页查询
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("barcodePage")]
    public async Task<SqlSugarPagedList<Dictionary<string, dynamic>>> BarcodePageAsync(PrdBOMVerificationBarcodeInput input)
    {
        // There is one row per scanned barcode record. Unlike the detail page, no deleted or
        // cancelled filter is applied here.
        var baseInfo = Rep.Change<PrdBomVerificationBarcodeRecord>().AsQueryable()
          .LeftJoin<PrdBomVerificationEntry>((a, b) => a.PrdBomVerificationEntryId == b.EntryId)
          .LeftJoin<BdMaterial>((a, b, c) => c.Id == b.MaterialId)
          .LeftJoin<PrdMi>((a, b, c, d) => d.Id == a.PrdMiId)
          .LeftJoin<SysUser>((a, b, c, d, e) => e.Id == b.OpUserId)
          .LeftJoin<PrdBomVerification>((a, b, c, d, e, f) => e.Id == a.BomVerificationId)
          .LeftJoin<BdBarcode>((a, b, c, d, e, f, g) => g.Id == a.BarcodeId)
          .WhereIF(!string.IsNullOrEmpty(input.PrdBillNo), (a, b, c, d, e, f, g) => d.BillNo.Contains(input.PrdBillNo))
          .WhereIF(!string.IsNullOrEmpty(input.OrderBillNo), (a, b, c, d, e, f, g) => d.OrderBillNo.Contains(input.OrderBillNo))
          .WhereIF(input.IsVerified.HasValue, (a, b, c, d, e, f, g) => b.IsVerified == input.IsVerified)
          .WhereIF(input.Status.HasValue, (a, b, c, d, e, f, g) => b.Status == input.Status)
          .WhereIF(!string.IsNullOrEmpty(input.MaterialName), (a, b, c, d, e, f, g) => c.Name.Contains(input.MaterialName))
          .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber), (a, b, c, d, e, f, g) => c.Number.Contains(input.MaterialNumber))
          .WhereIF(!string.IsNullOrEmpty(input.Barcode), (a, b, c, d, e, f, g) => g.Barcode.Contains(input.Barcode))
          .WhereIF(!string.IsNullOrEmpty(input.BatchNo), (a, b, c, d, e, f, g) => g.BatchNo.Contains(input.BatchNo))
          .WhereIF(!string.IsNullOrEmpty(input.EsBillNo), (a, b, c, d, e, f, g) => d.EsBillNo.Contains(input.EsBillNo))
          .WhereIF(!string.IsNullOrEmpty(input.PPBomBillNo), (a, b, c, d, e, f, g) => d.PpBomBillNo.Contains(input.PPBomBillNo));
        return await Rep.Context.Queryable(baseInfo.Select<object>((a, b, c, d, e, f, g) => new
        {
            Id = a.Id,
            MaterialNumber = c.Number,
            MaterialName = c.Name,
            Qty = g.Qty,
            IsVerified = b.IsVerified,
            Status = b.Status,
            Memo = b.Memo,
            BillNo = d.BillNo,
            CreateTime = a.CreateTime,
            CreateUserName = a.CreateUserName,
            OpUserName = e.RealName,
            VerificationTime = b.VerificationTime,
            UpdateTime = a.UpdateTime,
            Specification = c.Specification,
            OrderBillNo = d.OrderBillNo,
            PpBomBillNo = d.PpBomBillNo,
            PerQty = b.PerQty,
            ValidateQty = b.ValidateQty,
            Barcode = g.Barcode,
            UnQty = b.Qty - b.ValidateQty,
            BatchNo = g.BatchNo,
            EsBillNo = d.EsBillNo
        }))
          .OrderBuilder(input)
          .ToPagedListAsync(input.Page, input.PageSize);
    }

    protected override void OnBeforeAdd(PrdBomVerification entity)
    {
        var prdMi = Rep.Change<PrdMi>().GetFirst(f => f.Id == entity.PrdMiId);

        if (prdMi == null)
        {
            throw Oops.Bah("制令单为空");
        }

        // Only one non-deleted verification may exist per production order. Cancelled rows are not
        // excluded here, so they still block a new one.
        var isExist = Rep.Change<PrdBomVerification>().GetFirst(f => f.PrdMiId == prdMi.Id && f.IsDelete == false);
        if (isExist != null)
        {
            throw Oops.Bah("制令单已存在核对校验数据");
        }

        // The bill number is always copied from the production order, replacing whatever the
        // client sent.
        entity.BillNo = prdMi.BillNo;
        base.OnBeforeAdd(entity);
    }

    protected override void OnBeforeUpdate(PrdBomVerification entity)
    {
        // Entries must not be null, or this loop throws before any other check runs.
        foreach (var item in entity.Entries)
        {
            // Completed entries get the current user and time on every save, so an earlier check's
            // user and time are overwritten each time the bill is saved.
            if (item.Status == BOMVerificationStatus.Completed)
            {
                item.OpUserId = _userManager.UserId;
                item.VerificationTime = DateTime.Now;
                item.IsVerified = true;
            }
            // Verifying counts as verified for the header roll-up below, even though it sets no
            // user or time.
            if (item.Status == BOMVerificationStatus.Verifying)
            {
                item.IsVerified = true;
            }
            if (item.Status == BOMVerificationStatus.Pending)
            {
                item.IsVerified = false;
            }
        }
        //全部料号完成
        if (!entity.Entries.Any(f => f.IsVerified == false))
        {
            entity.IsVerified = true;
        }
        // Once the header counts as verified, every entry still marked unverified is forced to
        // Completed and stamped with the current user and time. This also applies when the client
        // sent the header as verified but left some entries pending.
        if (entity.IsVerified)
        {
            if (entity.Entries.Exists(e => e.IsVerified == false))
            {
                foreach (var item in entity.Entries.Where(f => f.IsVerified == false))
                {
                    item.Status = BOMVerificationStatus.Completed;
                    item.OpUserId = _userManager.UserId;
                    item.VerificationTime = DateTime.Now;
                    item.IsVerified = true;
                }
            }
        }

        //检查该记录表是否被作废
        if (entity.IsCancel)
        {
            // The cancelled check runs after the entries are modified, but the throw still aborts
            // the update.
            throw Oops.Bah(BaseErrorCode.BaseBill1006, entity.BillNo);
        }
    }

    protected override void OnBeforeUnAudit(PrdBomVerification entity)
    {
        var mi = Rep.Change<PrdMi>().GetFirst(f => f.Id == entity.PrdMiId);
        if (mi != null)
        {
            // Any operation report against the production order blocks unapproving. If the order
            // itself can no longer be found, unapproving is allowed.
            var exist = Rep.Change<PrdOperReport>().AsQueryable().Any(f => f.MiId == mi.Id);
            if (exist)
            {
                throw Oops.Bah("已有汇报任务不允许进行反审核");
            }
        }
        base.OnBeforeUnAudit(entity);
    }

    /// <summary>
    /// 子类可重写，设置自己表格查询的搜索列
    /// </summary>
    /// <returns></returns>
    protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        const int defColumnCount = 4;
        var defSearchFields = new List<LiteSearchColumn>(defColumnCount);
        // SetCount sizes the list without adding items, so the span can be filled by index. The
        // count must equal the number of assignments below. Too few throws
        // IndexOutOfRangeException, and too many leaves null columns.
        CollectionsMarshal.SetCount(defSearchFields, defColumnCount);
        var defSearchFieldsSpan = CollectionsMarshal.AsSpan(defSearchFields);
        int i = 0;
        defSearchFieldsSpan[i++] = new LiteSearchColumn
        {
            FieldName = "BillNo",
            Op = DataQueryOp.Like,
            InputCtrl = InputCtrlType.Input
        };

        defSearchFieldsSpan[i++] = new LiteSearchColumn
        {
            FieldName = "Date",
            Op = DataQueryOp.Between,
            InputCtrl = InputCtrlType.DateRange
        };
        defSearchFieldsSpan[i++] = new LiteSearchColumn
        {
            FieldName = "MaterialNumber",
            Op = DataQueryOp.Like,
            InputCtrl = InputCtrlType.Input
        };
        defSearchFieldsSpan[i++] = new LiteSearchColumn
        {
            FieldName = "MaterialName",
            Op = DataQueryOp.Like,
            InputCtrl = InputCtrlType.Input
        };

        return defSearchFields;
    }

    /// <summary>
    /// 子类可重写，设置表格默认查询的字段
    /// </summary>
    /// <param name="columnInfos"></param>
    /// <returns></returns>
    protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        var fieldNames = new List<string>
                {
                    "BillNo",
                    "Date",
                    "DocumentStatus",
                    "Status",
                    "MaterialNumber",
                    "MaterialName",
                    "MaterialSpecification",
                    "BatchNo",
                    "UnitNumber",
                    "UnitName",
                    "Qty",
                    "UpdateTime"
                };
        // Field names the current column set does not contain are dropped, and the listed order is
        // kept.
        return fieldNames.Where(columnInfos.ContainsKey).ToList();
    }

}
