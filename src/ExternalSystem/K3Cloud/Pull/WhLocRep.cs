namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

public static class WhLocRep
{
    public static Task GetListAsync(Func<object, bool> arg1) => throw new NotImplementedException();
    public static Task UpdateAsync(object whLoc) => throw new NotImplementedException();
    public static Task InsertAsync(object whLoc) => throw new NotImplementedException();
    public static Task GetFirstAsync(Func<object, bool> arg1) => throw new NotImplementedException();
}
