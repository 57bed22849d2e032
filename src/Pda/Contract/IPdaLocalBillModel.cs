namespace Lanvirex.Application.Pda.Contract;

public interface IPdaLocalBillModel
{
    void ScanBarcode(long tranId, object barcode, object arg3);
    string Config { get; set; }
    object CheckMatchingQty(long tranId, PdaLocalBillBarcode arg2);
}
