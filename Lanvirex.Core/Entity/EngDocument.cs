/*
 * Represents an uploaded engineering file linked to a stored file and a document group, and
 * optionally to a material, an operation and a version, with an approval status and approver.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>工程资料：上传的文件，按资料组的命名规则从文件名解析出物料、工序和版本</summary>
[SugarTable(null, "工程资料")]
public class EngDocument : EntityTenant
{
    public string FileName { get; set; }
    /// <summary>
    /// These ignored properties are computed through navigations, so they return null unless File,
    /// Material or Oper was included in the query.
    /// </summary>
    [SugarColumn(IsIgnore = true)]
    public string FileSuffix => File?.Suffix;
    public long FileId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(FileId))]
    public SysFile File { get; set; }
    /// <summary>
    /// The group id has no navigation here, so the group has to be looked up separately.
    /// </summary>
    public long DocumentGroupId { get; set; }
    public long? MaterialId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }
    [SugarColumn(IsIgnore = true)]
    public string MaterialNumber => Material?.Number;
    [SugarColumn(IsIgnore = true)]
    public string MaterialName => Material?.Name;
    public long? OperId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(OperId))]
    public EngOper Oper { get; set; }
    [SugarColumn(IsIgnore = true)]
    public string OperNumber => Oper?.Number;
    [SugarColumn(IsIgnore = true)]
    public string OperName => Oper?.Name;
    /// <summary>
    /// Nullable decimal, so a document without a version stays null, and fractional versions such
    /// as 1.1 fit.
    /// </summary>
    public decimal? Version { get; set; }
    public EngDocumentStatus Status { get; set; }
    public long? ApproveUserId { get; set; }
    public string ApproveUserName { get; set; }
    public DateTime? ApproveTime { get; set; }
}
