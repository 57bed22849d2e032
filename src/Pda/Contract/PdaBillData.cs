/*
 * Holds the full state of one bill being scanned: stock, chosen source heads and details, head,
 * details, scanned barcodes, the barcode share of each detail, serial numbers and display data. It
 * can also park a JSON copy of itself in a process-wide store keyed by bill model and user, so
 * that a later bill can start from it.
 */
using System.Collections.Concurrent;
using Lanvirex.Application.Pda.Bill.Model.Bill;
using Newtonsoft.Json;

namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// 一张正在扫描的单据(按事务 TranId 保存在 PdaCacheService 中)
/// </summary>
public class PdaBillData
{
    /// <summary>按"单据模型_用户"保存的上一张单据(用于下一张单据继续)</summary>
    private static readonly ConcurrentDictionary<string, string> TempDatas = new();

    /// <summary>
    /// Identifies the transaction; BillModelKey and UserId below also build the key under which the
    /// saved copy is kept.
    /// </summary>
    public long TranId { get; set; }
    public string BillModelKey { get; set; }
    public long UserId { get; set; }

    /// <summary>当前选择的仓库</summary>
    public PdaBillStockInfo StockInfo { get; set; } = new();

    /// <summary>选择的源单头</summary>
    public List<PdaSourceHead> SourceHeads { get; set; } = new();

    /// <summary>选择的源单明细</summary>
    public List<PdaSourceDetail> SourceDetails { get; set; } = new();

    /// <summary>单据头</summary>
    public PdaScanHead ScanHead { get; set; } = new();

    /// <summary>单据明细(源单行和新增行)</summary>
    public List<PdaScanDetail> ScanDetails { get; set; } = new();

    /// <summary>已扫描条码</summary>
    public List<PdaBarcode> BarcodeList { get; set; } = new();

    /// <summary>每个明细行包含的条码(键为明细 DetailId)</summary>
    public Dictionary<string, List<PdaIncludeBarcode>> DetailIncludeBarcodes { get; set; } = new();

    /// <summary>序列号</summary>
    public List<PDASerialNumbers> SerialNumbers { get; set; } = new();

    /// <summary>业务扩展数据</summary>
    public Dictionary<string, object> ExtendArgs { get; set; } = new();

    /// <summary>隐藏已扫完的明细</summary>
    public bool IsHideFinishScanQty { get; set; }

    /// <summary>显示数据</summary>
    public PdaBillDataShow DataShow { get; set; } = new();

    /// <summary>
    /// Bills of the same model and user share this key, so each SaveTempData replaces the previous
    /// copy. GetTempData deserializes a fresh object on every call, so changing what it returns
    /// leaves the stored text as it was. The store is a static in-memory dictionary of this
    /// process.
    /// </summary>
    private string TempKey => $"{BillModelKey}_{UserId}";

    /// <summary>取上一张单据保存的数据, 没有时为 null</summary>
    public PdaBillData GetTempData() =>
        TempDatas.TryGetValue(TempKey, out var json) ? JsonConvert.DeserializeObject<PdaBillData>(json) : null;

    /// <summary>保存本单据数据, 供同一用户的下一张单据继续</summary>
    public void SaveTempData() => TempDatas[TempKey] = JsonConvert.SerializeObject(this,
        new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });

    /// <summary>清除保存的数据</summary>
    public void ResetTempData() => TempDatas.TryRemove(TempKey, out _);
}
