using Mapster;
using System.Data;

namespace Lanvirex.Core.Entity;

public class ErpInterface
{
    public TypeAdapterConfig SaveStockCount(bool arg1, DataTable submitTable) => throw new NotImplementedException();
    public TypeAdapterConfig ResetStockCount(string billId) => throw new NotImplementedException();
    public static DataTable QueryData(string sql) => throw new NotImplementedException();
    public Dictionary<string, object> SaveBill(string sourceKey, string destKey, int rob, DataTable submitTable) => throw new NotImplementedException();
    public Dictionary<string, object> CheckBill(int arg1, int arg2) => throw new NotImplementedException();
}
