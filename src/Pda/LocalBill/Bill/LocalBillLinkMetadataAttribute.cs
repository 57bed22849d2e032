namespace Lanvirex.Application.Pda.LocalBill.Bill;

public class LocalBillLinkMetadataAttribute : Attribute
{
    public LocalBillLinkMetadataAttribute(Type arg1, string arg2) { }
    public LocalBillLinkMetadataAttribute(string arg1, string arg2) { }
}
