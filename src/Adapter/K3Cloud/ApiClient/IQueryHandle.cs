namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient;

public interface IQueryHandle
{
}
