namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

public static class DataCacheService
{
    public static void SaveRedis(string key, long tranId) => throw new NotImplementedException();
    public static void DelBillData(long tranId) => throw new NotImplementedException();
}
