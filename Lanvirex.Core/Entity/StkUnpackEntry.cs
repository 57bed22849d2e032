/*
 * Records one unpacking against an outbound notice: material, unit, warehouse, optional container
 * and barcode, batch, the notice and unpacked quantities, operator, date and status. It declares
 * no navigation properties, so related rows must be fetched by their ids, and the notice bill
 * number is kept in its own text column.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>拆包记录</summary>
[SugarTable(null, "拆包记录")]
public class StkUnpackEntry : EntityTenant
{
    public long StkOutNoticeId { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string StkOutNoticeBillNo { get; set; }
    public long MaterialId { get; set; }
    public long UnitId { get; set; }
    [SugarColumn(IsNullable = true)]
    public long? ContainerId { get; set; }
    public long WarehouseId { get; set; }
    [SugarColumn(IsNullable = true)]
    public long? BarcodeId { get; set; }
    [SugarColumn(Length = 200, IsNullable = true)]
    public string BarcodeNo { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string BatchNo { get; set; }
    public decimal NoticeQty { get; set; }
    public decimal UnpackQty { get; set; }
    [SugarColumn(IsNullable = true)]
    public long? OperatorId { get; set; }
    public DateTime UnpackDate { get; set; }
    public StkUnpackStatus Status { get; set; }
    [SugarColumn(Length = 500, IsNullable = true)]
    public string Memo { get; set; }
}
