namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient
{
    /// <summary>
    /// 单据或子单据分录信息
    /// </summary>
    public class FormEntry
    {
        /// <summary>
        /// Id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Key
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public MultiLangText[] Name { get; set; }
        /// <summary>
        /// 表名
        /// </summary>
        public string TableName { get; set; }
        /// <summary>
        /// 父对象Key
        /// </summary>
        public string ParentKey { get; set; }
        /// <summary>
        /// 分录名称(对于列表单据本属性为空)
        /// </summary>
        public string EntryName { get; set; }
        /// <summary>
        /// 分录主健属性名称
        /// </summary>
        public string EntryPkFieldName { get; set; }
        /// <summary>
        /// Type of the entry primary key, mirroring PkFieldType on the form.
        /// </summary>
        public string PkFieldType { get; set; }
        /// <summary>
        /// 分录字段(数据实体属性名)
        /// </summary>
        public FormField[] Fields { get; set; }
        /// <summary>
        /// 实体类型
        /// Brower-浏览型
        /// Bill-单据头
        /// Entity-单据体
        /// DynamicBase-动态基础类
        /// </summary>
        public string EntityType { get; set; }
        /// <summary>
        /// 分录序号字段key
        /// </summary>
        public string SeqFieldKey { get; set; }
        /// <summary>
        /// Shows just enough to identify the entry when debugging metadata.
        /// </summary>
        public override string ToString()
        {
            return $"Key: {Key}, Name: {MultiLangText.GetDefaultValue(Name!)}, EntityType: {EntityType}, EntryPkFieldName: {EntryPkFieldName}";
        }
    }
}
