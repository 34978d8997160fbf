/*
 * Stores product ribbons, their optional category-page and product-page rows, and ribbon pictures
 * through nopCommerce repositories, publishing entity events after writes. A product ribbon owns
 * its page ribbons through ProductRibbonId. Insert stores the ribbon first so its Id can be copied
 * onto those page ribbons, and delete removes them before the ribbon. Listing returns either every
 * ribbon, or only the enabled ones inside their date window at the current time, ordered by
 * Priority. Ribbon pictures are read by id through the static cache, and each picture insert or
 * delete clears every cached entry under the ribbon-picture key prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nop.Core.Caching;
using Nop.Data;
using Nop.Services.Caching;
using Nop.Services.Configuration;
using Nop.Services.Events;
using ObneRia.Nop.Plugins.ProductRibbons.Domain;
using ObneRia.Nop.Scheduling.Helpers;

namespace ObneRia.Nop.Plugins.ProductRibbons.Services
{
    public class ProductRibbonService : IProductRibbonService
    {
        #region Fields

        /// <summary>
        /// This value is the start of the RIBBONPICTURES_BY_ID_KEY template. Removing by this
        /// prefix therefore drops every cached picture-by-id entry at once.
        /// </summary>
        private const string RIBBONPICTURES_PATTERN_KEY = "Nop.ribbonpictures.";

        private readonly IRepository<ProductRibbon> _productRibbonRepository;
        private readonly IRepository<CategoryPageRibbon> _categoryPageRibbonRepository;
        private readonly IRepository<ProductPageRibbon> _productPageRibbonRepository;
        private readonly IRepository<RibbonPicture> _ribbonPictureRepository;
        private readonly IStaticCacheManager _cacheManager;
        private readonly IEventPublisher _eventPublisher;
        private readonly ICurrentStoreDateTimeHelper _currentStoreDateTimeHelper;
        private readonly ISettingService _settingService;
        private readonly ICacheKeyService _cacheKeyService;

        #endregion

        #region Constructor

        public ProductRibbonService(IRepository<ProductRibbon> productRibbonRepository,
            IRepository<CategoryPageRibbon> categoryPageRibbonRepository,
            IRepository<ProductPageRibbon> productPageRibbonRepository,
            IRepository<RibbonPicture> ribbonPictureRepository,
            IStaticCacheManager cacheManager,
            IEventPublisher eventPublisher,
            ICurrentStoreDateTimeHelper currentStoreDateTimeHelper,
            ISettingService settingService,
            ICacheKeyService cacheKeyService)
        {
            this._productRibbonRepository = productRibbonRepository;
            this._categoryPageRibbonRepository = categoryPageRibbonRepository;
            this._productPageRibbonRepository = productPageRibbonRepository;
            this._ribbonPictureRepository = ribbonPictureRepository;
            this._cacheManager = cacheManager;
            this._eventPublisher = eventPublisher;
            this._currentStoreDateTimeHelper = currentStoreDateTimeHelper;
            this._settingService = settingService;
            this._cacheKeyService = cacheKeyService;
        }

        #endregion

        #region Cache properties

        /// <summary>
        /// Gets the cached RibbonPicture object
        /// </summary>
        /// <remarks>
        /// {0} : RibbonPicture identifier
        /// </remarks>
        private static CacheKey RIBBONPICTURES_BY_ID_KEY => new CacheKey("Nop.ribbonpictures.id-{0}");

        #endregion

        #region Methods

        /// <summary>
        /// Inserts a product ribbon, if the page ribbon parameters are provided, a page ribbon is inserted as well
        /// </summary>
        /// <param name="productRibbon">Product ribbon to be inserted</param>
        /// <param name="categoryPageRibbon">Category page ribbon to be inserted</param>
        /// <param name="productPageRibbon">Product page ribbon to be inserted</param>
        public void InsertProductRibbon(ProductRibbon productRibbon, CategoryPageRibbon categoryPageRibbon, ProductPageRibbon productPageRibbon)
        {
            if (productRibbon == null)
            {
                throw new ArgumentNullException("productRibbon");
            }

            // The ribbon is stored before its page ribbons, so productRibbon.Id holds the stored
            // value when it is copied onto them below. A null page ribbon is simply skipped, so a
            // ribbon can be saved with none, one or both of them.
            this._productRibbonRepository.Insert(productRibbon);

            if (categoryPageRibbon != null)
            {
                categoryPageRibbon.ProductRibbonId = productRibbon.Id;

                this._categoryPageRibbonRepository.Insert(categoryPageRibbon);
            }

            if (productPageRibbon != null)
            {
                productPageRibbon.ProductRibbonId = productRibbon.Id;

                this._productPageRibbonRepository.Insert(productPageRibbon);
            }

            // Only one inserted event is raised, and it is for the product ribbon; the page
            // ribbons publish none.
            this._eventPublisher.EntityInserted(productRibbon);
        }

        /// <summary>
        /// Updates a product ribbon and the provided page product ribbons
        /// </summary>
        /// <param name="productRibbon">Product ribbon to be updated</param>
        /// <param name="categoryPageRibbon">Category page ribbon to be updated</param>
        /// <param name="productPageRibbon">Product page ribbon to be udpated</param>
        public void UpdateProductRibbon(ProductRibbon productRibbon, CategoryPageRibbon categoryPageRibbon, ProductPageRibbon productPageRibbon)
        {
            if (productRibbon == null)
            {
                throw new ArgumentNullException("productRibbon");
            }

            this._productRibbonRepository.Update(productRibbon);

            if (categoryPageRibbon != null)
            {
                // Unlike InsertProductRibbon, this method does not set ProductRibbonId here. Page
                // ribbons are saved with whatever link they already carry.
                this._categoryPageRibbonRepository.Update(categoryPageRibbon);
            }

            if (productPageRibbon != null)
            {
                this._productPageRibbonRepository.Update(productPageRibbon);
            }

            // As with insert, only the product ribbon raises an event here; the page ribbon
            // updates publish none.
            this._eventPublisher.EntityUpdated(productRibbon);
        }

        /// <summary>
        /// Updates a product ribbon (and not the page product ribbon)
        /// </summary>
        public void UpdateProductRibbon(ProductRibbon productRibbon)
        {
            if (productRibbon == null)
            {
                throw new ArgumentNullException("productRibbon");
            }

            this._productRibbonRepository.Update(productRibbon);

            this._eventPublisher.EntityUpdated(productRibbon);
        }

        /// <summary>
        /// Deletes a product ribbon and all of it's page product ribbons
        /// </summary>
        /// <param name="productRibbon">Product ribbon to be deleted</param>
        public void DeleteProductRibbon(ProductRibbon productRibbon)
        {
            if (productRibbon == null)
            {
                throw new ArgumentNullException("productRibbon");
            }

            // Delete product page ribbon
            var productPageRibbon = this._productPageRibbonRepository
                .Table
                .FirstOrDefault(x => x.ProductRibbonId == productRibbon.Id);

            // Only the first matching page ribbon of each kind is deleted, and each one raises its
            // own deleted event.
            if (productPageRibbon != null)
            {
                this._productPageRibbonRepository.Delete(productPageRibbon);

                this._eventPublisher.EntityDeleted(productPageRibbon);
            }

            // Delete category page ribbon
            var categoryPageRibbon = this._categoryPageRibbonRepository
                .Table
                .FirstOrDefault(x => x.ProductRibbonId == productRibbon.Id);

            if (categoryPageRibbon != null)
            {
                this._categoryPageRibbonRepository.Delete(categoryPageRibbon);

                this._eventPublisher.EntityDeleted(categoryPageRibbon);
            }

            // Finally, delete a product ribbon
            this._productRibbonRepository.Delete(productRibbon);

            // Page ribbons are removed before their owner, and the deleted events fire in the same
            // order: product page, then category page, then the product ribbon.
            this._eventPublisher.EntityDeleted(productRibbon);
        }

        /// <summary>
        /// Gets all product ribbons
        /// </summary>
        public List<ProductRibbon> GetAllProductRibbons()
        {
            // Loads the whole table with no filter and no ordering; an empty table gives an empty
            // list.
            var query = from pr in this._productRibbonRepository.Table
                        select pr;

            var productRibbons = query.ToList();

            return productRibbons;
        }

        /// <summary>
        /// Gets all enabled and not expired product ribbons
        /// </summary>
        public List<ProductRibbon> GetAllAvailableProductRibbons()
        {
            // This scheduling setting picks the clock. When it is true, dates are compared with
            // the store's local time; when it is false, or missing (the default passed is false),
            // they are compared with UTC. FromDate and ToDate only filter correctly if they are
            // stored in the same time base.
            var isStoreTimeZoneUsed = this._settingService.GetSettingByKey("ObneRia.Scheduling.UseStoreTimeZone", false);

            var currentTime = isStoreTimeZoneUsed ? this._currentStoreDateTimeHelper.CurrentStoreTimeNow() : DateTime.UtcNow;

            // A missing bound leaves that side open, and both bounds are inclusive. For example,
            // with FromDate 10:00 and ToDate 12:00, a currentTime of 12:00 keeps the ribbon and
            // 12:01 drops it. Ribbons with lower Priority values come first.
            var query = from pr in this._productRibbonRepository.Table
                        where pr.Enabled &&
                              (!pr.FromDate.HasValue || pr.FromDate.Value <= currentTime) &&
                              (!pr.ToDate.HasValue || pr.ToDate.Value >= currentTime)
                        orderby pr.Priority
                        select pr;

            var productRibbons = query.ToList();

            return productRibbons;
        }

        /// <summary>
        /// Reads straight from the repository without caching, unlike GetRibbonPictureById.
        /// </summary>
        public ProductRibbon GetProductRibbonById(int productRibbonId)
        {
            return this._productRibbonRepository.GetById(productRibbonId);
        }

        /// <summary>
        /// Returns the first category page ribbon linked to this product ribbon, or null when there
        /// is none.
        /// </summary>
        public CategoryPageRibbon GetCategoryPageRibbonByProductRibbonId(int productRibbonId)
        {
            return this._categoryPageRibbonRepository
                .Table
                .Where(cpr => cpr.ProductRibbonId == productRibbonId)
                .FirstOrDefault();
        }

        /// <summary>
        /// Returns the first product page ribbon linked to this product ribbon, or null when there
        /// is none.
        /// </summary>
        public ProductPageRibbon GetProductPageRibbonByProductRibbonId(int productRibbonId)
        {
            var productPageRibbon = this._productPageRibbonRepository.Table
                .Where(ppr => ppr.ProductRibbonId == productRibbonId)
                .FirstOrDefault();
            return productPageRibbon;
        }

        public void InsertRibbonPicture(RibbonPicture ribbonPicture)
        {
            if (ribbonPicture == null)
            {
                throw new ArgumentNullException("ribbonPicture");
            }

            this._ribbonPictureRepository.Insert(ribbonPicture);

            this._eventPublisher.EntityInserted(ribbonPicture);

            // The cache is cleared after the write and the event, so the next GetRibbonPictureById
            // call reloads from the repository.
            this._cacheManager.RemoveByPrefix(RIBBONPICTURES_PATTERN_KEY);
        }

        public void DeleteRibbonPicture(RibbonPicture ribbonPicture)
        {
            if (ribbonPicture == null)
            {
                throw new ArgumentNullException("ribbonPicture");
            }

            this._ribbonPictureRepository.Delete(ribbonPicture);

            this._eventPublisher.EntityDeleted(ribbonPicture);

            // This clears the same prefix as insert, so a deleted picture is not served from the
            // cache afterwards.
            this._cacheManager.RemoveByPrefix(RIBBONPICTURES_PATTERN_KEY);
        }

        /// <summary>
        /// Returns all pictures with no caching and no ordering.
        /// </summary>
        public List<RibbonPicture> GetAllRibbonPictures()
        {
            var query = from rp in this._ribbonPictureRepository.Table
                        select rp;

            var images = query.ToList();

            return images;
        }

        public RibbonPicture GetRibbonPictureById(int? ribbonPictureId)
        {
            // Null and 0 both return null at once, without touching the cache or the repository.
            if (!ribbonPictureId.HasValue || ribbonPictureId == 0)
            {
                return null;
            }

            // The id fills the {0} placeholder; for example, id 5 gives the key
            // Nop.ribbonpictures.id-5, which falls under RIBBONPICTURES_PATTERN_KEY.
            var key = this._cacheKeyService.PrepareKeyForDefaultCache(RIBBONPICTURES_BY_ID_KEY, ribbonPictureId.Value);

            // On a cache miss, the repository lookup runs and its result is stored under the key.
            // It stays there until a picture insert or delete clears the prefix, or the cache
            // drops it.
            return this._cacheManager.Get(key, () => this._ribbonPictureRepository.GetById(ribbonPictureId.Value));
        }

        #endregion
    }
}
