namespace Lanvirex.Application;

public class K3CloudBdMaterialPullService
{
    public Task Pull(List<string> esNumbers) => throw new NotImplementedException();
}
