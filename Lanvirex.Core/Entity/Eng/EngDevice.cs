using SqlSugar;
using Lanvirex.Core.Entity;

namespace Lanvirex.Core.Entity.Eng;

/// <summary>设备档案</summary>
[SugarTable(null, "设备档案")]
public class EngDevice : BdEntityBase
{
}
