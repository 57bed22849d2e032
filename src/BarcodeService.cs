using Lanvirex.Core.Entity;

namespace Lanvirex.Application;

public static class BarcodeService
{
    public static void RollbackBarcodeInfo(string entityName, object id) => throw new NotImplementedException();
    public static void UpdateBarcodeInfo(object changeInfos) => throw new NotImplementedException();
    public static bool IsEnableCloudOrgFilter() => throw new NotImplementedException();
    public static IEnumerable<object> GetUserCloudOrgNumberByUserId() => throw new NotImplementedException();
    public static Task GenericNoAsync(object barcode) => throw new NotImplementedException();
    public static Task CreateOrUpdateMadeQtyAsync(List<BarBarcode> barcodes, bool arg2) => throw new NotImplementedException();
}
