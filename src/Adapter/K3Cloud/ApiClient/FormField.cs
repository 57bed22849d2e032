namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient
{
    /// <summary>
    /// 字段信息
    /// </summary>
    public class FormField
    {
        /// <summary>
        /// 字段Key
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// 字段名称
        /// </summary>
        public MultiLangText[] Name { get; set; }
        /// <summary>
        /// 数据库字段名
        /// </summary>
        public string FieldName { get; set; }
        /// <summary>
        /// 属性名
        /// </summary>
        public string PropertyName { get; set; }
        /// <summary>
        /// 字段类型
        ///                                                    ,0-Undefined,1-Big_Int,2-Boolean,3-Data,4-DateTime,5-Decimal,6-Int,
        ///7-Long,8-Short,9-String,10-Text,11-Date,12-Time,13-Amount,14-Qty,15-Price,16-Enumerate,17-Attachment
        /// </summary>
        public int FieldType { get; set; }
        /// <summary>
        /// 字段所属单据体/头
        /// </summary> 
        public string EntityKey { get; set; }
        /// <summary>
        /// 字段所属表名
        /// </summary> 
        public string TableName { get; set; }
        /// <summary>
        /// 元数据控件类型（元素类型）
        /// </summary> 
        public FormElementType ElementType { get; set; }
        /// <summary>
        /// 该字段是否必填 BOS.MD新增字段
        /// </summary> 
        public bool MustInput { get; set; }
        /// <summary>
        /// 查找引用属性，弱类型字段值为  BaseDataField.LookUpObject.FormID
        /// </summary> 
        public string LookUpObjectFormId { get; set; }
        /// <summary>
        /// 查找引用属性，弱类型字段值为  BaseDataField.LookUpObject.Id
        /// </summary> 
        public string LookUpObjectID { get; set; }
        /// <summary>
        /// 枚举属性值等于  BaseDataField.EnumObject.Id
        /// </summary> 
        public string EnumObjectId { get; set; }
        /// <summary>
        /// Extended values of the field, each with a value, caption, order number and invalid flag.
        /// </summary>
        public FormFieldExtend[] Extends { get; set; }
        public string ControlFieldKey { get; set; }
        public object GroupFieldTableName { get; set; }
        public string RelatedBaseDataFlexGroupField { get; set; }
        public string RelatedBDFlexGroupLinkField { get; set; }
        public string RelatedBDFlexItemLinkField { get; set; }
        public FlexDisplayFormat FlexDisplayFormat { get; set; }
        /// <summary>
        /// The flex-field properties above are read only for flex fields and may be empty for
        /// others.
        /// </summary>
        public FormFlexField[] FlexFields { get; set; }
        /// <summary>
        /// Name is passed as non-null; a field described without a name hands null to
        /// GetDefaultValue.
        /// </summary>
        public override string ToString()
        {
            return $"Key: {Key}, Name: {MultiLangText.GetDefaultValue(Name!)}";
        }
    }

    /// <summary>
    /// 字段扩展属性
    /// </summary>
    public class FormFieldExtend
    {
        /// <summary>
        /// 值
        /// </summary>
        public string Value { get; set; }
        /// <summary>
        /// 说明
        /// </summary>
        public string Caption { get; set; }
        /// <summary>
        /// 排序号
        /// </summary>
        public int Seq { get; set; }
        /// <summary>
        /// 是否失效
        /// </summary>
        public bool Invalid { get; set; }
        /// <summary>
        /// Value and caption together identify one extended entry, e.g. one option of an
        /// enumeration.
        /// </summary>
        public override string ToString()
        {
            return $"Value: {Value}, Caption: {Caption}";
        }
    }
}
