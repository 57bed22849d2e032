namespace Lanvirex.Application.Pda.LocalBill.Bill.StkInNotice_StkReceive;

public static class StkInNotice_StkReceiveConst
{
    public static string SrcBillNo { get; set; }
    public static string SrcBillId { get; set; }
    public static string DestBillType { get; set; }
    public static string MaterialId { get; set; }
    public static string MaterialNumber { get; set; }
    public static string MaterialName { get; set; }
    public static string WhAreaId { get; set; }
    public static string WhAreaNumber { get; set; }
    public static string WhAreaName { get; set; }
    public static string WhLocId { get; set; }
    public static string WhLocNumber { get; set; }
    public static string WhLocName { get; set; }
    public static string BatchNo { get; set; }
    public static string ProduceDate { get; set; }
    public static string UnitId { get; set; }
    public static string UnitNumber { get; set; }
    public static string UnitName { get; set; }
    public static string OwnerId { get; set; }
    public static string OwnerNumber { get; set; }
    public static string OwnerName { get; set; }
    public static string SrcBillKey { get; set; }
    public static string SrcBillEntryId { get; set; }
    public static string SrcBillEntrySeq { get; set; }
    public static string SrcTaskId { get; set; }
    public static string SrcTaskEntryId { get; set; }
    public static string Qty { get; set; }
    public static string ScanQty { get; set; }
    public static string Date { get; set; }
    public static string WareHouseId { get; set; }
    public static string DepartmentId { get; set; }
    public static string Note { get; set; }
    public static string DestWhAreaId { get; set; }
    public static string DestWhLocId { get; set; }
    public static string ExpiryDate { get; set; }
    public static string AuxPropValueId { get; set; }
}
