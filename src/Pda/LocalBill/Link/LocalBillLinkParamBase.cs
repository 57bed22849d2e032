using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.LocalBill.Link;

/// <summary>
/// LocalBillLink参数配置基类
/// </summary>
public class LocalBillLinkParamBase : ILocalBillLinkParam
{
    #region 基本配置

    /// <summary>
    /// 主键,用于匹配LinkParam参数配置
    /// </summary>
    public virtual string Key { get; set; }

    /// <summary>
    /// 转换匹配参数
    /// </summary>
    public virtual List<LocalBillLinkMapping> Mappings { get; set; }

    /// <summary>
    /// 字段计算参数
    /// </summary>
    public virtual List<LocalBillQtyCalcMapping> CalcMappings { get; set; }

    /// <summary>
    /// 列表框展示数值字段（本地单据TableName为空）
    /// </summary>
    public virtual List<LocalBillContentInfo> DetailContents { get; set; }

    /// <summary>
    /// 条码转换本地单据条码匹配
    /// </summary>
    public virtual List<LocalBillLinkBarcodeMapping> BarcodeMappings { get; set; }
    
    #endregion

    #region 源单筛选配置

    /// <summary>
    /// 源单筛选单据类型
    /// </summary>
    public virtual List<string> SourceBillTypes { get; set; } = new List<string>();

    /// <summary>
    /// 源单筛选单据主键
    /// </summary>
    public virtual List<string> SourceBillKeys { get; set; } = new List<string>();

    /// <summary>
    /// 源单过滤条件
    /// </summary>
    public virtual List<LocalBillFilter> Filters { get; set; } = new List<LocalBillFilter>();

    #endregion

    #region 自动提交配置

    /// <summary>
    /// 自动提交单据类型
    /// </summary>
    public virtual Type SubmitBillType { get; set; }

    /// <summary>
    /// 自动提交字段匹配
    /// </summary>
    public virtual List<LocalBillLinkMapping> SubmitMappings { get; set; }

    /// <summary>
    /// 自动提交时源单的Entry
    /// </summary>
    public virtual string SourceEntryName { get; set; }

    /// <summary>
    /// 自动提交时目标单的Entry
    /// </summary>
    public virtual string TargetEntryName { get; set; }

    /// <summary>
    /// 自动提交时条码的Entry
    /// </summary>
    public virtual string BarcodeEntryName { get; set; }

    #endregion
}
