using Admin.NET.Core;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Prd;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Mvc;

namespace Lanvirex.Application;

/// <summary>
/// 按线配件核对输入参数
/// </summary>
public class PrdPartsVerificationInput : BasePageInput
{
    /// <summary>
    /// 条件 是否核验
    /// </summary>
    public bool? IsVerified { get; set; }

    /// <summary>
    /// 物料编码
    /// </summary>
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }

    /// <summary>
    /// 产品编码
    /// </summary>
    public string ProductNumber { get; set; }

    /// <summary>
    /// 产品名称
    /// </summary>
    public string ProductName { get; set; }

    /// <summary>
    /// 产品规格
    /// </summary>
    public string ProductSpecification { get; set; }
}
