using System.Collections.Generic;
using Admin.NET.Core;

namespace Lanvirex.Application.Erp.Barcode.Dto;

/// <summary>
/// Erp 分页查询的通用输入参数
/// </summary>
public class ErpPageInput : BasePageInput
{
    /// <summary>
    /// 组合ID集
    /// </summary>
    public List<ErpComboId> ComboIds { get; set; } = [];
}
