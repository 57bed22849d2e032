/*
 * Pulls engineering BOMs from K3 Cloud with a custom query in which each row is one child entry of
 * a BOM. The query keeps only rows whose FDocumentStatus is "C", optionally narrowed by
 * approval-time bounds and by a list of numbers. Each row gets a combined key "_FComboNumber" that
 * joins the BOM number and the parent material number. That key is the remote key paired with the
 * local EsNumber. OnLocalObjectMapped fills the header, OnLocalDetailObjectMapped fills each child
 * line, and both pull materials and units that are missing locally.
 */
using System.Data;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

/// <summary>
/// 金蝶云产品BOM同步拉取服务类
/// </summary>
[Injection(Named = "K3Cloud:EngBom")]
public class K3CloudEngBomPullService : K3CloudBasePullService<EngBom, EngBomEntry>
{
    /// <summary>
    /// 构造函数参数注入
    /// </summary>
    /// <param name="scopeFactory"></param>
    /// <param name="serviceProvider"></param>
    public K3CloudEngBomPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    /// <inheritdoc />
    protected override async Task<EsSyncPullResult> OnEsQuery(EsSyncPullSetting pullSetting, DateTime? queryBeginTime = default, DateTime? queryEndTime = default, IList<string> queryBillNos = default)
    {
        // 获取金蝶客户端连接对象
        var client = K3CloudInterface.GetK3CloudClient();

        // 构造读取单据的参数
        var queryBillParam = new QueryBillParam
        {
            FormId = "ENG_BOM",

            FieldKeys = new List<string> {
              "FID AS FID"
              , "FTreeEntity_FEntryId AS FEntryID"
              , "FTreeEntity_FSeq AS FSeq"
              , "FNumber"
              , "FName"
              , "FForbidStatus"
              , "FUseOrgId.FNumber AS FUseOrgIdNumber"
              , "FMATERIALID.FNumber AS FMATERIALIDNumber"
              , "FUNITID.FNumber AS FUNITIDNumber"
              , "FMATERIALIDCHILD.FNumber AS FMATERIALIDCHILDNumber"
              , "FCHILDUNITID.FNumber AS FCHILDUNITIDNumber"
              , "FNUMERATOR"
              , "FDENOMINATOR"
            },
            Filters = new List<QueryFilter> {
                new QueryFilter("FDocumentStatus", QueryType.Equals, "C")
            },
            CustomFilter = (queryBillNos?.Count ?? 0) == 0 ? "" : "(" + string.Join(" OR ", queryBillNos.Select(u => $"FNumber='{u?.Replace("'", "''")}'")) + ")"
        };

        // 审核时间范围
        if (queryBeginTime != default)
        {
            // Each bound is added only when given, and both are inclusive. A call with neither
            // bound gives no time limit.
            queryBillParam.Filters.Add(new QueryFilter("FApproveDate", QueryType.GreaterThanOrEquals, queryBeginTime));
        }
        // Setting only an end time yields an open-started window up to and including that time.
        if (queryEndTime != default)
        {
            queryBillParam.Filters.Add(new QueryFilter("FApproveDate", QueryType.LessThanOrEquals, queryEndTime));
        }

        // 获取需要上传的对应的单据数据
        var result = await client.QueryBillData(queryBillParam);

        // The key combines BOM number and parent material. For example FNumber "BOM01" with
        // material "M100" gives "BOM01|M100", so one BOM number used for several materials yields
        // several distinct keys.
        foreach (var u in result)
        {
            // 用于索引的单据编号（组合BOM编码和物料编码）
            u["_FComboNumber"] = $"{u["FNumber"]}|{u["FMATERIALIDNumber"]}";
        }

        return new EsSyncPullResult
        {
            BizKey = pullSetting.EsBizKey,
            Param = queryBillParam.ToJson(),
            Result = result,
        };
    }

    /// <inheritdoc />
    protected override Task<EngBomEntry> GetExistLocalDetailObject(IList<EngBomEntry> localDetailObjects, Dictionary<string, object> esBillRow)
    {
        // Child lines are matched on their remote entry id as a string. A null FEntryID matches
        // only a local line whose EsEntryId is "".
        return Task.FromResult(localDetailObjects.FirstOrDefault(u => u.EsEntryId == (esBillRow["FEntryID"]?.ToString() ?? "")));
    }

    protected override string GetEsObjectBillNoField()
    {
        // Keys rows by the combined number built in OnEsQuery. This must agree with the EsNumber
        // set in OnLocalObjectMapped so that pulled rows find their local BOM.
        return "_FComboNumber";
    }

    protected override string GetLocalObjectBillNoField()
    {
        return "EsNumber";
    }

    /// <inheritdoc/>
    protected override async Task OnLocalDetailObjectMapped(EngBomEntry localDetailObject, Dictionary<string, object> esBillRow)
    {
        await base.OnLocalDetailObjectMapped(localDetailObject, esBillRow);

        // 行序
        localDetailObject.Seq = Convert.ToInt32(esBillRow["FSeq"]);

        // 外部系统单据分录ID
        localDetailObject.EsEntryId = esBillRow["FEntryID"]?.ToString() ?? "";

        // 子项物料
        var childMaterial = await GetLocalObjectOrPull<BdMaterial>(EsType, "BdMaterial", esBillRow["FMATERIALIDCHILDNumber"]?.ToString() ?? "");
        if (childMaterial != default)
        {
            // Copies the child material's property along with its id. Both stay unset when the
            // lookup finds nothing.
            localDetailObject.ChildMaterialId = childMaterial.Id;
            localDetailObject.ChildMaterialProp = childMaterial.MaterialProp;
        }

        // 子项单位
        var childUnit = await GetLocalObjectOrPull<BdUnit>(EsType, "BdUnit", esBillRow["FCHILDUNITIDNumber"]?.ToString() ?? "");
        // After this, Qty is set to FNUMERATOR divided by FDENOMINATOR. For example 3 over 2 gives
        // 1.5, and a zero or null denominator makes the decimal division throw
        // DivideByZeroException.
        if (childUnit != default) localDetailObject.ChildUnitId = childUnit.Id;

        // 子项数量
        localDetailObject.Qty = Convert.ToDecimal(esBillRow["FNUMERATOR"]) / Convert.ToDecimal(esBillRow["FDENOMINATOR"]);
    }

    /// <inheritdoc/>
    protected override async Task OnLocalObjectMapped(EngBom localObject, List<Dictionary<string, object>> esBillRows, bool isAdd)
    {
        // Header values are read from the first row only, because every entry row of one BOM
        // carries the same header fields.
        await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);

        // 金蝶单据数据
        var esBillRow = esBillRows[0];

        // 基本信息
        localObject.Number = esBillRow["FNumber"]?.ToString() ?? "";
        // Number holds the plain BOM number, while EsNumber below holds the combined key, so
        // several local BOMs can share a Number.
        localObject.Name = esBillRow["FName"]?.ToString() ?? "";

        // 禁用状态
        localObject.IsForbid = (esBillRow["FForbidStatus"]?.ToString() ?? "") == "B";

        // 外部系统单号
        localObject.EsNumber = esBillRow["_FComboNumber"]?.ToString() ?? "";

        // 外部系统ID
        localObject.EsId = esBillRow["FID"]?.ToString() ?? "";

        // 物料
        var material = await GetLocalObjectOrPull<BdMaterial>(EsType, "BdMaterial", esBillRow["FMATERIALIDNumber"]?.ToString() ?? "");
        // MaterialProp is copied from the pulled material so the BOM carries the parent's property
        // without another lookup.
        if (material != default)
        {
            localObject.MaterialId = material.Id;
            localObject.MaterialProp = material.MaterialProp;
        }

        // 单位
        var unit = await GetLocalObjectOrPull<BdUnit>(EsType, "BdUnit", esBillRow["FUNITIDNumber"]?.ToString() ?? "");
        // UnitId is left untouched when the unit cannot be found or pulled.
        if (unit != default) localObject.UnitId = unit.Id;
    }

    protected override string GetQueryBillNoField(EsSyncPullSetting pullSetting)
    {
        return "FNumber";
    }

    protected override List<string> GetQueryTimeFields(EsSyncPullSetting pullSetting)
    {
        return new List<string> { "FAPPROVEDATE" };
    }

    protected override ILanvirexService<EngBom> GetEntityService()
    {
        return default;
    }
}
