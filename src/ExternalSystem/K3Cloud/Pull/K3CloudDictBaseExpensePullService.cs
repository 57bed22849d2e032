/*
 * Pulls K3Cloud records into the local dictionary with code DictExpense and display name 费用项目.
 * FNumber serves as both the query and the remote bill number field, and FAuditDate is the only
 * query time field. Unlike the contract-project service, it leaves FNumber unchanged after the
 * query.
 */
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Core.Entity;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

/// <summary>
/// K3Cloud【费用项目名称】拉取服务
/// </summary>
[Injection(Named = "K3Cloud:DictExpense")]
public class K3CloudDictBaseExpensePullService : K3CloudSysDictBasePullService
{
    public K3CloudDictBaseExpensePullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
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
        return new List<string> { "FAuditDate" };
    }

    /// <inheritdoc/>
    protected override (string dicCode,string dicName) GetDicCodeAndName()
    {
        return ("DictExpense", "费用项目");
    }
}
