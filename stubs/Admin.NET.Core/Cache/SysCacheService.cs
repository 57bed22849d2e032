// Stand-in for Admin.NET.Core: the cache service, kept in the process's IMemoryCache.
using System.Collections.Concurrent;

namespace Admin.NET.Core;

/// <summary>Key/value cache on IMemoryCache; it tracks its keys so that a prefix can be removed.</summary>
public class SysCacheService
{
    private readonly IMemoryCache _cache;
    private readonly ConcurrentDictionary<string, byte> _keys = new();

    public SysCacheService(IMemoryCache cache)
    {
        _cache = cache;
    }

    /// <summary>Keeps the value with no expiry.</summary>
    public bool Set(string key, object value)
    {
        if (string.IsNullOrWhiteSpace(key)) return false;
        _cache.Set(key, value, Entry(key, null));
        _keys[key] = 0;
        return true;
    }

    /// <summary>Keeps the value until it expires.</summary>
    public bool Set(string key, object value, TimeSpan expire)
    {
        if (string.IsNullOrWhiteSpace(key)) return false;
        _cache.Set(key, value, Entry(key, expire));
        _keys[key] = 0;
        return true;
    }

    /// <summary>The kept value, or default when missing or of another type.</summary>
    public T Get<T>(string key)
    {
        if (string.IsNullOrWhiteSpace(key) || !_cache.TryGetValue(key, out var value) || value == null) return default;
        if (value is T typed) return typed;
        var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        return value is IConvertible && typeof(IConvertible).IsAssignableFrom(target) ? (T)Convert.ChangeType(value, target) : default;
    }

    public void Remove(string key)
    {
        _cache.Remove(key);
        _keys.TryRemove(key, out _);
    }

    /// <summary>Removes every key that starts with the prefix; returns how many.</summary>
    public int RemoveByPrefixKey(string prefixKey)
    {
        var keys = _keys.Keys.Where(u => u.StartsWith(prefixKey)).ToList();
        keys.ForEach(Remove);
        return keys.Count;
    }

    /// <summary>The kept value, else the callback's value, kept for expire seconds (-1: no expiry).</summary>
    public T GetOrAdd<T>(string key, Func<string, T> callback, int expire = -1)
    {
        if (_cache.TryGetValue(key, out var value) && value is T typed) return typed;
        var result = callback(key);
        if (expire < 0) Set(key, result);
        else Set(key, result, TimeSpan.FromSeconds(expire));
        return result;
    }

    private MemoryCacheEntryOptions Entry(string key, TimeSpan? expire)
    {
        var options = new MemoryCacheEntryOptions { AbsoluteExpirationRelativeToNow = expire };
        options.RegisterPostEvictionCallback((evictedKey, _, reason, _) =>
        {
            if (reason != EvictionReason.Replaced) _keys.TryRemove((string)evictedKey, out _);
        });
        return options;
    }
}
