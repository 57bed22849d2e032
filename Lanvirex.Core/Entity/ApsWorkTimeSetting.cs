using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>工作时间设置</summary>
[SugarTable(null, "工作时间设置")]
public class ApsWorkTimeSetting : EntityTenant
{
}
