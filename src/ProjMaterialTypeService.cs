/*
 * Manages material type definition bills. Paging lists a few header columns of each bill, and
 * updates reload the bill's stored material entries before the base update runs. Submitting an
 * audited bill matches every non-deleted material against the bill's type details by group,
 * standard price and share of stock log rows in a fixed warehouse area. Each match adds an entry
 * row and stamps that detail onto the material. A query method returns a bill's entries as flat
 * tree nodes.
 */
using Furion.DatabaseAccessor;
using Furion.DynamicApiController;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;
using System.Linq.Dynamic.Core;
using System;
using Lanvirex.Core.Entity;
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using System.Collections.Generic;
using SqlSugar;
using System.Linq;
using Yitter.IdGenerator;
using Mapster;
using Microsoft.Extensions.DependencyInjection;

namespace Lanvirex.Application;

/// <summary>
/// 物料类型定义服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "ProjMaterialType", Order = 100)]
public class ProjMaterialTypeService : BaseBillService<ProjMaterialType, ProjMaterialTypeInput, Dictionary<string, object>>, IDynamicApiController, ITransient
{
    /// <summary>
    /// All repository and service wiring is handled by the base bill service; this type adds no
    /// state of its own.
    /// </summary>
    public ProjMaterialTypeService(IServiceProvider serviceProvider, SqlSugarRepository<ProjMaterialType> rep) : base(serviceProvider, rep)
    {
    }

    public override async Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(ProjMaterialTypeInput input)
    {
        // The projection is wrapped as a subquery through the context so that the sort from the
        // input applies to the projected columns, and only those seven fields are paged back.
        var query = Rep.Context.Queryable(Rep.AsQueryable().Select(u => new
        {   
            u.Id,
            u.BillNo,
            u.DocumentStatus,
            u.CreateUserName,
            u.CreateTime,
            u.UpdateTime,
            u.UpdateUserName,
        }))
        .Clone().Select<object>(u => u).OrderBuilder(input);
        return await SqlSugarExtension.ToPagedListAsync(query, input.Page, input.PageSize);
    }

    protected override void OnBeforeAdd(ProjMaterialType entity)
    {
        base.OnBeforeAdd(entity);
    }

    protected override void OnAfterAudit(ProjMaterialType entity)
    {
        base.OnAfterAudit(entity);
    }

    protected override void OnAfterDelete(ProjMaterialType entity)
    {
        // The base delete handling runs before the barcode flags are cleared.
        base.OnAfterDelete(entity);
        // Clears IsSend only on the barcodes whose source bill is this bill.
        Rep.Context.Updateable<BarBarcode>().SetColumns(u => u.IsSend == false).Where(u => u.SourceBillId == entity.Id.ToString()).ExecuteCommand();
    }


    public async override Task<ProjMaterialType> GetAsync([FromQuery] IdInput input)
    {
        return await base.GetAsync(input);
    }

    protected override void OnBeforeUpdate(ProjMaterialType entity)
    {
        // Entries are looked up by the bill key, since an entry's Id holds its bill's Id and
        // EntryId is its own key. Whatever entries the caller sent are replaced with the stored
        // ones before the base update.
        entity.MaterialEntries = Rep.Change<ProjMaterialTypeMaterialEntry>().AsQueryable()
            .Where(f => f.Id == entity.Id)
            .ToList();
        base.OnBeforeUpdate(entity);
    }

    /// <summary>
    /// 提交物料类型定义
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("MaterialTypeSubmit")]
    public async Task MaterialTypeSubmit(IdInput input)
    {
        // The detail's StockLogRatio is divided by this value before it is compared with a
        // material's share of stock log rows, so the ratio is read as a percentage.
        int mutiple = 100;
        try
        {
            // The bill is read only to check that it exists and its status; the details are then
            // loaded by its Id.
            var bill = await Rep.Change<ProjMaterialType>().GetByIdAsync(input.Id) ?? throw Oops.Bah("单据不存在");
            string whareaNumber = "1D1";
            // Stock logs are counted only within the areas whose EsNumber equals this fixed
            // number. If no area matches, the list is empty and no logs are loaded.
            List<long> whareaList = Rep.Change<BdWhArea>().AsQueryable().Where(f => f.EsNumber == whareaNumber).Select(x => x.Id).ToList();
            //判断单据是否审核 
            if (bill.DocumentStatus != DocumentStatus.Normal)
            {
                throw Oops.Bah("单据未审核");
            }
            //获取类型分组树形表
            List<ProjMaterialTypeDetail> details = await Rep.Change<ProjMaterialTypeDetail>().AsQueryable()
                .Where(f => f.Id == bill.Id)
                .ToListAsync();
            //获取所有物资
            List<BdMaterial> allMaterials = await Rep.Change<BdMaterial>().AsQueryable().Where(f => f.IsDelete == false).ToListAsync();
            //获取指定仓储所有物资的纳存数量
            List<StkInventoryLog> allStocks = await Rep.Change<StkInventoryLog>().AsQueryable()
                .Where(f => whareaList.Contains(f.WhAreaId))
                .ToListAsync();

            Dictionary<long, int> clientNum = allStocks.GroupBy(s => s.MaterialId)
                    .ToDictionary(g => g.Key, g => g.Count());

            //先循环物资,再循环物料类型定义
            foreach (var item in allMaterials)
            {
                foreach (var d in details)
                {
                    try
                    {
                        // A detail with no group, price or ratio set sets no condition, so it is
                        // passed over and the next detail is tried.
                        if (!d.StockLogRatio.HasValue && !d.MaterialGroupId.HasValue && !d.Value.HasValue)
                        {
                            continue;
                        }
                        //判断类别 || 价格区间
                        if (d.MaterialGroupId.HasValue && item.MaterialGroupId != d.MaterialGroupId ||
                            d.Value.HasValue && item.StdPrice < d.Value)
                        {
                            continue;
                        }
                        // The counter is reset for every detail and incremented once, so each
                        // inserted entry gets Seq 1.
                        var i = 0;
                
                        // A null or non-positive ratio inserts nothing, but the break below still
                        // ends the search for this material.
                        if (d.StockLogRatio.HasValue && d.StockLogRatio > 0)
                        {
                            var logs = new List<StkInventoryLog>();
                            //纳存数,添加时间范围
                            logs = allStocks
                                .WhereIF(d.StockLogStartTime.HasValue, s => s.CreateTime >= d.StockLogStartTime)
                                .WhereIF(d.StockLogEndTime.HasValue, s => s.CreateTime <= d.StockLogEndTime)
                                .ToList();
                            //获取当前物料未出库数量
                            var notOutCount = logs
                                          .Where(s => s.MaterialId == item.Id)
                                          .Count();
                            // The window may be empty after the time filters, and that case is
                            // skipped before the division below.
                            if (logs.Count > 0)
                            {
                                //根据上传的纳存数配比,获取未出库数量
                                double OutNum = (double)notOutCount / logs.Count();
                                var _multiple = d.StockLogRatio / mutiple;
                                if (OutNum >= (double)_multiple)
                                {
                                    //判断物料明细表中是否已存在
                                    var isEntry = Rep.Change<ProjMaterialTypeMaterialEntry>().IsAny(f => f.Id == bill.Id && f.MaterialId == item.Id && f.TypeDetailId == d.Id);
                                    // Skips a material already recorded for this bill and detail,
                                    // so resubmitting adds no duplicates. The break ends the search
                                    // for this material.
                                    if (isEntry == true)
                                    {
                                        break;
                                    }

                                    //物料明细表新增
                                    var entryId = YitIdHelper.NextId();
                                    // The entry is keyed to the bill through Id and carries the
                                    // detail's name and number at the time of submit.
                                    await Rep.Change<ProjMaterialTypeMaterialEntry>().InsertAsync(
                                            new ProjMaterialTypeMaterialEntry
                                            {
                                                Id = bill.Id,
                                                EntryId = entryId,
                                                MaterialId = item.Id,
                                                TypeDetailId = d.Id,
                                                TypeDetailName = d.Name,
                                                TypeDetailNumber = d.Number,
                                                Seq = ++i,
                                            });
                                    // The material stores the new entry's EntryId, not the detail
                                    // Id, together with the detail name and number.
                                    await Rep.Change<BdMaterial>().AsUpdateable()
                                        .SetColumns(u => u.MaterialTypeDetailId == entryId)
                                        .SetColumns(u => u.MaterialTypeDetailName == d.Name)
                                        .SetColumns(u => u.MaterialTypeDetailNumber == d.Number)
                                        .Where(f => f.Id == item.Id).ExecuteCommandAsync();
                                }

                            }

                        }
                        // This break means each material is tested against at most one detail: the
                        // first in list order that passes the group and price checks. Whether its
                        // ratio test succeeds or not, later details are not tried.
                        break;
                    }
                    catch (Exception ex)
                    {

                        // Any error inside the loop is rethrown with its message only. The outer
                        // catch then wraps it again, and entries inserted earlier in the loop are
                        // not removed by this method.
                        throw Oops.Bah(ex.Message);
                    }
                }
            }

        }
        catch (Exception ex)
        {
            throw Oops.Bah(ex.Message);
        }
    }

    /// <summary>
    /// 物料类型查询
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("queryMaterialsByTypeId")]
    public async Task<List<dynamic>> QueryMaterialsByTypeId(IdInput input)
    {
        // Entries are filtered by the bill Id, and the Material navigation is loaded so its name,
        // number and Id can be read.
        var details = await Rep.Change<ProjMaterialTypeMaterialEntry>().AsQueryable()
        .Includes(s => s.Material) 
        .Where(f => f.Id == input.Id).ToListAsync();
        // Each entry becomes one node with a constant id of 1, the material fields under treeData,
        // and the detail number as grade.
        return await details.Select(x => new { id = 1, treeData = new
            { name = x.Material.Name, number = x.Material.Number, materialId = x.Material.Id }, grade = x.TypeDetailNumber })
            .ToDynamicListAsync();
    }
}
