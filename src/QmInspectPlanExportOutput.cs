using Admin.NET.Core;
using Magicodes.ExporterAndImporter.Core;

namespace Lanvirex.Application;

/// <summary>
/// 检验方案导出模型
/// </summary>
public class QmInspectPlanExportOutput
{
    /// <summary>
    /// 检验方案Id
    /// </summary>
    [ExporterHeader(DisplayName = "检验方案Id",IsIgnore = true)]
    public long Id { get; set; }
    /// <summary>
    /// 仓库Id
    /// </summary>
    [ExporterHeader(DisplayName = "仓库Id",IsIgnore = true)]
    public long WarehourseId { get; set; }

    /// <summary>
    /// 仓库编码
    /// </summary>
    [ExporterHeader(DisplayName = "仓库编码")]
    public string WarehourseNumber { get; set; }

    /// <summary>
    /// 仓库名称
    /// </summary>
    [ExporterHeader(DisplayName = "仓库名称")]
    public string WarehourseName { get; set; }

    /// <summary>
    /// 检验物料类别Id
    /// </summary>
    [ExporterHeader(DisplayName = "检验物料类别Id",IsIgnore = true)]
    public long InspectMaterialCategoryId { get; set; }

    /// <summary>
    /// 检验物料类别编码
    /// </summary>
    [ExporterHeader(DisplayName = "检验物料类别编码")]
    public string InspectMaterialCategoryNumber { get; set; }

    /// <summary>
    /// 检验物料类别
    /// </summary>
    [ExporterHeader(DisplayName = "检验物料类别名称")]
    public string InspectMaterialCategoryName { get; set; }

    /// <summary>
    /// 单据日期
    /// </summary>
    [ExporterHeader(DisplayName = "单据日期")]
    public DateTime Date { get; set; }

    /// <summary>
    /// 业务状态
    /// </summary>
    [ExporterHeader(DisplayName = "业务状态")]
    public QmInspectPlanStatus Status { get; set; }

    /// <summary>
    /// 标准
    /// </summary>
    [ExporterHeader(DisplayName = "标准")]
    public string Standard { get; set; }

    /// <summary>
    /// 数据来源
    /// </summary>
    [ExporterHeader(DisplayName = "数据来源")]
    public QmInspectPlanDataSource? DataSource { get; set; }

    /// <summary>
    /// 物料Id
    /// </summary>
    [ExporterHeader(DisplayName = "物料Id",IsIgnore = true)]
    public long MaterialId { get; set; }

    /// <summary>
    /// 物料编码
    /// </summary>
    [ExporterHeader(DisplayName = "物料编码")]
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    [ExporterHeader(DisplayName = "物料名称")]
    public string MaterialName { get; set; }

    /// <summary>
    /// 检验依据
    /// </summary>
    [ExporterHeader(DisplayName = "检验依据")]
    public string InspectionBasis { get; set; }

    /// <summary>
    /// 供应商Id
    /// </summary>
    [ExporterHeader(DisplayName = "供应商Id",IsIgnore = true)]
    public long SupplierId { get; set; }

    /// <summary>
    /// 供应商编码
    /// </summary>
    [ExporterHeader(DisplayName = "供应商编码")]
    public string SupplierNumber { get; set; }

    /// <summary>
    /// 供应商名称
    /// </summary>
    [ExporterHeader(DisplayName = "供应商名称")]
    public string SupplierName { get; set; }


    /// <summary>
    /// 版本号
    /// </summary>
    [ExporterHeader(DisplayName = "版本号")]
    public string VersionNumber { get; set; }

    /// <summary>
    /// 单据编号
    /// </summary>
    [ExporterHeader(DisplayName = "单据编号")]
    public string BillNo { get; set; }

    /// <summary>
    /// 单据状态
    /// </summary>
    [ExporterHeader(DisplayName = "单据状态")]
    public DocumentStatus DocumentStatus { get; set; }

    /// <summary>
    ///备注
    /// </summary>
    [ExporterHeader(DisplayName = "备注")]
    public string? Memo { get; set; }

    /// <summary>
    /// 项目
    /// </summary>
    [ExporterHeader(DisplayName = "项目")]
    public InspectItem InspectItem { get; set; }

    /// <summary>
    /// 项目序号
    /// </summary>
    [ExporterHeader(DisplayName = "项目序号")]
    public int InspectItemSeq { get; set; }

    /// <summary>
    /// 检验物料类别Id
    /// </summary>
    [ExporterHeader(DisplayName = "检验物料类别Id", IsIgnore = true)]
    public long InspectMaterialCategoryEntryId { get; set; }

    /// <summary>
    /// 明细_明细检验物料类别编码
    /// </summary>
    [ExporterHeader(DisplayName = "明细_明细检验物料类别编码")]
    public string InspectMaterialCategoryEntryNumber { get; set; }

    /// <summary>
    /// 明细_明细检验物料类别名称
    /// </summary>
    [ExporterHeader(DisplayName = "明细_明细检验物料类别名称")]
    public string InspectMaterialCategoryEntryName { get; set; }

    /// <summary>
    /// 明细_检验内容
    /// </summary>
    [ExporterHeader(DisplayName = "明细_检验内容")]
    public string InspectContent { get; set; }

    /// <summary>
    /// 明细_检验标准值
    /// </summary>
    [ExporterHeader(DisplayName = "明细_检验标准值")]
    public string InspectStdValue { get; set; }

    /// <summary>
    /// 明细_检验方式
    /// </summary>
    [ExporterHeader(DisplayName = "明细_检验方式")]
    public InspectWay? InspectWay { get; set; }

    /// <summary>
    /// 明细_检验上限
    /// </summary>
    [ExporterHeader(DisplayName = "明细_检验上限")]
    public string InspectToplimit { get; set; }

    /// <summary>
    /// 明细_检验下限
    /// </summary>
    [ExporterHeader(DisplayName = "明细_检验下限")]
    public string InspectLowlimit { get; set; }

    /// <summary>
    /// 明细_单位Id
    /// </summary>
    [ExporterHeader(DisplayName = "明细_单位Id", IsIgnore = true)]
    public long? UnitId { get; set; }

    /// <summary>
    /// 明细_单位编码
    /// </summary>
    [ExporterHeader(DisplayName = "明细_单位编码")]
    public string UnitNumber { get; set; }

    /// <summary>
    /// 明细_单位名称
    /// </summary>
    [ExporterHeader(DisplayName = "明细_单位名称")]
    public string UnitName { get; set; }

    /// <summary>
    /// 明细_工具
    /// </summary>
    [ExporterHeader(DisplayName = "明细_工具")]
    public string Tool { get; set; }

    /// <summary>
    /// 明细_图片
    /// </summary>
    [ExporterHeader(DisplayName = "明细_图片")]
    public string Image { get; set; }

    /// <summary>
    /// 明细_备注
    /// </summary>
    [ExporterHeader(DisplayName = "明细_备注")]
    public string EntryMemo { get; set; }

    /// <summary>
    /// 明细_创建时间
    /// </summary>
    [ExporterHeader(DisplayName = "明细_创建时间")]
    public DateTime? EntryCreateTime { get; set; }

    /// <summary>
    /// 明细_更新时间
    /// </summary>
    [ExporterHeader(DisplayName = "明细_更新时间")]
    public DateTime? EntryUpdateTime { get; set; }

    /// <summary>
    /// 明细_创建者Id
    /// </summary>
    [ExporterHeader(DisplayName = "明细_创建者Id")]
    public long? EntryCreateUserId { get; set; }

    /// <summary>
    /// 明细_创建者姓名
    /// </summary>
    [ExporterHeader(DisplayName = "明细_创建者姓名")]
    public string EntryCreateUserName { get; set; }

    /// <summary>
    /// 明细_修改者Id
    /// </summary>
    [ExporterHeader(DisplayName = "明细_修改者Id")]
    public long? EntryUpdateUserId { get; set; }

    /// <summary>
    /// 明细_修改者姓名
    /// </summary>
    [ExporterHeader(DisplayName = "明细_修改者姓名")]
    public string EntryUpdateUserName { get; set; }

    /// <summary>
    /// 明细_序号
    /// </summary>
    [ExporterHeader(DisplayName = "明细_序号")]
    public int Seq { get; set; }
}
