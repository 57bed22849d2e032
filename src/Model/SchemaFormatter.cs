namespace Lanvirex.Application.Model;

public class SchemaFormatter
{
    public static SchemaFormatter 传统布尔显示是否 { get; set; }
    public static SchemaFormatter 传统日期 { get; set; }
    public static SchemaFormatter 传统日期时间 { get; set; }
    public static SchemaFormatter formatDate { get; set; }
    public static SchemaFormatter formatBoolean { get; set; }
    public static SchemaFormatter BoolToCheckIcon { get; set; }
    public static SchemaFormatter Date { get; set; }
    public static SchemaFormatter DateTime { get; set; }
    public static SchemaFormatter Yn { get; set; }
    public static SchemaFormatter date { get; set; }
    public static SchemaFormatter yesno { get; set; }
    public static SchemaFormatter Bool { get; set; }
    public static SchemaFormatter YesNoTag { get; set; }
    public static SchemaFormatter DateOnly { get; set; }
    public static SchemaFormatter BoolTag { get; set; }
    public static SchemaFormatter AsBoolean { get; set; }
    public static SchemaFormatter AsDate { get; set; }
    public static SchemaFormatter AsDateTime { get; set; }
    public static SchemaFormatter Boolean { get; set; }
    public static SchemaFormatter YesNo { get; set; }
    public static SchemaFormatter switchs { get; set; }
    public static SchemaFormatter DateTimeFormatter { get; set; }
    public static SchemaFormatter BoolFormatter { get; set; }
    public static SchemaFormatter DateFormatter { get; set; }
    public static SchemaFormatter TrimTime { get; set; }
    public static SchemaFormatter Forbid { get; set; }
    public static SchemaFormatter integer { get; set; }
    public static SchemaFormatter Switch { get; set; }
    public static SchemaFormatter IsOrNo { get; set; }
    public static SchemaFormatter time { get; set; }
    public static SchemaFormatter Int { get; set; }
}
