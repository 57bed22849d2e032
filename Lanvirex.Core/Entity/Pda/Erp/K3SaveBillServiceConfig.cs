/*
 * Stores the URL that local bills are submitted to when they are saved through the middle-platform
 * web service.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity.Pda.Erp;

/// <summary>
/// 中台保存单据服务的设置(本地单据 Webservice 保存方式)
/// </summary>
[SugarTable(null, "中台保存单据服务设置")]
public class K3SaveBillServiceConfig : EntityBase
{
    [SugarColumn(IsNullable = true)]
    public string SubmitUrl { get; set; }
}
