/*
 * Manages settings for pushing ES bills on the CRUD base class. The overrides set default filters
 * and list columns, refuse a Number that another record already uses before add and update, and
 * word the delete message. CopyForEdit loads a setting with its entries and blanks its keys and
 * audit data, so the client receives an unsaved copy to edit.
 */
using Furion.Localization;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;

namespace Lanvirex.Application;

/// <summary>
/// 外部系统-推送es单据设置服务
/// </summary>
[ApiDescriptionSettings("外部系统", Name = "EsSyncPushSetting", Order = 100)]
public class EsSyncPushSettingService : LanvirexBaseService<EsSyncPushSetting>, ITransient
{
    public EsSyncPushSettingService(IServiceProvider serviceProvider,
        SqlSugarRepository<EsSyncPushSetting> rep) : base(serviceProvider, rep)
    {
    }

    // <summary>
    /// 获取自定义查询默认搜索列。
    /// 注意,一经定义,会导致原有默认实现失效（默认实现会查询关联关系、使用导航类型等）,需要自行实现关联关系及其他需求
    /// </summary>
    protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        // Number, Name and EsType are matched on partial text through Like.
        return
        [
            new LiteSearchColumn { FieldName = nameof(EsSyncPushSetting.Number), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
                new LiteSearchColumn { FieldName = nameof(EsSyncPushSetting.Name), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
                    new LiteSearchColumn { FieldName = nameof(EsSyncPushSetting.EsType), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
        ];
    }

    /// <summary>
    /// 获取自定义查询默认表字段。
    /// 注意,一经定义,会导致原有默认实现失效,所以需要自行实现 过滤/自动匹配 关联关系的 include
    /// </summary>
    protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        // EsBizKey appears as a string literal rather than through nameof, so a mistyped or
        // renamed field here is not caught at compile time.
        return
        [
            #region Dto字段 以及 基本表字段
            nameof(EsSyncPushSetting.Number),
                nameof(EsSyncPushSetting.Name),
                    nameof(EsSyncPushSetting.EsType),
                        nameof(EsSyncPushSetting.LastPushTime),
                        "EsBizKey",

            nameof(EsSyncPushSetting.CreateTime),
            #endregion
        ];
    }

    /// <summary>
    /// 当前方法为实体新增前事件.
    /// </summary>
    /// <param name="entity"></param>
    protected override void OnBeforeAdd(EsSyncPushSetting entity)
    {
        // The base hook runs before the duplicate check; if the check throws, the add does not go
        // ahead.
        base.OnBeforeAdd(entity);
        //判断是否存在 
        if(Rep.IsAny(u => u.Number == entity.Number && u.Id != entity.Id))
        {
            // Rows with the record's own Id are excluded, so only a different record holding the
            // same Number raises BaseBd1002, with that Number as the argument.
            throw Oops.Bah(BaseErrorCode.BaseBd1002, entity.Number);//  $"推送es单据设置 已存在数据:{entity.Number}"
        }
    }

    /// <summary>
    /// 当前方法为实体更新前事件.
    /// </summary>
    /// <param name="entity"></param>
    protected override void OnBeforeUpdate(EsSyncPushSetting entity)
    {
        // This mirrors the add check with BaseBd1003, so saving a record under its unchanged
        // Number passes.
        base.OnBeforeUpdate(entity);
        //判断是否存在
        if (Rep.IsAny(u => u.Number == entity.Number && u.Id != entity.Id))
        {
            throw Oops.Bah(BaseErrorCode.BaseBd1003, entity.Number);//  $"推送es单据设置 已存在数据:{entity.Number}"
        }

    }

    /// <summary>
    /// 删除成功提示,该方法可以做基础资料、特殊业务单据判断
    /// </summary>
    protected override string GetDeleteSuccessMsg(EsSyncPushSetting entity)
    {
        // The entity's Number is placed into {0} of the localized message.
        return L.Text["编码: {0} 删除成功", entity.Number];
    }

    /// <summary>
    /// 复制对象用于编辑
    /// </summary>
    /// <returns></returns>
    [HttpGet("copyForEdit")]
    public async Task<EsSyncPushSetting> CopyForEdit([FromQuery] IdInput input)
    {
        var entity = await Rep.AsQueryable().IncludeNavCol()
            .FirstAsync(u => u.Id == input.Id);

        // Zeroing Id and clearing Number cut the copy off from the source row, and a fresh Number
        // is needed to pass the uniqueness check.
        entity.Id = 0;
        entity.Number = null;

        // CreateTime becomes the current time, and the other audit fields are cleared so nothing
        // of the source's history carries over.
        entity.CreateTime = DateTime.Now;
        entity.CreateUserId = null;
        entity.CreateUserName = null;
        entity.UpdateTime = null;
        entity.UpdateUserId = null;
        entity.UpdateUserName = null;
        // Each entry's Id and EntryId are zeroed, so no entry still refers to a stored entry row.
        foreach (var item in entity.Entries)
        {
            item.Id = 0;
            item.EntryId = 0;
        }
        // The copy is returned without being saved.
        return entity;
    }
}
