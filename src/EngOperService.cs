/*
 * Serves operation master data through the shared base-data service. It sets the default search
 * and list columns for the generic query and blocks deletion of an operation while route entries
 * or PrdMiEntry rows still reference it. CopyForEdit returns an operation and its equipment
 * entries with identities cleared, so the page can save it as a new record.
 */
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using SqlSugar;

namespace Lanvirex.Application;

/// <summary>
/// 工序服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "EngOper", Order = 100)]
public class EngOperService(IServiceProvider serviceProvider, SqlSugarRepository<EngOper> rep) : BaseBdService<EngOper, LookupInput, LookupOutput>(serviceProvider, rep), IDynamicApiController, ITransient
{
    /// <summary>
    /// Only number, name and workshop fields get default filters, all as Like text inputs.
    /// </summary>
    protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        return
        [
            new LiteSearchColumn(){ FieldName = nameof(EngOper.Number), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new LiteSearchColumn(){ FieldName = nameof(EngOper.Name), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new LiteSearchColumn(){ FieldName = nameof(EngOper.WorkshopNumber), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new LiteSearchColumn(){ FieldName = nameof(EngOper.WorkshopName), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
        ];
    }

    /// <summary>
    /// These are the default visible columns, mostly the operation's boolean process flags together
    /// with its workshop.
    /// </summary>
    protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        return
        [
            nameof(EngOper.Number),
            nameof(EngOper.Name),
            nameof(EngOper.Description),
            nameof(EngOper.IsForbid),
            nameof(EngOper.WorkTime),
            nameof(EngOper.NeedEquipment),
            nameof(EngOper.NeedCutter),
            nameof(EngOper.IsLastInspect),
            nameof(EngOper.IsFirstInspect),
            nameof(EngOper.IsOutSrc),
            nameof(EngOper.IsPreOperStartCheck),
            nameof(EngOper.IsCollectEquipmentImage),
            nameof(EngOper.IsCheckPassStation),
            nameof(EngOper.IsBindRawMaterialBarcode),
            nameof(EngOper.IsEquipmentApiReceive),
            nameof(EngOper.WorkshopNumber),
            nameof(EngOper.WorkshopName),
        ];
    }

    protected override void OnBeforeDelete(EngOper entity)
    {
        base.OnBeforeDelete(entity);
        // The repository is switched to other entity types to look for rows whose OperId points at
        // this operation. Both checks raise the same error code.
        var isExist1 = Rep.Change<EngRouteEntry>().IsAny(u => u.OperId == entity.Id);
        if (isExist1)
            throw Oops.Bah(ErrorCodes.EngErrorCode.EngOper1000);

        var isExist2 = Rep.Change<PrdMiEntry>().IsAny(u => u.OperId == entity.Id);
        if (isExist2)
            throw Oops.Bah(ErrorCodes.EngErrorCode.EngOper1000);
    }

    /// <summary>
    /// 供页面编辑的数据
    /// </summary>
    [HttpGet("copyForEdit")]
    public async Task<EngOper> CopyForEdit([FromQuery] IdInput input)
    {
        // EquipmentEntries is loaded through the navigation include and is iterated below.
        var data = await Rep.AsQueryable().IncludeNavCol().FirstAsync(u => u.Id == input.Id);

        // The header is turned into a new unsaved record: Id 0, no Number, fresh audit fields, and
        // enabled.
        data.Id = 0;
        data.Number = null;
        data.CreateTime = DateTime.Now;
        data.CreateUserId = null;
        data.CreateUserName = null;
        data.UpdateTime = null;
        data.UpdateUserId = null;
        data.UpdateUserName = null;
        data.IsForbid = false;
        // Each child entry also gets Id and EntryId set to 0, so saving the copy creates new entry
        // rows instead of pointing at the source operation's entries.
        foreach (var item in data.EquipmentEntries)
        {
            item.Id = 0;
            item.EntryId = 0;
        }
        return data;
    }
}
