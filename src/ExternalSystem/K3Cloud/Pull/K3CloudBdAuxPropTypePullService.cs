/*
 * Pulls auxiliary property types from K3Cloud and, for each mapped type, also pulls its list of
 * values into BdAuxProp rows. The field-name overrides configure the base pull flow.
 * OnLocalObjectMapped then sets the forbid flag, input type and description from the first source
 * row and calls HandleAuxProp. HandleAuxProp picks one of two K3Cloud queries by value type, then
 * inserts or updates BdAuxProp rows in batches keyed by K3Cloud id and the owning type's Id.
 */
using Furion.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Yitter.IdGenerator;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

/// <summary>
/// 使用系统K3Cloud集成方式同步辅助资料类别
/// </summary>
[Injection(Named = "K3Cloud:BdAuxPropType")]
public class K3CloudBdAuxPropTypePullService : K3CloudBasePullService<BdAuxPropType, object>
{
    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="scopeFactory"></param>
    /// <param name="serviceProvider"></param>
    public K3CloudBdAuxPropTypePullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    /// <inheritdoc />
    protected override ILanvirexService<BdAuxPropType> GetEntityService()
    {
        return null!;
    }

    /// <inheritdoc />
    protected override System.Threading.Tasks.Task<object> GetExistLocalDetailObject(System.Collections.Generic.IList<object> localDetailObjects, System.Collections.Generic.Dictionary<string, object> esBillRow)
    {
        return System.Threading.Tasks.Task.FromResult<object>(null);
    }

    /// <inheritdoc />
    protected override string GetEsObjectBillNoField()
    {
        return "FNumber";
    }

    /// <inheritdoc />
    protected override string GetLocalObjectBillNoField()
    {
        return "EsNumber";
    }

    /// <inheritdoc />
    protected override string GetQueryBillNoField(EsSyncPullSetting pullSetting)
    {
        return "FNumber";
    }

    /// <inheritdoc />
    protected override System.Collections.Generic.List<string> GetQueryTimeFields(EsSyncPullSetting pullSetting)
    {
        return new() { "FAuditDate" };
    }

    /// <inheritdoc />
    protected override async System.Threading.Tasks.Task OnLocalObjectMapped(BdAuxPropType localObject, System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> esBillRows, bool isAdd)
    {
        await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);
        var row = esBillRows[0];
        // Only the first row is read, and only the exact status "B" marks the type forbidden; null
        // or any other status leaves it enabled.
        localObject.IsForbid = (row["FForbidStatus"]?.ToString() ?? "") == "B";
        string valueType = (row["FValueType"]?.ToString() ?? "");
        string valueSourceNumber = (row["FValueSourceNUMBER"]?.ToString() ?? "");
        // Value type "2" means free text; every other value, including an empty one, is treated as
        // a selection list.
        localObject.InputType = valueType == "2" ? BdAuxPropTypeInputType.Text : BdAuxPropTypeInputType.Select;
        if (localObject.InputType == BdAuxPropTypeInputType.Select)
        {
            // Selection types keep the source number in Description; text types keep whatever
            // Description the base mapping left.
            localObject.Description = valueSourceNumber;
        }

        // Relies on localObject.Id already holding the type's key, since new value rows are linked
        // through AuxPropTypeId.
        HandleAuxProp(localObject, valueType, valueSourceNumber);
    }

    /// <summary>
    ///     处理辅助资料
    /// </summary>
    /// <param name="localObject"></param>
    /// <param name="valueType"></param>
    /// <param name="valueSourceNumber"></param>
    private void HandleAuxProp(BdAuxPropType localObject, string valueType, string valueSourceNumber)
    {
        if (valueType == "2") return;
        var client = K3CloudInterface.GetK3CloudClient();
        System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> items = null;
        int pageSize;
        if (valueType == "0")
        {
            // For value type "0" the values come from another form, whose primary key field name
            // is looked up first and aliased as FID, so both branches yield FID, FNumber, FName
            // and FForbidStatus.
            var businessInfo = client.WebApiClient.QueryBusinessInfo(new Adapter.K3Cloud.ApiClient.Param.QueryBusinessInfoParam()
            {
                FormId = valueSourceNumber
            });
            items = client.QueryBillData(new()
            {
                FormId = valueSourceNumber,
                FieldKeys = new()
                {
                    businessInfo.PkFieldName + " AS FID", "FNumber", "FName", "FForbidStatus"
                },
                PageSize = 99999
            }).GetAwaiter().GetResult();
        }
        else if (valueType == "1")
        {
            // For value type "1" the values are the entries of the assistant data group numbered
            // valueSourceNumber, with FEntryID as FID and FDataValue as FName.
            items = client.QueryBillData(new()
            {
                FormId = "BOS_ASSISTANTDATA_SELECT",
                FieldKeys = new()
                {
                    "FEntryID AS FID", "FNumber", "FDataValue AS FName", "FForbidStatus"
                },
                Filters = new()
                {
                    new()
                    {
                        FieldKey = "FId.FNumber",
                        Op = QueryType.Equals,
                        Value = valueSourceNumber
                    }
                }
                ,
                PageSize = 99999
            }).GetAwaiter().GetResult();
        }

        // A value type other than "0", "1" or "2" leaves items null, so nothing is synced.
        if (items == null) return;
        pageSize = 200;
        // Walks the list in slices of 200: with 450 items, pages 0, 1 and 2 take 200, 200 and 50
        // ids, and the empty page 3 ends the loop. Values absent from K3Cloud are never deleted
        // here.
        for (var page = 0; true; page++)
        {
            var itemIds = items.Skip(page * pageSize).Take(pageSize)
                .Select(u => u["FID"]?.ToString() ?? "").ToList();
            if (itemIds.Count == 0) break;
            // One query per slice loads the stored values; a match also needs the same
            // AuxPropTypeId, so an id stored under another type counts as new.
            var existsData = Rep.Context.Queryable<BdAuxProp>()
                .Where(u => itemIds.Contains(u.EsId) && u.AuxPropTypeId == localObject.Id)
                .ToList();
            foreach (var itemId in itemIds)
            {
                // Every id came from items, so First always finds one; if two items share an FID,
                // the first is used for both.
                var item = items.First(u => (u["FID"]?.ToString() ?? "") == itemId);
                var entity = existsData.FirstOrDefault(o => o.EsId == (itemId ?? ""));
                var number = item["FNumber"]?.ToString() ?? "";
                var name = item["FName"]?.ToString() ?? "";
                if (entity != null)
                {
                    // Existing rows are written only when number or name changed; their IsForbid
                    // is not refreshed.
                    if (entity.Number != number || entity.Name != name)
                    {
                        entity.Number = number;
                        entity.Name = name;
                        entity.EsNumber = number;
                        Rep.Context.Updateable(entity).ExecuteCommand();
                    }
                }
                else
                {
                    entity = new()
                    {
                        Id = YitIdHelper.NextId(),
                        Number = number,
                        Name = name,
                        IsForbid = (item["FForbidStatus"]?.ToString() ?? "") == "B",
                        EsNumber = number,
                        EsId = itemId,
                        AuxPropTypeId = localObject.Id
                    };
                    // New rows get a fresh YitIdHelper id and are inserted one command at a time.
                    Rep.Context.Insertable(entity).ExecuteCommand();
                }
            }
        }
    }
}
