/*
 * Cache key definitions for ribbon models.
 */
using Nop.Core.Caching;

namespace ObneRia.Nop.Plugins.ProductRibbons.Infrastructure.Constants;

public class CacheKeys
{
    public const string ProductRibbonsBaseCacheKey = "nop.pres.norveria.productribbons";

    /// <summary>
    /// Each access returns a new key with eight placeholders, and the base key serves as its
    /// removal prefix.
    /// </summary>
    public static CacheKey ProductRibbonsRibbonsModelCacheKey => new CacheKey("nop.pres.norveria.productribbons{0}-{1}-{2}-{3}-{4}-{5}-{6}-{7}", ProductRibbonsBaseCacheKey);
}
