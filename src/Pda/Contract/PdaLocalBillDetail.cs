using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// 单据当前行扫描数据
/// </summary>
public class PdaLocalBillScanDetail : PdaLocalBillDetailBase
{
    /// <summary>
    /// 分录ID
    /// </summary>
    public string DetailId { get; set; }

    /// <summary>
    /// Defaults to false. PdaLocalBillDetailShowInfo carries its own IsNew; the two are separate
    /// properties, and setting one does not set the other.
    /// </summary>
    public bool IsNew { get; set; }

    /// <summary>
    /// 扫描数量
    /// </summary>
    public decimal ScanQty { get; set; }

    /// <summary>
    /// 目标单号类型 扫描需要知道目标单据动作 pda扫描按照目标单据动作过滤源单 如果目标单据动作包含该单据类型 就允许扫描
    /// </summary>
    public string DestBillType { get; set; }

    /// <summary>
    /// 合并产生的明细ids 当扫描触发合单 会产生这个参数 客户端需要拿到这个参数 去移除对应的分录ID key是新Detail(合并)的id 传什么id进来表示合并什么得到
    /// </summary>
    public List<string> MergeDetailIds { get; set; }
}

/// <summary>
/// Pda单据详情
/// </summary>
public class PdaLocalBillDetailBase : ExtensionObject
{
    /// <summary>
    /// 功能动作
    /// </summary>
    public string? FuncKey { get; set; }

    /// <summary>
    /// 源单单据动作类型
    /// </summary>
    public string? SrcBillKey { get; set; }

    /// <summary>
    /// 源单单据Id
    /// </summary>
    public string? SrcBillId { get; set; }

    /// <summary>
    /// 源单分录Id
    /// </summary>
    public string? SrcBillEntryId { get; set; }

    /// <summary>
    /// 单据编号
    /// </summary>
    public string? SrcBillNo { get; set; }

    /// <summary>
    /// 分录编号
    /// </summary>
    public string? SrcBillEntrySeq { get; set; }

    /// <summary>
    /// 物料Id
    /// </summary>
    public string? MaterialId { get; set; }

    /// <summary>
    /// 来源单据日期
    /// </summary>
    public DateTime? SourceBillDate { get; set; }

    /// <summary>
    /// 物料编码
    /// </summary>
    public string? MaterialNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string? MaterialName { get; set; }

    /// <summary>
    /// 物料短代码
    /// </summary>
    public string? MaterialShortNumber { get; set; }

    /// <summary>
    /// 物料规格
    /// </summary>
    public string? MaterialSpec { get; set; }

    /// <summary>
    /// 批号
    /// </summary>
    public string? BatchNo { get; set; }

    /// <summary>
    /// 源单扫描数量
    /// </summary>
    public decimal Qty { get; set; } = 0;

    /// <summary>
    /// 单位ID
    /// </summary>
    public string? UnitId { get; set; }

    /// <summary>
    /// 单位编码
    /// </summary>
    public string? UnitNumber { get; set; }

    /// <summary>
    /// 单位名称
    /// </summary>
    public string? UnitName { get; set; }

    /// <summary>
    /// 是否批次管理
    /// </summary>
    public bool IsBatchManage { get; set; }

    /// <summary>
    /// 是否序列号管理
    /// </summary>
    public bool IsSnManage { get; set; }

    /// <summary>
    /// 是否保质期管理
    /// </summary>
    public bool IsKfPeriod { get; set; }

    /// <summary>
    /// 有效期
    /// </summary>
    public int ExpPeriod { get; set; }

    /// <summary>
    /// 有效期单位
    /// </summary>
    public ExpUnit ExpUnit { get; set; }

    /// <summary>
    /// 生产日期
    /// </summary>
    public DateTime? ProduceDate { get; set; }

    /// <summary>
    /// 有效期至
    /// </summary>
    public DateTime? ExpiryDate { get; set; }

    /// <summary>
    /// 辅助属性ID
    /// </summary>
    public string? AuxPropId { get; set; }

    /// <summary>
    /// 辅助属性编码
    /// </summary>
    public string? AuxPropNumber { get; set; }

    /// <summary>
    /// 辅助属性名称
    /// </summary>
    public string? AuxPropName { get; set; }

    /// <summary>
    /// 仓区ID
    /// </summary>
    public string? WhAreaId { get; set; }

    /// <summary>
    /// 仓区编码
    /// </summary>
    public string? WhAreaNumber { get; set; }

    /// <summary>
    /// 仓区名称
    /// </summary>
    public string? WhAreaName { get; set; }

    /// <summary>
    /// 仓位ID
    /// </summary>
    public string? WhLocId { get; set; }

    /// <summary>
    /// 仓位编码
    /// </summary>
    public string? WhLocNumber { get; set; }

    /// <summary>
    /// 仓位名称
    /// </summary>
    public string? WhLocName { get; set; }

    /// <summary>
    /// 源单仓区ID
    /// </summary>
    public string? SrcWhAreaId { get; set; }

    /// <summary>
    /// 源单仓区编码
    /// </summary>
    public string? SrcWhAreaNumber { get; set; }

    /// <summary>
    /// 源单仓区名称
    /// </summary>
    public string? SrcWhAreaName { get; set; }

    /// <summary>
    /// 源单仓位ID
    /// </summary>
    public string? SrcWhLocId { get; set; }

    /// <summary>
    /// 源单仓位编码
    /// </summary>
    public string? SrcWhLocNumber { get; set; }

    /// <summary>
    /// 源单仓位名称
    /// </summary>
    public string? SrcWhLocName { get; set; }


    /// <summary>
    /// 循环盘点超盘库存数量 true代表计算超盘 会通过库存查询找到超盘的库存数量 false不算
    /// 保留字段
    /// </summary>
    public bool IsOnceInStock { get; set; } = false;

    /// <summary>
    /// 是否允许超盘
    /// </summary>
    public bool IsInStock { get; set; } = false;

    #region 业务伙伴

    /// <summary>
    /// 客户ID
    /// </summary>
    public string? CustomerId { get; set; }

    /// <summary>
    /// 客户编码
    /// </summary>
    public string? CustomerNumber { get; set; }

    /// <summary>
    /// 客户名称
    /// </summary>
    public string? CustomerName { get; set; }

    /// <summary>
    /// 供应商ID
    /// </summary>
    public string? SupplierId { get; set; }

    /// <summary>
    /// 供应商编码
    /// </summary>
    public string? SupplierNumber { get; set; }

    /// <summary>
    /// 供应商名称
    /// </summary>
    public string? SupplierName { get; set; }

    #endregion

    #region 生产车间

    /// <summary>
    /// 生产车间ID
    /// </summary>
    public string? WorkShopId { get; set; }

    /// <summary>
    /// 生产车间编码
    /// </summary>
    public string? WorkShopNumber { get; set; }

    /// <summary>
    /// 生产车间名称
    /// </summary>
    public string? WorkShopName { get; set; }

    #endregion

    /// <summary>
    /// 目标仓区ID
    /// </summary>
    public string? DestWhAreaId { get; set; }

    /// <summary>
    /// 目标仓区编码
    /// </summary>
    public string? DestWhAreaNumber { get; set; }

    /// <summary>
    /// 目标仓区名称
    /// </summary>
    public string? DestWhAreaName { get; set; }

    /// <summary>
    /// 目标仓位ID
    /// </summary>
    public string? DestWhLocId { get; set; }

    /// <summary>
    /// 目标仓位编码
    /// </summary>
    public string? DestWhLocNumber { get; set; }

    /// <summary>
    /// 目标仓位名称
    /// </summary>
    public string? DestWhLocName { get; set; }

    /// <summary>
    /// 货主ID
    /// </summary>
    public string? OwnerId { get; set; }

    /// <summary>
    /// 货主编码
    /// </summary>
    public string? OwnerNumber { get; set; }

    /// <summary>
    /// 货主名称
    /// </summary>
    public string? OwnerName { get; set; }

    /// <summary>
    /// 单据允许扫描的总量
    /// </summary>
    public decimal SourceBillQty { get; set; }

    /// <summary>
    /// 入超百分比
    /// </summary>
    public decimal InOverPercent { get; set; } = 0;

    /// <summary>
    /// 出超百分比
    /// </summary>
    public decimal OutOverPercent { get; set; } = 0;

    /// <summary>
    /// 转换系数 子系统单位为吨单位转kg 系数为1000 动态计算
    /// </summary>
    public dynamic Coefficient { get; set; } = 1;
}
