namespace Lanvirex.Application.Pda.Barcode.Dto;

/// <summary>
/// 条码打印模板(报表模板的 Id, 名称, 功能点)
/// </summary>
public class PdaReportTemplate
{
    public long Id { get; set; }
    public string Name { get; set; }
    public string FuncKey { get; set; }
}
