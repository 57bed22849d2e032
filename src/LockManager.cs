using System.Collections.Concurrent;

namespace Lanvirex.Application;

/// <summary>Named in-process locks: <c>using var l = await LockManager.AcquireLockAsync(key);</c> holds the lock of key until disposed.</summary>
public static class LockManager
{
    private static readonly ConcurrentDictionary<string, SemaphoreSlim> Locks = new();

    public static async Task<IDisposable> AcquireLockAsync(string key)
    {
        var semaphore = Locks.GetOrAdd(key, _ => new SemaphoreSlim(1, 1));
        await semaphore.WaitAsync();
        return new Releaser(semaphore);
    }

    private sealed class Releaser(SemaphoreSlim semaphore) : IDisposable
    {
        private int _released;
        public void Dispose()
        {
            if (Interlocked.Exchange(ref _released, 1) == 0) semaphore.Release();
        }
    }
}
