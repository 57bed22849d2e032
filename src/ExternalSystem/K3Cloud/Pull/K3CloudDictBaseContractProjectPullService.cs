/*
 * Pulls K3Cloud records into the local dictionary DictContractProject, keyed on FNumber, with
 * FCreateDate and FModifyDate as query time fields. After each query it rewrites every row's
 * FNumber to join the number with the use-organisation number and keeps the raw value in _FNumber.
 * As a result, one project number under two organisations yields two distinct keys.
 */
using Mapster;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Core.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

/// <summary>
/// K3Cloud【合同项目名称】拉取服务
/// </summary>
[Injection(Named = "K3Cloud:DictContractProject")]
public class K3CloudDictBaseContractProjectPullService : K3CloudSysDictBasePullService
{
    public K3CloudDictBaseContractProjectPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    /// <inheritdoc/>
    protected override string GetEsObjectBillNoField()
    {
        return "FNumber";
    }

    /// <inheritdoc/>
    protected override string GetQueryBillNoField(EsSyncPullSetting pullSetting)
    {
        return "FNumber";
    }

    /// <inheritdoc/>
    protected override List<string> GetQueryTimeFields(EsSyncPullSetting pullSetting)
    {
        return new List<string> { "FCreateDate", "FModifyDate" };
    }

    /// <inheritdoc/>
    protected override (string dicCode,string dicName) GetDicCodeAndName()
    {
        return ("DictContractProject", "合同项目名称");
    }

    // 重写AfterEsQuery
    protected override void AfterEsQuery(EsSyncPullSetting pullSetting, QueryBillParam queryBillParam, List<Dictionary<string, dynamic>> result)
    {
        base.AfterEsQuery(pullSetting, queryBillParam, result);

        foreach (Dictionary<string, dynamic> dict in result)
        {
            // The raw number is saved before it is overwritten. For example, FNumber P01 with
            // FUseOrgIdNumber 100 becomes P01-100, and _FNumber keeps P01. A null org number
            // leaves a trailing hyphen (P01-), and a row lacking either key throws.
            dict["_FNumber"] = dict["FNumber"];
            dict["FNumber"] = $"{dict["FNumber"]}-{dict["FUseOrgIdNumber"]}";
        }
    }
}
