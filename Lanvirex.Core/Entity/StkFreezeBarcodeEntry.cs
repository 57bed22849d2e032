namespace Lanvirex.Core.Entity;

public class StkFreezeBarcodeEntry
{
}
