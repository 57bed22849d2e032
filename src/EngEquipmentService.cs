/*
 * Serves equipment master data through the shared base-data service. It sets the default search
 * and list columns for the generic query, and on every add or update it requires an equipment
 * group when the type is Group. CopyForEdit returns an existing record with its identity and audit
 * data cleared, so the page can save it as a new record.
 */
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using SqlSugar;

namespace Lanvirex.Application;

/// <summary>
/// 设备服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "EngEquipment", Order = 100)]
public class EngEquipmentService(IServiceProvider serviceProvider, SqlSugarRepository<EngEquipment> rep) : BaseBdService<EngEquipment, LookupInput, LookupOutput>(serviceProvider, rep), IDynamicApiController, ITransient
{
    /// <summary>
    /// These are the filters shown by default in the generic query: text fields match by Like and
    /// enum fields through a select with Equals. DepartmentName is given as a literal string rather
    /// than an entity property.
    /// </summary>
    protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        return
        [
            new LiteSearchColumn(){ FieldName = nameof(EngEquipment.Number), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new LiteSearchColumn(){ FieldName = nameof(EngEquipment.Name), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new LiteSearchColumn(){ FieldName = nameof(EngEquipment.Type), Op = DataQueryOp.Equals, InputCtrl = InputCtrlType.Select },
            new LiteSearchColumn(){ FieldName = nameof(EngEquipment.Specification), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new LiteSearchColumn(){ FieldName = nameof(EngEquipment.Status), Op = DataQueryOp.Equals, InputCtrl = InputCtrlType.Select },
            new LiteSearchColumn(){ FieldName = "DepartmentName", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
        ];
    }

    /// <summary>
    /// These are the columns shown by default. DepartmentName and EquipmentGroupName are literal
    /// names, not properties of EngEquipment.
    /// </summary>
    protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        return
        [
            nameof(EngEquipment.Number),
            nameof(EngEquipment.Name),
            nameof(EngEquipment.Type),
            nameof(EngEquipment.Specification),
            nameof(EngEquipment.Brand),
            nameof(EngEquipment.Manufacturer),
            "DepartmentName",
            "EquipmentGroupName",
            nameof(EngEquipment.Status),
            nameof(EngEquipment.BeginUseDate),
            nameof(EngEquipment.IsForbid),
        ];
    }

    protected override void OnBeforeAdd(EngEquipment entity)
    {
        base.OnBeforeAdd(entity);
        // Add and update share one rule check, so both paths enforce the same constraint.
        BeforeSaveHandle(entity);
    }

    protected override void OnBeforeUpdate(EngEquipment entity)
    {
        base.OnBeforeUpdate(entity);
        BeforeSaveHandle(entity);
    }

    private static void BeforeSaveHandle(EngEquipment entity)
    {
        // EquipmentGroupId is required only for the Group type. Other types may leave it empty.
        if (entity.Type == EngEquipmentType.Group)
        {
            if (entity.EquipmentGroupId.HasValue == false)
                throw Oops.Bah(ErrorCodes.EngErrorCode.EngEquipment1000);
        }
    }

    /// <summary>
    /// 供页面编辑的数据
    /// </summary>
    [HttpGet("copyForEdit")]
    public async Task<EngEquipment> CopyForEdit([FromQuery] IdInput input)
    {
        // Navigation collections are loaded too, so the copy carries the related data along with
        // the header fields.
        var result = await Rep.AsQueryable().IncludeNavCol().FirstAsync(u => u.Id == input.Id);

        // Id 0 and a null Number make the result a new unsaved record that needs its own number.
        // Create and update audit fields are reset, and the copy starts enabled.
        result.Id = 0;
        result.Number = null;
        result.CreateTime = DateTime.Now;
        result.CreateUserId = null;
        result.CreateUserName = null;
        result.UpdateTime = null;
        result.UpdateUserId = null;
        result.UpdateUserName = null;
        result.IsForbid = false;

        return result;
    }
}
