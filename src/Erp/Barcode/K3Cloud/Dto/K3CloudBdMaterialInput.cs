using Lanvirex.Application.Erp.Barcode.Dto;

namespace Lanvirex.Application.Erp.Barcode.K3Cloud.Dto;

/// <summary>
/// 物料查询所需的条件、搜索等Dto
/// </summary>
public class K3CloudBdMaterialInput : ErpPageInput
{
    /// <summary>
    /// 物料编码
    /// </summary>
    public string MaterialIdNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialIdName { get; set; }

    /// <summary>
    /// 规格型号
    /// </summary>
    public string MaterialIdSpecification { get; set; }
}
