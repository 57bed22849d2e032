/*
 * An attribute naming a link by type or key, with a caption; neither constructor stores its
 * arguments.
 */
namespace Lanvirex.Application.Pda.LocalBill.Bill;

public class LocalBillLinkMetadataAttribute : Attribute
{
    public LocalBillLinkMetadataAttribute(Type linkType, string caption) { }
    public LocalBillLinkMetadataAttribute(string linkKey, string caption) { }
}
