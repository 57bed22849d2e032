namespace Lanvirex.Core.Entity;

public class StkTransferBarcodeEntry
{
}
