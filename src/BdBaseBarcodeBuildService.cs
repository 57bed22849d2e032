/*
 * Base for the build services that BdBarcodeService resolves by NamePrefix plus a function key.
 * Subclasses supply draft barcodes, remaining quantities and write-back of made quantities.
 * GetBarcodeMadeQty sums, per source bill row, the barcodes whose status is not in
 * BdBarcodeService.InvalidStatuses, for subclasses to use.
 */
namespace Lanvirex.Application;

/// <summary>
/// 条码生成服务基类：按来源单据行（ComboId）新建条码、计算可生成数量、回写已生成数量。
/// 子类以 [Injection(Named = "BdBarcodeFuncKey:{功能点Key}")] 注册，由 BdBarcodeService 按功能点取用。
/// </summary>
public abstract class BdBaseBarcodeBuildService
{
    /// <summary>
    /// 注册名前缀
    /// </summary>
    public const string NamePrefix = "BdBarcodeFuncKey:";

    protected BdBaseBarcodeBuildService(IServiceProvider serviceProvider)
    {
        ServiceProvider = serviceProvider;
        // GetRequiredService throws if this repository is not registered.
        BarcodeCodeRuleRep = serviceProvider.GetRequiredService<SqlSugarRepository<BarBarcodeCodeRule>>();
    }

    protected IServiceProvider ServiceProvider { get; }

    /// <summary>
    /// 编码规则仓储，子类用它的 Context 查询来源单据
    /// </summary>
    protected SqlSugarRepository<BarBarcodeCodeRule> BarcodeCodeRuleRep { get; }

    /// <summary>
    /// 按来源单据行新建条码（未保存）
    /// </summary>
    public abstract List<BdBarcode> CreateNewBarcodes(string modelKey, List<ComboId> comboIds);

    /// <summary>
    /// 按来源单据行新建条码；isMultiQty 由需要区分的子类处理
    /// </summary>
    public virtual List<BdBarcode> CreateNewBarcodes(string modelKey, List<ComboId> comboIds, bool? isMultiQty)
        => CreateNewBarcodes(modelKey, comboIds);

    /// <summary>
    /// 重算并回写来源单据行的已生成数量
    /// </summary>
    public abstract void ReCalcMadeQty(string modelKey, List<ComboId> comboIds);

    /// <summary>
    /// 来源单据行还可生成的数量；不在结果中的行不受控制
    /// </summary>
    public abstract List<(ComboId ComboId, decimal CanMakeQty)> GetCanMakeQty(string modelKey, List<ComboId> comboIds);

    /// <summary>
    /// 该功能点下各来源单据行已生成（未作废）条码的数量合计
    /// </summary>
    protected List<BarcodeMadeQty> GetBarcodeMadeQty(string modelKey, List<ComboId> comboIds)
    {
        // The database query narrows only by bill id; exact (Id, EntryId) rows are matched in
        // memory after ToList.
        var ids = comboIds.Select(u => (long?)u.Id).Distinct().ToList();
        var invalid = BdBarcodeService.InvalidStatuses;
        return BarcodeCodeRuleRep.Context.Queryable<BdBarcode>()
            .Where(u => u.FuncKey == modelKey && ids.Contains(u.SrcBillId) && !invalid.Contains(u.Status))
            .ToList()
            .Where(u => comboIds.Any(c => c.Id == u.SrcBillId && c.EntryId == (u.SrcBillEntryId ?? 0)))
            .GroupBy(u => new { u.SrcBillId, u.SrcBillEntryId })
            .Select(g => new BarcodeMadeQty { SrcBillId = g.Key.SrcBillId, SrcBillEntryId = g.Key.SrcBillEntryId, MadeQty = g.Sum(u => u.Qty) })
            .ToList();
    }
}

/// <summary>
/// 来源单据行已生成的条码数量
/// </summary>
public class BarcodeMadeQty
{
    public long? SrcBillId { get; set; }
    public long? SrcBillEntryId { get; set; }
    /// <summary>
    /// Sum of Qty over the row's barcodes that are not in InvalidStatuses.
    /// </summary>
    public decimal MadeQty { get; set; }
}
