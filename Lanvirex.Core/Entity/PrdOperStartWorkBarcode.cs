/*
 * Link row that pairs a start-work record (StartWorkId) with one scanned barcode id.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>工序开工记录的条码</summary>
[SugarTable(null, "工序开工条码")]
public class PrdOperStartWorkBarcode : EntityTenant
{
    public long StartWorkId { get; set; }
    public long BarcodeId { get; set; }
}
