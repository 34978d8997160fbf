// Stand-in for the async LINQ helpers that nopCommerce brings (WhereAwait, SelectAwait and the
// async IQueryable terminals), over the framework's IAsyncEnumerable.
namespace System.Linq;

public static class NopAsyncLinqExtensions
{
    public static async IAsyncEnumerable<T> WhereAwait<T>(this IEnumerable<T> source, Func<T, Task<bool>> predicate)
    {
        foreach (var item in source)
            if (await predicate(item))
                yield return item;
    }

    public static async IAsyncEnumerable<T> WhereAwait<T>(this IAsyncEnumerable<T> source, Func<T, Task<bool>> predicate)
    {
        await foreach (var item in source)
            if (await predicate(item))
                yield return item;
    }

    public static async IAsyncEnumerable<TResult> SelectAwait<T, TResult>(this IEnumerable<T> source, Func<T, Task<TResult>> selector)
    {
        foreach (var item in source)
            yield return await selector(item);
    }

    /// <summary>
    /// Runs the query synchronously, whereas LinqToDB's ToListAsync executes it against the
    /// database asynchronously.
    /// </summary>
    public static Task<List<T>> ToListAsync<T>(this IQueryable<T> source) => Task.FromResult(source.ToList());

    public static Task<T> FirstOrDefaultAsync<T>(this IQueryable<T> source) => Task.FromResult(source.FirstOrDefault());
}
