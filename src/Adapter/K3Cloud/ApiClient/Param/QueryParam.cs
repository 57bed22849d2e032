using Lanvirex.Application.Adapter.K3Cloud.ApiClient;
using Lanvirex.Application.Adapter.K3Cloud.ApiClient.Convertor;
using Newtonsoft.Json;
using System.Collections.Generic;


namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient.Param;

/// <summary>
/// 查询获取单据数据请求实体
/// </summary>
public class QueryParam : BaseParam
{
    /// <summary>
    /// 查询的动态表单ID 必录 表单ID
    /// </summary>
    public string FormId { get; set; }

    /// <summary>
    /// 查询字段Key集合 字段Key集合 返回的集合,如:"FBillNo, FApproveFlag"
    /// </summary>
    [JsonConverter(typeof(ListToSeparatorConverter))]
    public List<string> FieldKeys { get; set; } = new();

    /// <summary>
    /// 过滤条件 格式如:"FDate>='2012-07-10' and FDeliveryOrgID=100002",如果字符串为空或者长度为0表示查询所有单据
    /// </summary>
    public string FilterString { get; set; }

    /// <summary>
    /// 排序字段 需要排序的字符串（格式：”FIELDNAME ASC|DESC,FIELD2 ASC|DESC”），不按主键排序
    /// </summary>
    [JsonConverter(typeof(ListToSeparatorConverter))]
    public List<string> OrderString { get; set; } = new();

    /// <summary>
    /// 查询的记录数 TopRowCount非0时, 返回指定数目的记录数. TopRowCount非0,TopRowCount优先级大于Limit;
    /// </summary>
    public int TopRowCount { get; set; }

    /// <summary>
    /// 数据记录起始行号（用于分页查询，从0开始） 由序时簿使用
    /// </summary>
    public int StartRow { get; set; }

    /// <summary>
    /// 数据记录终止行号(用于分页查询）注意,分页时Limit一定要大于0 例如：数据记录起始行为0，数据记录终止行为200，则可取数范围仅为200行。（分页查询效果：0-200，201-400，...）
    /// </summary>
    public int Limit { get; set; }
}
