using System.ComponentModel;

namespace Lanvirex.Core.Enum.Proj;

/// <summary>
/// 客户箱码解析规则的功能点（取值与名称由前端维护）
/// </summary>
public enum FunctionPoint
{
}

/// <summary>
/// 解析出的字段
/// </summary>
public enum FieldName
{
    [Description("客户物料编码")]
    CustomMaterialNumber = 0,
    [Description("数量")]
    Quantity = 1,
    [Description("助记码")]
    MnemonicCode = 2,
}

/// <summary>
/// 箱码来源: 单码 = 整个条码就是值；组合码 = 从条码中截取
/// </summary>
public enum BoxCodeSource
{
    [Description("单码")]
    SingleCode = 0,
    [Description("组合码")]
    CombinedCode = 1,
}

/// <summary>
/// 组合码的截取方式
/// </summary>
public enum ParseMethod
{
    [Description("分隔符")]
    Separator = 0,
    [Description("位数截取")]
    Position = 1,
}

/// <summary>
/// 数量单位
/// </summary>
public enum QuantityUnit
{
    [Description("PCS")]
    Pcs = 0,
    [Description("K")]
    K = 1,
}
