/*
 * Pulls employees from K3Cloud into BdEmployee, matching K3Cloud FNumber to the local EsNumber.
 * After the base mapping, OnLocalObjectMapped sets the forbid flag and links a system user whose
 * account equals the employee number. It then makes a second K3Cloud query on the BD_NEWSTAFF form
 * to fill the job number.
 */
using Furion.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

/// <summary>
/// 使用系统K3Cloud集成方式同步职员
/// </summary>
[Injection(Named = "K3Cloud:BdEmployee")]
public class K3CloudBdEmployeePullService : K3CloudBasePullService<BdEmployee, object>
{
    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="scopeFactory"></param>
    /// <param name="serviceProvider"></param>
    public K3CloudBdEmployeePullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    /// <inheritdoc />
    protected override ILanvirexService<BdEmployee> GetEntityService()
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
    protected override async System.Threading.Tasks.Task OnLocalObjectMapped(BdEmployee localObject, System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> esBillRows, bool isAdd)
    {
        await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);
        var esBillRow = esBillRows[0];
        // Only the first row is read, and only status "B" marks the employee forbidden.
        localObject.IsForbid = (esBillRow["FForbidStatus"]?.ToString() ?? "") == "B";
        // The number is turned into a string with + "", so a null FNumber searches for an empty
        // account.
        var user = await Rep.Change<Admin.NET.Core.SysUser>().AsQueryable()
                .Where(t => t.Account == esBillRow["FNumber"] + "")
                .FirstAsync()
            ;
        // When no user matches, BindUserId keeps whatever value it already had.
        if (user != null) localObject.BindUserId = user.Id;

        // This call blocks until K3Cloud answers and only matches enabled staff records (status
        // "A") with the same FNumber in organization "108".
        var staffs = K3CloudInterface.GetK3CloudClient().QueryBillData(new()
        {
            FormId = "BD_NEWSTAFF",
            FieldKeys = new()
            {
                "FStaffNumber", "FNumber"
            },
            Filters = new()
            {
                new("FNumber", QueryType.Equals, esBillRow["FNumber"]),
                new("FForbidStatus", QueryType.Equals, "A"),
                new("FUseOrgId.FNumber", QueryType.Equals, "108")
            }
        }).GetAwaiter().GetResult();
        // With several matches the first row's FStaffNumber is used; with none, JobNumber is left
        // unchanged, and a null staff number becomes an empty string.
        if (staffs.Count > 0)
        {
            localObject.JobNumber = staffs[0]["FStaffNumber"]?.ToString() ?? "";
        }
    }
}
