namespace Lanvirex.Core.Entity;

public class StkReceiveBarcodeEntry
{
}
