/*
 * Pulls K3Cloud base data into the system dictionary, turning each external record into a
 * SysDictData row under one dictionary type that the subclass names through GetDicCodeAndName.
 * GetDictType finds that type by code or inserts it. Both the lookup filter and the mapping call
 * GetDictType, so rows are matched and written only within that type. Code and Value come from the
 * external bill-number field, Name and Label come from FName, and there are no detail rows to
 * match.
 */
using Admin.NET.Core;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

/// <summary>
/// 拉取金蝶云基础资料到系统字典：字典类型由子类的 GetDicCodeAndName 指定（没有时新建），
/// 字典值的编码、值为外部单号字段，名称为 FName
/// </summary>
public abstract class K3CloudSysDictBasePullService : K3CloudBasePullService<SysDictData, object>
{
    protected K3CloudSysDictBasePullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    /// <summary>
    /// 字典类型的编码与名称
    /// </summary>
    protected abstract (string dicCode, string dicName) GetDicCodeAndName();

    protected override ILanvirexService<SysDictData> GetEntityService()
    {
        return null;
    }

    protected override Task<object> GetExistLocalDetailObject(IList<object> localDetailObjects, Dictionary<string, object> esBillRow)
    {
        // Dictionary rows have no detail lines, so no existing detail is ever matched.
        return Task.FromResult<object>(null);
    }

    protected override string GetLocalObjectBillNoField()
    {
        // Local rows are matched on Code, which OnLocalObjectMapped fills from the external bill
        // number.
        return nameof(SysDictData.Code);
    }

    protected override List<string> GetQueryFieldKeys(EsSyncPullSetting pullSetting)
    {
        // Adds the name field and the use-organisation number, aliased FUseOrgIdNumber, to the
        // base fields. Distinct stops a field that is already in the base list from being
        // requested twice.
        return base.GetQueryFieldKeys(pullSetting).Concat(["FName", "FUseOrgId.FNumber AS FUseOrgIdNumber"]).Distinct().ToList();
    }

    /// <summary>
    /// 只在本字典类型下匹配
    /// </summary>
    protected override async Task<ISugarQueryable<SysDictData>> BeforeLocalObjectQuery(ISugarQueryable<SysDictData> query, string localBillNoPropName, string esBillNo)
    {
        var dictTypeId = (await GetDictType()).Id;
        // The extra filter stops a code that is already used under another dictionary type from
        // matching here.
        return await base.BeforeLocalObjectQuery(query.Where(u => u.DictTypeId == dictTypeId), localBillNoPropName, esBillNo);
    }

    protected override async Task OnLocalObjectMapped(SysDictData localObject, List<Dictionary<string, object>> esBillRows, bool isAdd)
    {
        await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);
        var esBillRow = esBillRows[0];
        localObject.DictTypeId = (await GetDictType()).Id;
        // A null external value becomes an empty string, so Code, and Value after it, are never
        // null.
        localObject.Code = esBillRow[GetEsObjectBillNoField()]?.ToString() ?? "";
        localObject.Value = localObject.Code;
        // FName must be present in the row. It is requested in GetQueryFieldKeys, and a null value
        // becomes an empty string.
        localObject.Name = esBillRow["FName"]?.ToString() ?? "";
        localObject.Label = localObject.Name;
    }

    private async Task<SysDictType> GetDictType()
    {
        var (dicCode, dicName) = GetDicCodeAndName();
        var rep = Rep.Change<SysDictType>();
        // Looks up the type by code on every call, so each matched and each mapped record costs
        // one lookup.
        var dictType = await rep.GetFirstAsync(u => u.Code == dicCode);
        if (dictType != null) return dictType;
        // When the type is missing, it is created with a new Yitter id and the subclass's code and
        // name, then returned.
        dictType = new SysDictType { Id = Yitter.IdGenerator.YitIdHelper.NextId(), Code = dicCode, Name = dicName };
        await rep.InsertAsync(dictType);
        return dictType;
    }
}
