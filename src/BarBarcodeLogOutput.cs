namespace Lanvirex.Application;

/// <summary>
/// 条码表输出参数
/// </summary>
public class BarBarcodeLogOutput
{
    /// <summary>
    /// 操作交易号
    /// </summary>
    public long OpTranId { get; set; }

    /// <summary>
    /// 条码表Id
    /// </summary>
    public long BarcodeId { get; set; }

    /// <summary>
    /// 条码
    /// </summary>
    public string Barcode { get; set; }

    /// <summary>
    /// 原数量
    /// </summary>
    public decimal OriginQty { get; set; }

    /// <summary>
    /// 操作数量
    /// </summary>
    public decimal OpQty { get; set; }

    /// <summary>
    /// 原是否曾经在库
    /// </summary>
    public bool IsOnceInStockOrigin { get; set; }

    /// <summary>
    /// 是否曾经在库
    /// </summary>
    public bool IsOnceInStock { get; set; }

    /// <summary>
    /// 原是否在库
    /// </summary>
    public bool IsInStockOrigin { get; set; }

    /// <summary>
    /// 是否在库
    /// </summary>
    public bool IsInStock { get; set; }

    /// <summary>
    /// 批号
    /// </summary>
    public string BatchNo { get; set; }

    /// <summary>
    /// 生产日期
    /// </summary>
    public DateTime? ProduceDate { get; set; }

    /// <summary>
    /// 有效期至
    /// </summary>
    public DateTime? ExpiryDate { get; set; }

    /// <summary>
    /// 操作类型
    /// </summary>
    public BarOpType OpType { get; set; }

    /// <summary>
    /// 目标单据标识
    /// </summary>
    public string TargetBillKey { get; set; }

    /// <summary>
    /// 目标单据Id
    /// </summary>
    public string TargetBillId { get; set; }

    /// <summary>
    /// 目标单据分录Id
    /// </summary>
    public string TargetBillEntryId { get; set; }

    /// <summary>
    /// 目标单号
    /// </summary>
    public string TargetBillNo { get; set; }

    /// <summary>
    /// 目标单据分录序号
    /// </summary>
    public string TargetBillEntrySeq { get; set; }

    /// <summary>
    /// 源仓库Id
    /// </summary>
    public string SourceStockId { get; set; }

    /// <summary>
    /// 源仓库编码
    /// </summary>
    public string SourceStockNumber { get; set; }

    /// <summary>
    /// 源仓库名称
    /// </summary>
    public string SourceStockName { get; set; }

    /// <summary>
    /// 源仓位Id
    /// </summary>
    public string SourceStockLocId { get; set; }

    /// <summary>
    /// 源仓位编码
    /// </summary>
    public string SourceStockLocNumber { get; set; }

    /// <summary>
    /// 源仓位名称
    /// </summary>
    public string SourceStockLocName { get; set; }

    /// <summary>
    /// 目标仓库Id
    /// </summary>
    public string TargetStockId { get; set; }

    /// <summary>
    /// 目标仓库编码
    /// </summary>
    public string TargetStockNumber { get; set; }

    /// <summary>
    /// 目标仓库名称
    /// </summary>
    public string TargetStockName { get; set; }

    /// <summary>
    /// 目标仓位Id
    /// </summary>
    public string TargetStockLocId { get; set; }

    /// <summary>
    /// 目标仓位编码
    /// </summary>
    public string TargetStockLocNumber { get; set; }

    /// <summary>
    /// 目标仓位名称
    /// </summary>
    public string TargetStockLocName { get; set; }

    /// <summary>
    /// 操作功能标识
    /// </summary>
    public string OpFuncKey { get; set; }

    /// <summary>
    /// 租户Id
    /// </summary>
    public long? TenantId { get; set; }

    /// <summary>
    /// 主键Id
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    public virtual DateTime? CreateTime { get; set; }

    /// <summary>
    /// 更新时间
    /// </summary>
    public virtual DateTime? UpdateTime { get; set; }

    /// <summary>
    /// 创建人Id
    /// </summary>
    public virtual long? CreateUserId { get; set; }

    /// <summary>
    /// 创建人
    /// </summary>
    public virtual string CreateUserName { get; set; }

    /// <summary>
    /// 修改人Id
    /// </summary>
    public virtual long? UpdateUserId { get; set; }

    /// <summary>
    /// 修改人
    /// </summary>
    public virtual string UpdateUserName { get; set; }

    /// <summary>
    /// 软删除
    /// </summary>
    public virtual bool IsDelete { get; set; }

    /// <summary>
    /// 物料内码
    /// </summary>
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }
}
