using SqlSugar;

namespace Lanvirex.Core.Entity.Pda;

/// <summary>
/// 手持终端本地单据设置: one row per model key (PdaLocalBillConfigService reads, saves and deletes by Key)
/// </summary>
[SugarTable(null, "手持终端本地单据设置")]
public class PdaLocalBillConfig
{
    [SugarColumn(IsPrimaryKey = true)]
    public string Key { get; set; }

    [SugarColumn(IsNullable = true, ColumnDataType = "text")]
    public string BillParams { get; set; }

    [SugarColumn(IsNullable = true, ColumnDataType = "text")]
    public string BillSchema { get; set; }

    [SugarColumn(IsNullable = true, ColumnDataType = "text")]
    public string LinkParam { get; set; }
}
