/*
 * Clears the ribbon cache whenever a ProductRibbon is inserted, updated or deleted, or a Product
 * is updated. Every handler removes all keys starting with ProductRibbonsBaseCacheKey, so cached
 * ribbon results are rebuilt on the next read instead of being served stale. Changes to
 * page-ribbon entities, and product inserts or deletes, are not handled here.
 */
namespace ObneRia.Nop.Plugins.ProductRibbons.Infrastructure.Cache
{
    using global::Nop.Core.Caching;
    using global::Nop.Core.Domain.Catalog;
    using global::Nop.Core.Events;
    using global::Nop.Services.Events;
    using ObneRia.Nop.Plugins.ProductRibbons.Domain;
    using ObneRia.Nop.Plugins.ProductRibbons.Infrastructure.Constants;

    public class ProductRibbonsCacheEventConsumer : 
        IConsumer<EntityInsertedEvent<ProductRibbon>>, 
        IConsumer<EntityDeletedEvent<ProductRibbon>>, 
        IConsumer<EntityUpdatedEvent<ProductRibbon>>, 
        IConsumer<EntityUpdatedEvent<Product>>
    {
        /// <summary>
        /// Static cache shared with the code that stores ribbon results under the same key prefix.
        /// </summary>
        private readonly IStaticCacheManager _staticCacheManager;

        public ProductRibbonsCacheEventConsumer(IStaticCacheManager staticCacheManager)
        {
            this._staticCacheManager = staticCacheManager;
        }

        public void HandleEvent(EntityInsertedEvent<ProductRibbon> eventMessage)
        {
            this._staticCacheManager.RemoveByPrefix(CacheKeys.ProductRibbonsBaseCacheKey);
        }

        public void HandleEvent(EntityDeletedEvent<ProductRibbon> eventMessage)
        {
            this._staticCacheManager.RemoveByPrefix(CacheKeys.ProductRibbonsBaseCacheKey);
        }

        public void HandleEvent(EntityUpdatedEvent<ProductRibbon> eventMessage)
        {
            this._staticCacheManager.RemoveByPrefix(CacheKeys.ProductRibbonsBaseCacheKey);
        }

        /// <summary>
        /// A product edit can change the ribbon result cached for that product. The whole prefix is
        /// cleared, not only that product's keys.
        /// </summary>
        public void HandleEvent(EntityUpdatedEvent<Product> eventMessage)
        {
            this._staticCacheManager.RemoveByPrefix(CacheKeys.ProductRibbonsBaseCacheKey);
        }
    }
}
