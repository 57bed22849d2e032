/*
 * Returns one ProjPressLineData row chosen by id, with its Solside1 and Solside2 lists filled by
 * hand. The repository is resolved from the injected service provider on each call. The row is
 * read first, and its Id then drives two queries on ProjPressLineDataSolside, one matching
 * Solside1Id and one matching Solside2Id.
 */
using System;
using System.Threading.Tasks;
using Admin.NET.Core;
using Furion;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;

namespace Lanvirex.Application.Proj.Bd;

/// <summary>
/// 项目数据服务
/// </summary>
[ApiDescriptionSettings(groupName: "默认业务分组", Name = "ProjBdService", Order = 100)]
public class ProjBdService : IDynamicApiController
{
    private IServiceProvider ServiceProvider { get; set; }

    public ProjBdService(
        IServiceProvider serviceProvider
    )
    {
        ServiceProvider = serviceProvider;
    }


    /// <summary>
    /// 加工线体或模具数据Solside
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("projPressLineDataSolside")]
    public async Task<object> ProjPressLineDataSolside(IdInput input)
    {
        var rep = Furion.App.GetService<SqlSugarRepository<ProjPressLineData>>(ServiceProvider);
        var pressLineData = await rep.AsQueryable().IncludeNavCol(false).FirstAsync(r => r.Id == input.Id);
        // Change<T>() moves the same repository over to the ProjPressLineDataSolside table. Both
        // queries match on the row just loaded, so a Solside record whose two ids both equal that
        // Id shows up in both lists.
        var solside1 = await rep.Change<ProjPressLineDataSolside>().AsQueryable()
            .Where(r => r.Solside1Id == pressLineData.Id).ToListAsync();
        var solside2 = await rep.Change<ProjPressLineDataSolside>().AsQueryable()
            .Where(r => r.Solside2Id == pressLineData.Id).ToListAsync();

        // These two assignments are the only place where the lists get their contents before the
        // row is returned.
        pressLineData.Solside1 = solside1;
        pressLineData.Solside2 = solside2;


        return pressLineData;
    }
}
