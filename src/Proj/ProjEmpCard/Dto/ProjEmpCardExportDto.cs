/*
 * Maps one employee work-permit row for Excel import and export. The export writes a sheet named
 * by ExcelExporter, with every column auto-fitted. Most properties carry the same Chinese header
 * on both attributes, so an exported file's headers match what the import expects.
 */
using Magicodes.ExporterAndImporter.Core;
using Magicodes.ExporterAndImporter.Excel;

namespace Lanvirex.Application.Proj.ProjEmpCard.Dto;

[ExcelExporter(Name = "员工上岗证", AutoFitAllColumn = true)]
public class ProjEmpCardExportDto
{
    /// <summary>
    /// Only the employee number header is styled, in bold at 12 points.
    /// </summary>
    [ImporterHeader(Name = "员工工号")]
    [ExporterHeader(DisplayName = "员工工号", IsBold = true, FontSize = 12)]
    public string EmployeeNo { get; set; }

    [ImporterHeader(Name = "姓名")]
    [ExporterHeader(DisplayName = "姓名")]
    public string Name { get; set; }

    [ImporterHeader(Name = "部门")]
    [ExporterHeader(DisplayName = "部门")]
    public string Department { get; set; }

    [ImporterHeader(Name = "从业岗位")]
    [ExporterHeader(DisplayName = "从业岗位")]

    public string Position { get; set; }

    [ImporterHeader(Name = "发证单位")]
    [ExporterHeader(DisplayName = "发证单位")]

    public string IssuedBy { get; set; }

    /// <summary>
    /// Both validity dates are non-nullable and are exported as yyyy-MM-dd, which drops the time of
    /// day.
    /// </summary>
    [ImporterHeader(Name = "有效期限开始")]
    [ExporterHeader(DisplayName = "有效期限开始", Format = "yyyy-MM-dd")]
    public DateTime ExpiryDateBegin { get; set; }

    [ImporterHeader(Name = "有效期限结束")]
    [ExporterHeader(DisplayName = "有效期限结束", Format = "yyyy-MM-dd")]
    public DateTime ExpiryDateEnd { get; set; }

    [ImporterHeader(Name = "显示料号")]
    [ExporterHeader(DisplayName = "显示料号")]
    public string DisplayPartNumber { get; set; }

    [ImporterHeader(Name = "物料编码")]
    [ExporterHeader(DisplayName = "物料编码")]
    public string MaterialNumbers{ get; set; }

    /// <summary>
    /// Material names are export-only: the import ignores this column.
    /// </summary>
    [ImporterHeader(IsIgnore = true)]
    [ExporterHeader(DisplayName = "物料名称")]
    public string MaterialNames{ get; set; }

    /// <summary>
    /// BindJson is left out of both import and export.
    /// </summary>
    [ImporterHeader(IsIgnore = true)]
    [ExporterHeader(IsIgnore = true)]
    public string BindJson { get; set; }

    [ImporterHeader(Name = "不合格料号")]
    [ExporterHeader(DisplayName = "不合格料号")]
    public string NoPassPartNumber{ get; set; }
}
