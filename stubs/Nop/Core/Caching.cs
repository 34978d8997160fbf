// Stand-in for nopCommerce's Nop.Core.Caching: cache keys with prefixes and the static cache
// manager, kept in memory.
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;

namespace Nop.Core.Caching;

public class CacheKey
{
    public CacheKey(string key, params string[] prefixes)
    {
        Key = key;
        Prefixes = prefixes.ToList();
    }

    public string Key { get; protected set; }
    public List<string> Prefixes { get; protected set; }
}

public interface IStaticCacheManager
{
    CacheKey PrepareKeyForDefaultCache(CacheKey cacheKey, params object[] cacheKeyParameters);
    Task<T> GetAsync<T>(CacheKey key, Func<Task<T>> acquire);
    Task RemoveByPrefixAsync(string prefix);
    void RemoveByPrefix(string prefix);
}

public class MemoryStaticCacheManager : IStaticCacheManager
{
    private readonly ConcurrentDictionary<string, (object Value, List<string> Prefixes)> _items = new();

    public CacheKey PrepareKeyForDefaultCache(CacheKey cacheKey, params object[] cacheKeyParameters)
    {
        var parameters = cacheKeyParameters.Select(ToKeyPart).ToArray();
        return new CacheKey(string.Format(CultureInfo.InvariantCulture, cacheKey.Key, parameters), cacheKey.Prefixes.ToArray());
    }

    /// <summary>
    /// Entries stay until removed by prefix, because no cache time is kept; in nopCommerce each
    /// cache key carries a cache time, after which its entry expires.
    /// </summary>
    public async Task<T> GetAsync<T>(CacheKey key, Func<Task<T>> acquire)
    {
        if (_items.TryGetValue(key.Key, out var item))
            return (T)item.Value;
        var value = await acquire();
        if (value is not null)
            _items[key.Key] = (value, key.Prefixes);
        return value;
    }

    public Task RemoveByPrefixAsync(string prefix)
    {
        RemoveByPrefix(prefix);
        return Task.CompletedTask;
    }

    public void RemoveByPrefix(string prefix)
    {
        foreach (var entry in _items)
        {
            if (entry.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
                || entry.Value.Prefixes.Any(p => p.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)))
                _items.TryRemove(entry.Key, out _);
        }
    }

    private static object ToKeyPart(object parameter) => parameter switch
    {
        null => "null",
        string text => text,
        BaseEntity entity => entity.Id,
        IEnumerable values => string.Join(", ", values.Cast<object>().Select(ToKeyPart)),
        decimal number => number.ToString(CultureInfo.InvariantCulture),
        _ => parameter
    };
}
