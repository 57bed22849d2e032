namespace Lanvirex.Application.Proj.ZfReport;

public class AsyncSemaphore
{
    public Task<IDisposable> WaitAsync() => throw new NotImplementedException();
}
