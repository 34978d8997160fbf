/*
 * Holds the prefix shared by all ribbon cache keys and a key template with eight placeholders. The
 * template also registers that prefix, so RemoveByPrefix can clear it.
 */
using Nop.Core.Caching;

namespace ObneRia.Nop.Plugins.ProductRibbons.Infrastructure.Constants
{
    public class CacheKeys
    {
        public const string ProductRibbonsBaseCacheKey = "nop.pres.norveria.productribbons";

        public static CacheKey ProductRibbonsRibbonsModelCacheKey => new CacheKey(
            ProductRibbonsBaseCacheKey + "{0}-{1}-{2}-{3}-{4}-{5}-{6}-{7}",
            ProductRibbonsBaseCacheKey);
    }
}
