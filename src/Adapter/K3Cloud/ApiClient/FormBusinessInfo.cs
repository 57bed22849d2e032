namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient
{
    /// <summary>
    /// 业务对象信息
    /// </summary>
    public class FormBusinessInfo
    {
        /// <summary>
        /// Id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public MultiLangText[] Name { get; set; }
        /// <summary>
        /// 分录
        /// </summary>
        public FormEntry[] Entrys { get; set; }
        /// <summary>
        /// 操作
        /// </summary>
        public FormOperation[] Operations { get; set; }
        /// <summary>
        /// 表单主键名称
        /// </summary>
        public object MasterPKFieldName { get; set; }
        /// <summary>
        /// 主键字段名称
        /// </summary>
        public string PkFieldName { get; set; }
        /// <summary>
        /// 主健字段类型
        /// </summary>
        public string PkFieldType { get; set; }
        /// <summary>
        /// LinkSet
        /// </summary>
        public FormLinkSet LinkSet { get; set; }
        /// <summary>
        /// Name may be null when the metadata omits it; GetDefaultValue then receives null.
        /// </summary>
        public override string ToString()
        {
            return $"Id: {Id}, Name: {MultiLangText.GetDefaultValue(Name!)}, PkFieldName: {PkFieldName}";
        }
    }
}
