using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>检验物料类别</summary>
[SugarTable(null, "检验物料类别")]
public class BdInspectMaterialCategory : EsBdEntityBase
{
}
