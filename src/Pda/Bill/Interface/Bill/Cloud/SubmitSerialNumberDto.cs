namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

/// <summary>
/// Serial number entry for submission, tied to a detail by DetailId. IsNew is nullable, so an unset
/// value differs from false.
/// </summary>
public class SubmitSerialNumberDto
{
    public string DetailId { get; set; }
    public long SerialNumberId { get; set; }
    public string SerialNumber { get; set; }
    public long MaterialId { get; set; }
    public string MaterialNumber { get; set; }
    public string MaterialName { get; set; }
    public decimal SQty { get; set; }
    public bool? IsNew { get; set; }
}
