using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 客户条码: 与条码同样的字段，存在自己的表中（按客户打印的条码）
/// </summary>
[SugarTable("Proj_CustomerBarcode", "客户条码")]
public class ProjCustomerBarcode : BarBarcode
{
}
