/*
 * Stores one scanned barcode booked under an owner-transfer bill line, with its material, batch,
 * dates and quantity. RelEntryId and RelEntrySeq identify that line, using the same layout as the
 * other-inbound and other-outbound barcode entries, whose parents load them by RelEntryId.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>货主转换单条码分录</summary>
[SugarTable(null, "货主转换单条码分录")]
public class StkOwnerTransferBarcodeEntry : EntryEntityBase
{
    public long RelEntryId { get; set; }
    public int RelEntrySeq { get; set; }
    public long BarcodeId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(BarcodeId))]
    public BdBarcode Barcode { get; set; }
    /// <summary>
    /// Reads the code text from the Barcode navigation, so it is null until Barcode is loaded.
    /// </summary>
    public string BarcodeNo => Barcode?.Barcode;
    public long MaterialId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string BatchNo { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(BatchNo), nameof(BdBatchFile.BatchNo))]
    public BdBatchFile BatchFile { get; set; }
    [SugarColumn(IsNullable = true)]
    public DateTime? ProduceDate { get; set; }
    [SugarColumn(IsNullable = true)]
    public DateTime? ExpiryDate { get; set; }
    public decimal Qty { get; set; }
}
