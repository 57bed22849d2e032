namespace Lanvirex.Application;

public static class InventoryService
{
    public static void RollbackInventoryByTaskId(object id) => throw new NotImplementedException();
    public static void RollbackInventory(string entityName, object id, string arg3) => throw new NotImplementedException();
    public static void UpdateInventory(object changeInfos, string arg2, bool arg3) => throw new NotImplementedException();
}
