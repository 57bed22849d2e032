using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Pda.Proj.PdaStkBatchAdjust;

/// <summary>
/// 批次调整数据（返回单据数据和状态）
/// </summary>
public class PdaStkBatchAdjustData : IPdaData
{
    public string ModelKey { get; set; }
    public long TranId { get; set; }
    public long UserId { get; set; }

    /// <summary>
    /// Always reports empty, whatever the adjust infos hold.
    /// </summary>
    public bool IsEmptyData()
    {
        return true;
    }

    public PdaShow DataShow { get; set; } = new PdaStkBatchAdjustShow();
    public ExtensionObject SourceCells = new ExtensionObject();
    /// <summary>
    /// One entry per stock row being adjusted; each may split into several target batches via
    /// EntryInfos.
    /// </summary>
    public List<ProjPdaStkBatchAdjustInfo> InvBatchAdjustInfos = new List<ProjPdaStkBatchAdjustInfo>();
}

/// <summary>
/// A current stock row (batch, dates, quantity, warehouse, location, owner) that a batch adjustment
/// starts from.
/// </summary>
public class ProjPdaStkBatchAdjustInfo
{
    /// <summary>
    /// 即时库存Id
    /// </summary>
    public long Id { get; set; }
    /// <summary>
    /// 物料内码
    /// </summary>
    public long MaterialId { get; set; }
    /// <summary>
    /// 物料编码
    /// </summary>
    public string MaterialNumber { get; set; }
    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }
    /// <summary>
    /// 单位内码
    /// </summary>
    public long UnitId { get; set; }
    /// <summary>
    /// 批次
    /// </summary>
    public string InvBatchNo { get; set; }
    /// <summary>
    /// 生产日期
    /// </summary>
    public DateTime? InvProduceDate { get; set; }
    /// <summary>
    /// 有效日期
    /// </summary>
    public DateTime? InvExpiryDate { get; set; }
    /// <summary>
    /// 库存数量
    /// </summary>
    public decimal InvQty { get; set; }
    /// <summary>
    /// 仓库
    /// </summary>
    public long WhAreaId { get; set; }
    /// <summary>
    /// 仓位
    /// </summary>
    public long WhLocId { get; set; }
    /// <summary>
    /// 货主
    /// </summary>
    public long OwnerId { get; set; }

    /// <summary>
    /// Target batches this stock row is moved into, each with its own quantity and dates.
    /// </summary>
    public List<ProjPdaStkBatchAdjustEntryInfo> EntryInfos = new List<ProjPdaStkBatchAdjustEntryInfo>();
}

/// <summary>
/// One target of a batch adjustment: the new batch number, the quantity moved to it and its dates.
/// </summary>
public class ProjPdaStkBatchAdjustEntryInfo
{
    /// <summary>
    /// 调整批次
    /// </summary>
    public string AdjustBatchNo { get; set; }
    /// <summary>
    /// 调整数量
    /// </summary>
    public decimal AdjustQty { get; set; }
    /// <summary>
    /// 调整生产日期
    /// </summary>
    public DateTime? AdjustProduceDate { get; set; }
    /// <summary>
    /// 调整有效日期
    /// </summary>
    public DateTime? AdjustExpiryDate { get; set; }
}
