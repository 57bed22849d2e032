namespace Lanvirex.Core.Entity;

public class StkOwnerTransferBarcodeEntry
{
}
