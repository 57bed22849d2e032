using Admin.NET.Core;
using Lanvirex.Core.Enum;

namespace Lanvirex.Core.Entity;

public class BdBarcode : EntityBaseId
{
    public string FuncKey { get; set; }
    public string SrcBillKey { get; set; }
    public string SrcBillNo { get; set; }
    public string SrcBillType { get; set; }
    public int SrcBillEntrySeq { get; set; }
    public int SrcBillId { get; set; }
    public long SrcBillEntryId { get; set; }
    public BdBarcodeStatus Status { get; set; }
    public long MaterialId { get; set; }
    public List<object> Material { get; set; }
    public string BatchNo { get; set; }
    public string BatchFile { get; set; }
    public DateTime? ProduceDate { get; set; }
    public DateTime? ExpiryDate { get; set; }
    public decimal Qty { get; set; }
    public long UnitId { get; set; }
    public string Unit { get; set; }
    public long ContainerId { get; set; }
    public string Container { get; set; }
    public int OwnerId { get; set; }
    public string Owner { get; set; }
    public long AuxPropValueId { get; set; }
    public decimal AuxPropValue { get; set; }
    public long WarehouseId { get; set; }
    public string Warehouse { get; set; }
    public int WhAreaId { get; set; }
    public string WhArea { get; set; }
    public long WhLocId { get; set; }
    public string WhLoc { get; set; }
    public string Barcode { get; set; }
    public int? CurOperNo { get; set; }
    public long CurOperId { get; set; }
    public long OperReportMiEntryId { get; set; }
    public string CurOper { get; set; }
    public long CurMiEntryId { get; set; }
    public string SrcEsBillNo { get; set; }
    public string SrcNsBillNo { get; set; }
    public long Id { get; set; }
    public bool IsDelete { get; set; }
    public string AuxUnit { get; set; }
    public DateTime CreateTime { get; set; }
    public long CreateUserId { get; set; }
    public string CreateUserName { get; set; }
    public DateTime UpdateTime { get; set; }
    public long UpdateUserId { get; set; }
    public string UpdateUserName { get; set; }
    public string Memo { get; set; }
    public string? LastExecBillKey { get; set; }
    public int LastExecBillId { get; set; }
    public DateTime? BarcodeExpiryDate { get; set; }
    public long SupplierId { get; set; }
    public string PackageNo { get; set; }
    public string CreateUserAccount { get; set; }
    public string SerialNum { get; set; }
    public string Number { get; set; }
    public string ToJson() => throw new NotImplementedException();
}
