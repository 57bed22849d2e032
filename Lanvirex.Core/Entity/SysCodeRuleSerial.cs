/*
 * Stores the last issued serial number for one code rule and one prefix text.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>编码规则流水号：每条规则、每个前缀（流水号前面生成的文本）各自计数</summary>
[SugarTable("Sys_CodeRuleSerial", "编码规则流水号")]
public class SysCodeRuleSerial
{
    /// <summary>
    /// Not an identity column, so the caller must assign Id before inserting.
    /// </summary>
    [SugarColumn(ColumnDescription = "主键Id", IsPrimaryKey = true, IsIdentity = false)]
    public long Id { get; set; }

    [SugarColumn(ColumnDescription = "编码规则Id")]
    public long CodeRuleId { get; set; }

    [SugarColumn(ColumnDescription = "流水号依据", Length = 256, IsNullable = true)]
    public string SerialKey { get; set; }

    [SugarColumn(ColumnDescription = "当前流水号")]
    public decimal SerialNo { get; set; }
}
