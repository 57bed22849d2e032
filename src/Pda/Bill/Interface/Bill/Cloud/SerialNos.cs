namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

/// <summary>
/// Serial number row with MoBillNo, material and quantity SQty; MaterialId is a string here, unlike
/// in SubmitSerialNumberDto.
/// </summary>
public class SerialNos
{
    public long Id { get; set; }
    public string MoBillNo { get; set; }
    public long SerialNumberId { get; set; }
    public string SerialNumber { get; set; }
    public string MaterialId { get; set; }
    public string MaterialNumber { get; set; }
    public string MaterialName { get; set; }
    public decimal SQty { get; set; }
}
