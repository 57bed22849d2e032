/*
 * Maps each edit field type to a front-end control name through its Description, and several
 * members share one control name. Values run 0 to 20 in declaration order, so inserting a member
 * renumbers every later one.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>
/// 编辑表单字段的输入控件（Description 为前端控件名）
/// </summary>
public enum SchemaEditInputType
{
    [Description("input")]
    Input,
    [Description("lookup")]
    Lookup,
    [Description("select")]
    Select,
    [Description("number")]
    Number,
    [Description("textarea")]
    Text,
    [Description("date")]
    Date,
    [Description("switch")]
    Switch,
    /// <summary>
    /// BigDecimal (7) shares the number control with Number (3) and Double (13).
    /// </summary>
    [Description("number")]
    BigDecimal,
    [Description("checkbox")]
    Checkbox,
    [Description("date")]
    DatePicker,
    [Description("datetime")]
    DateTimePicker,
    [Description("number")]
    Double,
    [Description("select")]
    Enum,
    [Description("lookup")]
    ForeignKeyLookup,
    [Description("integer")]
    Integer,
    [Description("select")]
    OptionEnum,
    [Description("select")]
    Options,
    [Description("radio")]
    Radio,
    [Description("select")]
    dropdown,
    [Description("input")]
    输入框,
}
