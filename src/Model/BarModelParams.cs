using Lanvirex.Core.Converter;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Model;

/// <summary>
/// 模型连接的数据包参数
/// </summary>
public class BarModelParams
{
    /// <summary>
    /// 单据物料编码字段名称
    /// </summary>
    [JsonConverter(typeof(CamelCaseValueConverter))]
    public string BillDataMaterialNumberFieldName { get; set; }

    /// <summary>
    /// 单据数据的类型
    /// </summary>
    public string BillTypeofIReportData { get; set; }

    /// <summary>
    /// 单据数据的数量字段
    /// </summary>
    [JsonConverter(typeof(CamelCaseValueConverter))]
    public string BillDataQtyFieldName { get; set; }

    /// <summary>
    /// 是否严格控制生成数量
    /// </summary>
    public bool IsStrictControlMadeQty { get; set; }

    /// <summary>
    /// 显示在条码标签上的数量字段名
    /// </summary>
    public string PerBarcodeQtyFieldName { get; set; }

    /// <summary>
    /// 默认每个条码数量
    /// </summary>
    public decimal DefaultPerBarcodeQty { get; set; }

    /// <summary>
    /// 默认条码类型
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public BarcodeType DefaultBarcodeType { get; set; }

    /// <summary>
    /// 云ERP组织编码字段名称
    /// 用于指定单据数据中代表云ERP组织编码的字段名
    /// </summary>
    public string CloudOrgNumberFieldName { get; set; }
}
