using Magicodes.ExporterAndImporter.Core;

namespace Lanvirex.Application;

/// <summary>
/// 生产返还条码产成品查询输出参数
/// </summary>
public class ProduceMaterialOutput
{
    /// <summary>
    /// 外箱箱号
    /// </summary>
    [ExporterHeader(DisplayName = "外箱箱码")]
    public string PackageNo { get; set; }

    /// <summary>
    /// 子项物料代码
    /// </summary>
    [ExporterHeader(DisplayName = "子项物料代码")]
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 子项物料名称
    /// </summary>
    [ExporterHeader(DisplayName = "子项物料名称")]
    public string MaterialName { get; set; }

    /// <summary>
    /// 子项物料批号
    /// </summary>
    [ExporterHeader(DisplayName = "子项物料批号")]
    public string BatchNo { get; set; }

    /// <summary>
    /// 子项物料条码
    /// </summary>
    [ExporterHeader(DisplayName = "子项物料条码")]
    public string Barcode { get; set; }

    /// <summary>
    /// 工单单号
    /// </summary>
    [ExporterHeader(DisplayName = "产品工单号")]
    public string MoBillNo { get; set; }

    /// <summary>
    /// 子项物料入库时间
    /// </summary>
    [ExporterHeader(DisplayName = "子项物料入库时间")]
    public string InDate { get; set; }

    /// <summary>
    /// 子项物料入库人员
    /// </summary>
    [ExporterHeader(DisplayName = "子项物料入库人员")]
    public string InUser { get; set; }

    /// <summary>
    ///  子项物料出库时间
    /// </summary>
    [ExporterHeader(DisplayName = "子项物料出库时间")]
    public string OutDate { get; set; }

    /// <summary>
    ///  子项物料出库人员
    /// </summary>
    [ExporterHeader(DisplayName = "子项物料出库人员")]
    public string OutUser { get; set; }

    /// <summary>
    /// 产品代码
    /// </summary>
    [ExporterHeader(DisplayName = "产品物料代码")]
    public string ProduceMaterialNumber { get; set; }

    /// <summary>
    /// 产品名称
    /// </summary>
    [ExporterHeader(DisplayName = "产品物料名称")]
    public string ProduceMaterialName { get; set; }

    /// <summary>
    /// 产品批号
    /// </summary>
    [ExporterHeader(DisplayName = "产品物料批号")]
    public string ProduceBatchNo { get; set; }
}

/// <summary>
/// 原材料条码产成品查询输出参数
/// </summary>
public class RawMaterialOutput
{
    /// <summary>
    /// 外箱箱号
    /// </summary>
    [ExporterHeader(DisplayName = "外箱箱码")]
    public string PackageNo { get; set; }

    /// <summary>
    /// 产品代码
    /// </summary>
    [ExporterHeader(DisplayName = "产品物料代码")]
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 产品名称
    /// </summary>
    [ExporterHeader(DisplayName = "产品物料名称")]
    public string MaterialName { get; set; }

    /// <summary>
    /// 产品批号
    /// </summary>
    [ExporterHeader(DisplayName = "产品物料批号")]
    public string BatchNo { get; set; }

    /// <summary>
    /// 产品条码
    /// </summary>
    [ExporterHeader(DisplayName = "产品条码")]
    public string Barcode { get; set; }

    /// <summary>
    /// 工单单号
    /// </summary>
    [ExporterHeader(DisplayName = "产品工单号")]
    public string MoBillNo { get; set; }

    /// <summary>
    /// 产品入库时间
    /// </summary>
    [ExporterHeader(DisplayName = "产品入库时间")]
    public string InDate { get; set; }

    /// <summary>
    /// 入库人员
    /// </summary>
    [ExporterHeader(DisplayName = "入库人员")]
    public string InUser { get; set; }

    /// <summary>
    ///  产品出库时间
    /// </summary>
    [ExporterHeader(DisplayName = "产品出库时间")]
    public string OutDate { get; set; }

    /// <summary>
    ///  出库人员
    /// </summary>
    [ExporterHeader(DisplayName = "出库人员")]
    public string OutUser { get; set; }

    /// <summary>
    /// 子项物料代码
    /// </summary>
    [ExporterHeader(DisplayName = "子项物料代码")]
    public string RawMaterialNumber { get; set; }

    /// <summary>
    /// 子项物料名称
    /// </summary>
    [ExporterHeader(DisplayName = "子项物料名称")]
    public string RawMaterialName { get; set; }

    /// <summary>
    /// 子项物料批号
    /// </summary>
    [ExporterHeader(DisplayName = "子项物料批号")]
    public string RawBatchNo { get; set; }
}
