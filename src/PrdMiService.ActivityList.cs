/*
 * Lists audited production work-order operation entries that still have quantity left to report,
 * returned as a paged list of flat rows. GetActivityList joins each order header with its
 * material, department, unit, entry and operation records and applies whichever optional filters
 * the input carries. It then projects one row per entry and wraps that projection as a subquery,
 * so sorting and paging run over the projected columns.
 */
using Lanvirex.Core.Extension;
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using System.Linq.Expressions;
using SqlSugar;

namespace Lanvirex.Application
{
    [ApiDescriptionSettings("默认业务分组", Name = "PrdMi", Order = 100)]
    public partial class PrdMiService : PrdBaseBillService<PrdMi>, IDynamicApiController, ITransient
    {
        /// <summary>
        /// Each text filter is skipped when its input field is null or empty, and it matches by
        /// substring. Date bounds are inclusive. IsAllDispatch has three states: true keeps only
        /// entries whose dispatched quantity equals the operation quantity, false keeps only those
        /// that differ, and null applies no dispatch filter.
        /// </summary>
        public async Task<SqlSugarPagedList<Dictionary<string, object>>> GetActivityList([FromQuery] PrdMiDetailInput input)
        {
            // The inner joins drop any order that has no entry, or whose entry has no matching
            // operation. The left joins keep the row, leaving material, department, unit or
            // rework-operation columns null. PrdDispatch is joined only when BuildTranCode is
            // given, and its WhereIF is gated by the same condition, so pd is referenced only when
            // it is joined; change the two together. An entry stays listed while reported quantity
            // is below OperQty: with OperQty 100, QualifiedQty 60 and UnqualifiedQty 10, 70 < 100
            // keeps it. If DispatchQty is 80, the row shows NotDispatchQty 20.
            var query = Rep.AsQueryable()           
                .LeftJoin<BdMaterial>((m, mm) => m.MaterialId == mm.Id)
                .LeftJoin<BdDepartment>((m, mm, md) => m.DepartmentId == md.Id)
                .LeftJoin<BdUnit>((m, mm, md, mu) => m.UnitId == mu.Id)
                .InnerJoin<PrdMiEntry>((m, mm, md, mu, me) => m.Id == me.Id)
                .InnerJoin<EngOper>((m, mm, md, mu, me, meo) => meo.Id == me.OperId)
                .LeftJoin<EngOper>((m, mm, md, mu, me, meo, mo) => mo.Id == m.ReworkOperId)
                .LeftJoinIF<PrdDispatch>(!string.IsNullOrEmpty(input.BuildTranCode), (m, mm, md, mu, me, meo, mo, pd) => me.EntryId == pd.MiEntryId)
                .Where((m, mm, md, mu, me, meo, mo) => m.DocumentStatus == DocumentStatus.Audit && me.OperQty > me.QualifiedQty + me.UnqualifiedQty)//如果不过滤审核状态的话，反审核单据会被显示出来
                .WhereIF(input.IsAllDispatch.HasValue && input.IsAllDispatch.Value, (m, mm, md, mu, me, meo, mo) => me.DispatchQty == me.OperQty)
                .WhereIF(input.IsAllDispatch.HasValue && !input.IsAllDispatch.Value, (m, mm, md, mu, me, meo, mo) => me.DispatchQty != me.OperQty)
                .WhereIF(!string.IsNullOrEmpty(input.BillNo), (m, mm, md, mu, me, meo, mo) => m.BillNo.Contains(input.BillNo))
                .WhereIF(input.DateBegin.HasValue, (m, mm, md, mu, me, meo, mo) => m.Date >= input.DateBegin)
                .WhereIF(input.DateEnd.HasValue, (m, mm, md, mu, me, meo, mo) => m.Date <= input.DateEnd)
                .WhereIF(input.DocumentStatus.HasValue, (m, mm, md, mu, me, meo, mo) => m.DocumentStatus == input.DocumentStatus)
                .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber), (m, mm, md, mu, me, meo, mo) => mm.Number.Contains(input.MaterialNumber))
                .WhereIF(!string.IsNullOrEmpty(input.MaterialName), (m, mm, md, mu, me, meo, mo) => mm.Name.Contains(input.MaterialName))
                .WhereIF(!string.IsNullOrEmpty(input.PrdDepartmentNumber), (m, mm, md, mu, me, meo, mo) => md.Number.Contains(input.PrdDepartmentNumber))
                .WhereIF(!string.IsNullOrEmpty(input.PrdDepartmentName), (m, mm, md, mu, me, meo, mo) => md.Name.Contains(input.PrdDepartmentName))
                .WhereIF(!string.IsNullOrEmpty(input.BatchNo), (m, mm, md, mu, me, meo, mo) => m.BatchNo.Contains(input.BatchNo))
                .WhereIF(!string.IsNullOrEmpty(input.OrderBillNo), (m, mm, md, mu, me, meo, mo) => m.OrderBillNo.Contains(input.OrderBillNo))
                .WhereIF(!string.IsNullOrEmpty(input.OperNumber), (m, mm, md, mu, me, meo, mo) => meo.Number.Contains(input.OperNumber))
                .WhereIF(!string.IsNullOrEmpty(input.OperName), (m, mm, md, mu, me, meo, mo) => meo.Name.Contains(input.OperName))
                .WhereIF(!string.IsNullOrEmpty(input.EsBillNo), (m, mm, md, mu, me, meo, mo) => m.EsBillNo.Contains(input.EsBillNo))
                .WhereIF(!string.IsNullOrEmpty(input.BuildTranCode), (m, mm, md, mu, me, meo, mo, pd) => pd.BuildTranCode.Contains(input.BuildTranCode))
                .Select<object>((m, mm, md, mu, me, meo, mo) => new
                {
                    m.Id,
                    m.BillNo,
                    m.Date,
                    m.DocumentStatus,
                    m.EsBillNo,
                    MaterialNumber = mm.Number,
                    MaterialName = mm.Name,
                    mm.Specification,
                    PrdDepartmentNumber = md.Number,
                    PrdDepartmentName = md.Name,
                    m.BatchNo,
                    UnitNumber = mu.Number,
                    UnitName = mu.Name,
                    m.Qty,
                    m.OrderBillNo,
                    me.EntryId,
                    me.OperNo,
                    OperNumber = meo.Number,
                    OperName = meo.Name,
                    me.Memo,
                    me.DispatchQty,
                    me.OperQty,
                    NotDispatchQty = me.OperQty - me.DispatchQty,
                    me.QualifiedQty,
                    me.UnqualifiedQty,
                    me.OutSrcQty,
                    m.IsRework,
                    m.ReworkMiBillNo,
                    m.ReworkMiId,
                    m.ReworkMiEntryId,
                    m.ReworkOperNo,
                    ReworkOperNumber = mo.Number,
                    ReworkOperName = mo.Name,
                    m.PpBomBillNo,
                    m.IsPrinted
                });

            // Rep.Context.Queryable(query) turns the projection into a derived table, so the sort
            // that OrderBuilder builds from the input can name projected columns such as
            // NotDispatchQty. Only then is the result cut to input.Page and input.PageSize.
            return await SqlSugarExtension.ToPagedListAsync(Rep.Context.Queryable(query).OrderBuilder(input), input.Page, input.PageSize);
        }
    }
}
