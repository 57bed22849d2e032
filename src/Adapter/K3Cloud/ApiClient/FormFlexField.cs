namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient;

/// <summary>
/// 表单字段信息
/// </summary>
public class FormFlexField
{
    /// <summary>
    /// 字段标识
    /// </summary>
    public string Key { get; set; }

    /// <summary>
    /// 字段标识
    /// </summary>
    public string FieldName { get; set; }

    /// <summary>
    /// 属性名称
    /// </summary>
    public string PropertyName { get; set; }

    /// <summary>
    /// 字段类型
    /// </summary>
    public int FieldType { get; set; }

    /// <summary>
    /// 控件类型
    /// </summary>
    public FormElementType ElementType { get; set; }

    /// <summary>
    /// 字段必填
    /// </summary>
    public bool MustInput { get; set; }

    /// <summary>
    /// 基础资料表单标识
    /// </summary>
    public string LookUpObjectFormId { get; set; }

    /// <summary>
    /// 名称
    /// </summary>
    public MultiLangText[] Name { get; set; }

    /// <summary>
    /// 描述
    /// </summary>
    public override string ToString()
    {
        // Name may be null or empty; GetDefaultValue returns "" for an empty array, so only a
        // missing array can make this throw.
        return $"Key: {Key} Name: {MultiLangText.GetDefaultValue(Name)}";
    }
}
