/*
 * Search bar input control kinds. Each Description is a lower-case control name, and several
 * members share one name: Input, INPUT and input all carry input while holding values 0, 10 and
 * 18.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>
/// 搜索栏字段的输入控件
/// </summary>
public enum SchemaInputType
{
    [Description("input")]
    Input,
    [Description("select")]
    Select,
    [Description("date")]
    Date,
    [Description("datetime")]
    DateTime,
    [Description("daterange")]
    DateRange,
    [Description("text")]
    Text,
    /// <summary>
    /// DATERANGE (6) and daterange (17) share the daterange control with DateRange (4).
    /// </summary>
    [Description("daterange")]
    DATERANGE,
    [Description("dateinput")]
    DateInput,
    [Description("datetimerange")]
    DateTimeRange,
    [Description("datetimerange")]
    Datetimerange,
    [Description("input")]
    INPUT,
    [Description("options")]
    Options,
    [Description("select")]
    SELECT,
    [Description("selectradio")]
    SelectRadio,
    [Description("selector")]
    Selector,
    [Description("checkbox")]
    checkbox,
    [Description("date")]
    date,
    [Description("daterange")]
    daterange,
    [Description("input")]
    input,
    [Description("select")]
    select,
    [Description("text")]
    text,
}
