/*
 * Async mutual exclusion on a single-slot SemaphoreSlim; disposing the returned handle frees the
 * slot.
 */
namespace Lanvirex.Application.Proj.ZfReport;

/// <summary>
/// 异步互斥锁: using (await sem.WaitAsync()) { ... } 同一时间只放行一个调用
/// </summary>
public class AsyncSemaphore
{
    private readonly SemaphoreSlim _semaphore = new(1, 1);

    public async Task<IDisposable> WaitAsync()
    {
        await _semaphore.WaitAsync();
        return new Releaser(_semaphore);
    }

    private sealed class Releaser(SemaphoreSlim semaphore) : IDisposable
    {
        private SemaphoreSlim _semaphore = semaphore;

        /// <summary>
        /// Exchanging the field for null makes a second Dispose do nothing instead of releasing
        /// again.
        /// </summary>
        public void Dispose() => Interlocked.Exchange(ref _semaphore, null)?.Release();
    }
}
