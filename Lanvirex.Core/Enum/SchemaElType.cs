/*
 * Barcode edit column control kinds, each with a Description spelled exactly like the member.
 * Members that differ only in case, such as ElDate, Date and date, are distinct values from 0 to
 * 16.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>
/// 条码编辑列的控件类型
/// </summary>
public enum SchemaElType
{
    [Description("ElInput")]
    ElInput,
    [Description("ElSelect")]
    ElSelect,
    [Description("ElInputNumber")]
    ElInputNumber,
    [Description("ElDate")]
    ElDate,
    [Description("Date")]
    Date,
    [Description("DatePicker")]
    DatePicker,
    [Description("DateTime")]
    DateTime,
    [Description("Datepicker")]
    Datepicker,
    [Description("ElDatePicker")]
    ElDatePicker,
    [Description("Input")]
    Input,
    [Description("InputNumber")]
    InputNumber,
    [Description("Select")]
    Select,
    /// <summary>
    /// The lower-case members begin here at value 12 and are separate from their capitalised
    /// counterparts.
    /// </summary>
    [Description("date")]
    date,
    [Description("input")]
    input,
    [Description("inputNumber")]
    inputNumber,
    [Description("number")]
    number,
    [Description("select")]
    select,
}
