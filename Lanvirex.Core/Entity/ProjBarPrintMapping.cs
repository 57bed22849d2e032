/*
 * Adds only a nullable printer name of up to 128 characters to the base entity's fields, giving a
 * device code its printer.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 条码打印映射：设备编码（Number）对应的打印机
/// </summary>
[SugarTable("Proj_BarPrintMapping", "条码打印映射")]
public class ProjBarPrintMapping : BdEntityBase
{
    [SugarColumn(ColumnDescription = "打印机名称", Length = 128, IsNullable = true)]
    public string PrintName { get; set; }
}
