using Admin.NET.Core;
using Magicodes.ExporterAndImporter.Core;

namespace Lanvirex.Application;

/// <summary>
/// One row of the re-inspection list, also used for spreadsheet export. Properties marked IsIgnore
/// stay in the API response but are left out of the file. The exported columns follow ColumnIndex,
/// not declaration order: 1 material number, 2 area number, 3 location number, 4 batch, 5 on-hand
/// quantity, 6 plated flag, 7 category number, 8 category period, 9 material period, 10 last date,
/// 11 next date, 12 Org. Indexes must stay unique so two columns never claim the same position.
/// </summary>
public class QmReInspectionOutput
{
    /// <summary>
    /// 主键Id
    /// </summary>
    [ExporterHeader(DisplayName = "主键Id", IsIgnore = true)]
    public long Id { get; set; }

    /// <summary>
    /// 物料Id
    /// </summary>
    [ExporterHeader(DisplayName = "物料Id", IsIgnore = true)]
    public long MaterialId { get; set; }

    /// <summary>
    /// 物料编码
    /// </summary>
    [ExporterHeader(DisplayName = "物料编码", ColumnIndex = 1)]
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    [ExporterHeader(DisplayName = "物料名称", IsIgnore = true)]
    public string MaterialName { get; set; }

    /// <summary>
    /// 在手数量
    /// </summary>
    [ExporterHeader(DisplayName = "在手数量", ColumnIndex = 5)]
    public decimal QTY_OnHand { get; set; }

    /// <summary>
    /// 检验员
    /// </summary>
    [ExporterHeader(DisplayName = "检验员", IsIgnore = true)]
    public string InspectorUserName { get; set; }

    /// <summary>
    /// 库位Id
    /// </summary>
    [ExporterHeader(DisplayName = "库位Id", IsIgnore = true)]
    public long WhLocId { get; set; }

    /// <summary>
    /// 库位编码
    /// </summary>
    [ExporterHeader(DisplayName = "库位编码", ColumnIndex = 3)]
    public string WhLocNumber { get; set; }


    /// <summary>
    /// 库位名称
    /// </summary>
    [ExporterHeader(DisplayName = "库位名称", IsIgnore = true)]
    public string WhLocName { get; set; }


    /// <summary>
    /// 是否镀银物料
    /// </summary>
    [ExporterHeader(DisplayName = "是否镀银物料", ColumnIndex = 6)]
    public bool? Itemtype { get; set; }

    /// <summary>
    /// 物料分组Id
    /// </summary>
    [ExporterHeader(DisplayName = "物料分组Id", IsIgnore = true)]
    public long ProdCategoryId { get; set; }


    /// <summary>
    /// 分组编码
    /// </summary>
    [ExporterHeader(DisplayName = "分组编码", ColumnIndex = 7)]
    public string ProdCategoryNumber { get; set; }

    /// <summary>
    /// 物料分组名称
    /// </summary>
    [ExporterHeader(DisplayName = "物料分组名称", IsIgnore = true)]
    public string ProdCategoryName { get; set; }

    /// <summary>
    /// 分组周期
    /// </summary>
    [ExporterHeader(DisplayName = "分组周期", ColumnIndex = 8)]
    public int? StdShelfDays { get; set; }

    /// <summary>
    /// 物料周期
    /// </summary>
    [ExporterHeader(DisplayName = "物料周期", ColumnIndex = 9)]
    public int? SpecShelfDays { get; set; }


    /// <summary>
    /// 规格型号
    /// </summary>
    [ExporterHeader(DisplayName = "规格型号", IsIgnore = true)]
    public string Specification { get; set; }

    /// <summary>
    /// Org
    /// </summary>
    [ExporterHeader(DisplayName = "Org", ColumnIndex = 12)]
    public string Org { get; set; }


    /// <summary>
    /// 仓库Id
    /// </summary>
    [ExporterHeader(DisplayName = "仓库Id", IsIgnore = true)]
    public long WarehouseId { get; set; }

    /// <summary>
    /// 仓库编码
    /// </summary>
    [ExporterHeader(DisplayName = "仓库编码", IsIgnore = true)]
    public string WarehouseNumber { get; set; }

    /// <summary>
    /// 仓库名称
    /// </summary>
    [ExporterHeader(DisplayName = "仓库名称", IsIgnore = true)]
    public string WarehouseName { get; set; }

    /// <summary>
    /// 生产批号
    /// </summary>
    [ExporterHeader(DisplayName = "批号", ColumnIndex = 4)]
    public string BatchNo { get; set; }

    /// <summary>
    /// 库区Id
    /// </summary>
    [ExporterHeader(DisplayName = "库区Id", IsIgnore = true)]
    public long WhAreaId { get; set; }


    /// <summary>
    /// 库区编码
    /// </summary>
    [ExporterHeader(DisplayName = "库区编码", ColumnIndex = 2)]
    public string WhAreaNumber { get; set; }

    /// <summary>
    /// 库区名称
    /// </summary>
    [ExporterHeader(DisplayName = "库区名称", IsIgnore = true)]
    public string WhAreaName { get; set; }


    /// <summary>
    /// 最后质检日期
    /// </summary>
    [ExporterHeader(DisplayName = "最后质检日期", ColumnIndex = 10, Format = "yyyyMMdd")]
    public DateTime? LastInspectionTime { get; set; }

    /// <summary>
    /// 下次质检日期
    /// </summary>
    [ExporterHeader(DisplayName = "下次质检日期", ColumnIndex = 11, Format = "yyyyMMdd")]
    public DateTime? NextInspectionTime { get; set; }

    /// <summary>
    /// Carries no ExporterHeader, so the exporter falls back to the property name as the header and
    /// gives it no fixed column index.
    /// </summary>
    public string InspectDate { get; set; }
}
