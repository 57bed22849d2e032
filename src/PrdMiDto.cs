using Admin.NET.Core;
using Lanvirex.Core.Enum;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application;

/// <summary>
/// 领料单
/// </summary>
public class PrdMiBaseInput : BasePageInput
{
    /// <summary>
    /// 单据编号
    /// </summary>
    public string? BillNo { get; set; }

    /// <summary>
    /// 开始时间
    /// </summary>
    public DateTime? DateBegin { get; set; }

    /// <summary>
    /// 结束时间
    /// </summary>
    public DateTime? DateEnd { get; set; }

    /// <summary>
    /// 状态
    /// </summary>
    public DocumentStatus? DocumentStatus { get; set; }

    /// <summary>
    /// 物料编码
    /// </summary>
    public string? MaterialNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string? MaterialName { get; set; }

    /// <summary>
    /// 生产部门编码
    /// </summary>
    public string? PrdDepartmentNumber { get; set; }

    /// <summary>
    /// 生产部门名称
    /// </summary>
    public string? PrdDepartmentName { get; set; }

    /// <summary>
    /// 批号
    /// </summary>
    public string? BatchNo { get; set; }

    /// <summary>
    /// 订单编号
    /// </summary>
    public string? OrderBillNo { get; set; }

    /// <summary>
    /// ERP生产订单编号
    /// </summary>
    public string? EsBillNo { get; set; }
}

/// <summary>
/// 领料单-分页查询输入参数
/// </summary>
public class PrdMiInput : PrdMiBaseInput
{
    /// <summary>
    /// 状态列表
    /// </summary>
    public DocumentStatus[]? FilterStatus { get; set; }
}

/// <summary>
/// 领料单-分页查询输入参数
/// </summary>
public class PrdMiDetailInput : PrdMiBaseInput
{
    /// <summary>
    /// 工序编码
    /// </summary>
    public string? OperNumber { get; set; }

    /// <summary>
    /// 工序名称
    /// </summary>
    public string? OperName { get; set; }

    /// <summary>
    /// 是否全部配送
    /// </summary>
    public bool? IsAllDispatch { get; set; }

    /// <summary>
    /// 工作中心名称
    /// </summary>
    public string? FWorkCenterName { get; set; }

    /// <summary>
    /// 指令单编号
    /// </summary>
    public string? BuildTranCode { get; set; }
}

/// <summary>
/// 生产领料单拆单参数
/// </summary>
public class PrdMiSplitInput
{
    /// <summary>
    /// 生产领料单Id
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 工艺路线主表Id
    /// </summary>
    public long? RouteId { get; set; }

    /// <summary>
    /// 按行拆分时的制令单号
    /// </summary>
    public string BillNo { get; set; }

    /// <summary>
    /// 按行拆分时移到新单的行数
    /// </summary>
    public int SplitQty { get; set; }
}

/// <summary>
/// 更新BOM输入参数
/// </summary>
public class PrdUpdateBomInput
{
    /// <summary>
    /// Bill numbers of the production material lists whose bills of materials are to be updated.
    /// </summary>
    public List<string> PPBomBillNo { get; set; }

    /// <summary>
    /// Order numbers whose bills of materials are to be updated. Neither list is checked for null
    /// or empty here.
    /// </summary>
    public List<string> OrderBillNo { get; set; }
}
