/*
 * List column display formats, each with a Description equal to its own member name, so the text
 * and the name can stand for each other. Values run from 0 to 31 in declaration order with no
 * aliases. Case variants such as YesNo (18) and yesno (28) are separate values.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>
/// 列表列的显示格式
/// </summary>
public enum SchemaFormatter
{
    [Description("Date")]
    Date,
    [Description("DateTime")]
    DateTime,
    [Description("Bool")]
    Bool,
    [Description("Forbid")]
    Forbid,
    [Description("AsBoolean")]
    AsBoolean,
    [Description("AsDate")]
    AsDate,
    [Description("AsDateTime")]
    AsDateTime,
    [Description("BoolFormatter")]
    BoolFormatter,
    [Description("BoolTag")]
    BoolTag,
    [Description("BoolToCheckIcon")]
    BoolToCheckIcon,
    [Description("Boolean")]
    Boolean,
    [Description("DateFormatter")]
    DateFormatter,
    [Description("DateOnly")]
    DateOnly,
    [Description("DateTimeFormatter")]
    DateTimeFormatter,
    [Description("Int")]
    Int,
    [Description("IsOrNo")]
    IsOrNo,
    [Description("Switch")]
    Switch,
    [Description("TrimTime")]
    TrimTime,
    [Description("YesNo")]
    YesNo,
    [Description("YesNoTag")]
    YesNoTag,
    [Description("Yn")]
    Yn,
    /// <summary>
    /// date is 21 and is separate from Date at 0; the lower-case block starts here.
    /// </summary>
    [Description("date")]
    date,
    [Description("formatBoolean")]
    formatBoolean,
    [Description("formatDate")]
    formatDate,
    [Description("integer")]
    integer,
    [Description("switchs")]
    switchs,
    [Description("time")]
    time,
    [Description("yesOrNo")]
    yesOrNo,
    [Description("yesno")]
    yesno,
    /// <summary>
    /// The three Chinese-named formats take the last values, 29 to 31.
    /// </summary>
    [Description("传统布尔显示是否")]
    传统布尔显示是否,
    [Description("传统日期")]
    传统日期,
    [Description("传统日期时间")]
    传统日期时间,
}
