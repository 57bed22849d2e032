/*
 * Defines engineering document groups stored flat and linked by Pid; Children is not mapped and is
 * filled in memory.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>工程资料组（树）；叶子组带模块和文件命名规则</summary>
[SugarTable(null, "工程资料组")]
public class EngDocumentGroup : EntityTenant
{
    public string Number { get; set; }
    public string Name { get; set; }
    public long Pid { get; set; }
    /// <summary>
    /// IsLeaf is stored rather than derived from Children, so it has to be updated whenever groups
    /// gain or lose children.
    /// </summary>
    public bool IsLeaf { get; set; }
    /// <summary>模块（EngDocumentGroupModule 的数值）</summary>
    public string Module { get; set; }
    /// <summary>命名规则：逗号分隔的 EngDocumentGroupRuleType 名称</summary>
    public string NameRule { get; set; }
    [SugarColumn(IsIgnore = true)]
    public List<EngDocumentGroup> Children { get; set; }
}
