using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 外部系统仓库（演示模型用）
/// </summary>
[SugarTable("Bd_Stock", "外部系统仓库")]
public class BdStock : EsBdEntityBase
{
}
