/*
 * Answers the storefront request for which ribbons to draw on a product page and on the product
 * tiles of a category page. The POST action builds a cache key from the requested product ids and
 * the customer, store, language, currency and connection context. Only on a cache miss does it run
 * the ribbon evaluation. That evaluation loads store-authorized ribbons in priority order and
 * tests each ribbon per product through CheckCondition. Matches go to the category-page or
 * product-page preparer, and each appends an entry to one shared ProductRibbonsPublicModel, which
 * is then rendered as a partial view.
 */
using ObneRia.Nop.Conditions.Domain;
using ObneRia.Nop.Conditions.Domain.FakeEntity;
using ObneRia.Nop.Conditions.Helpers;
using ObneRia.Nop.Conditions.Services;
using ObneRia.Nop.Framework.Controllers;
using ObneRia.Nop.Plugins.ProductRibbons.Domain;
using ObneRia.Nop.Plugins.ProductRibbons.Extensions;
using ObneRia.Nop.Plugins.ProductRibbons.Infrastructure.Constants;
using ObneRia.Nop.Plugins.ProductRibbons.Models;
using ObneRia.Nop.Plugins.ProductRibbons.Services;
using ObneRia.Nop.Plugins.ProductRibbons.TokenManager;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Media;
using Nop.Services.Catalog;
using Nop.Services.Localization;
using Nop.Services.Media;
using Nop.Services.Seo;
using Nop.Services.Stores;
using System.Collections.Generic;
using System.Linq;

namespace ObneRia.Nop.Plugins.ProductRibbons.Controllers
{
    /// <summary>
    /// CacheKeyService, CustomerService, LocalizationService and UrlRecordService are used through
    /// this and are not declared in this class, so they come from the base controller.
    /// </summary>
    public class ProductRibbonsController : BasenorveRiaPublicController
    {
        #region Fields

        private readonly IConditionChecker _conditionChecker;
        private readonly IConditionService _conditionService;
        private readonly IPictureService _pictureService;
        private readonly IProductRibbonService _productRibbonService;
        private readonly IProductRibbonsTokenManager _productRibbonsTokenManager;
        private readonly IProductService _productService;
        /// <summary>
        /// Holds the ProductRibbonsPublicModel built by the POST action, so repeated requests with
        /// the same key skip the whole ribbon evaluation.
        /// </summary>
        private readonly IStaticCacheManager _staticCacheManager;
        private readonly IStoreContext _storeContext;
        private readonly IStoreMappingService _storeMappingService;
        private readonly IWebHelper _webHelper;
        private readonly IWorkContext _workContext;

        #endregion

        #region Ctor

        public ProductRibbonsController(
            IConditionChecker conditionChecker,
            IConditionService conditionService,
            IPictureService pictureService,
            IProductRibbonService productRibbonService,
            IProductRibbonsTokenManager productRibbonsTokenManager,
            IProductService productService,
            IStaticCacheManager staticCacheManager,
            IStoreContext storeContext,
            IStoreMappingService storeMappingService,
            IWebHelper webHelper,
            IWorkContext workContext)
        {
            this._conditionChecker = conditionChecker;
            this._conditionService = conditionService;
            this._pictureService = pictureService;
            this._productRibbonService = productRibbonService;
            this._productRibbonsTokenManager = productRibbonsTokenManager;
            this._productService = productService;
            this._storeContext = storeContext;
            this._staticCacheManager = staticCacheManager;
            this._storeMappingService = storeMappingService;
            this._webHelper = webHelper;
            this._workContext = workContext;
        }

        #endregion

        #region Methods

        //In the public site we don't need the GET method and it is only added to prevent errors in case access is made to it
        [HttpGet]
        public ActionResult RetrieveProductRibbons()
        {
            return new EmptyResult();
        }

        [HttpPost]
        public ActionResult RetrieveProductRibbons([FromBody] ProductRibbonsInfoModel model)
        {
            // When no model is bound from the body, nothing is evaluated or cached and an empty
            // response is returned.
            if (model == null)
            {
                return new EmptyResult();
            }

            //We need the string of category page ids to be in the cache key because the page might change without the identity of the current customer getting changed
            var categoryPageIdsAsString = string.Empty;

            if (model.CategoryPageIds != null)
            {
                // For ids [12, 7, 12] this part of the key becomes "12, 7, 12". Order and
                // duplicates are kept, so the same ids sent in another order get their own cache
                // entry.
                categoryPageIdsAsString = string.Join(", ", model.CategoryPageIds);
            }

            var customer = this._workContext.CurrentCustomer;

            // A change in any of these values produces a separate cached model rather than reusing
            // another context's ribbons. The values are the customer, role ids, requested ids,
            // product page, store, language, currency and HTTPS state.
            var cacheKey = this.CacheKeyService.PrepareKeyForDefaultCache(
                Plugins.ProductRibbons.Infrastructure.Constants.CacheKeys.ProductRibbonsRibbonsModelCacheKey,
                customer.Id,
                this.CustomerService.GetCustomerRoleIds(customer),
                categoryPageIdsAsString,
                model.ProductPageId,
                this._storeContext.CurrentStore.Id,
                this._workContext.WorkingLanguage.Id,
                this._workContext.WorkingCurrency.Id,
                this._webHelper.IsCurrentConnectionSecured());

            // The factory runs only when the key is not cached. It checks conditions against the
            // customer captured above, which is why the customer id is part of the key.
            var productRibbonsModel = this._staticCacheManager.Get(cacheKey, () =>
            {
                // Ribbons the store mapping does not authorize for the current store are dropped.
                // The rest are sorted by ascending Priority, so a ribbon with Priority 1 is tested
                // before one with Priority 5.
                var productRibbons = this._productRibbonService
                    .GetAllAvailableProductRibbons()
                    .Where(pr => this._storeMappingService.Authorize(pr))
                    .OrderBy(pr => pr.Priority)
                    .ToList();

                var productRibbonModel = new ProductRibbonsPublicModel();

                // Stays empty when no category ids were sent, so GetProductsByIds then receives an
                // empty array.
                var categoryPageIds = Enumerable.Empty<int>();

                if (model.CategoryPageIds != null && model.CategoryPageIds.Length > 0)
                {
                    //Since it is possible for there to be the same ids more than once we need to select the distinct ones because otherwise it will throw an exception.
                    categoryPageIds = model.CategoryPageIds.Distinct();
                }

                var products = this._productService.GetProductsByIds(categoryPageIds.ToArray());
                // Looked up even when ProductPageId is zero. The product-page loop below checks
                // for a missing product before using it.
                var productPage = this._productService.GetProductById(model.ProductPageId);

                // Check the ribbon for each product SAID -> This is a category page
                foreach (var product in products)
                {
                    // Check if we have a condition set for this ribbon
                    foreach (var productRibbon in productRibbons)
                    {
                        // Each product is tested against every ribbon in priority order, so one
                        // product can collect several ribbons. A ribbon with no stored condition
                        // is never applied, because CheckCondition returns false for it.
                        if (CheckCondition(productRibbon, product, customer))
                        {
                            PrepareCategoryPageRibbonModel(productRibbon, product, productRibbonModel);

                            // Stop processing if the current product ribbon is the "last" one
                            if (productRibbon.StopAddingRibbonsAftherThisOneIsAdded)
                            {
                                // The break leaves only the ribbon loop for the current product,
                                // and the next product starts again from the first ribbon. For
                                // example, ribbons A (Priority 1, stop flag) and B (Priority 2)
                                // both matching product 10 give product 10 only A.
                                break;
                            }
                        }
                    }
                }

                // Check the ribbon for the product SAID -> This is a product page
                foreach (var productRibbon in productRibbons)
                {
                    // ProductPageId of zero or less, or one that names no product, means there is no
                    // product page. The check comes first so CheckCondition is never called for it.
                    if (model.ProductPageId > 0 && productPage != null && CheckCondition(productRibbon, productPage, customer))
                    {
                        PrepareProductPageRibbonModel(productRibbon, productPage, productRibbonModel);

                        // Stop processing if the current product ribbon is the "last" one
                        if (productRibbon.StopAddingRibbonsAftherThisOneIsAdded)
                        {
                            // Same rule as the category loop: the first matching ribbon flagged to
                            // stop ends the evaluation for the product page, so no lower-priority
                            // ribbon is added after it.
                            break;
                        }
                    }
                }

                // This model is what gets cached under the key, even when no ribbon matched and it
                // holds no entries.
                return productRibbonModel;
            });

            // Cached and freshly built models are rendered through the same partial view.
            return this.PartialView("ProductRibbonsHtml", productRibbonsModel);
        }

        #endregion

        #region Condition code

        /// <summary>
        /// Looks up the condition stored for this ribbon's id under the plugin's entity type. The
        /// result is true only when that condition exists and the condition checker accepts it. The
        /// checker's inputs are the customer, the product and a ProductSpecification wrapping that
        /// product. With no stored condition the result stays false.
        /// </summary>
        private bool CheckCondition(ProductRibbon productRibbon, Product product, Customer customer)
        {
            var result = false;

            var condition = this._conditionService.GetConditionByEntityTypeAndEntityId(
                Plugin.EntityType,
                productRibbon.Id,
                true);

            if (condition != null)
            {
                var productSpecification = new ProductSpecification(product);

                var conditionParameters = new List<BaseEntity> {customer, product, productSpecification,};

                result = this._conditionChecker.Check(condition, conditionParameters);
            }

            return result;
        }

        #endregion

        #region CategoryPage

        /// <summary>
        /// Adds one ProductRibbonModel that carries only the category-page ribbon for the given
        /// product. Nothing is added when that ribbon's category-page settings are disabled. The
        /// text is the ribbon's localized text passed through the token manager together with the
        /// product.
        /// </summary>
        private void PrepareCategoryPageRibbonModel(
            ProductRibbon productRibbon,
            Product product,
            ProductRibbonsPublicModel model)
        {
            var productCategoryRibbon =
                this._productRibbonService.GetCategoryPageRibbonByProductRibbonId(productRibbon.Id);

            if (productCategoryRibbon.Enabled == false)
            {
                return;
            }

            var productRibbonModel = new ProductRibbonModel();

            // ToModel carries over the stored settings. The ids, text, picture URL, SEO name and
            // Name set next are per-product or per-request values.
            var categoryPageRibbonModel = productCategoryRibbon.ToModel();
            categoryPageRibbonModel.ProductId = product.Id;
            categoryPageRibbonModel.ProductRibbonId = productRibbon.Id;
            categoryPageRibbonModel.Text = this._productRibbonsTokenManager.GetRibbonTextDataString(
                product,
                this.LocalizationService.GetLocalized(productCategoryRibbon, x => x.Text));
            // A PictureId of null or 0 means no picture. Otherwise it names a ribbon picture
            // record whose own PictureId is the media picture. Ribbon picture 3 pointing at media
            // picture 41 yields the URL of picture 41, while a missing record yields 0 and no URL
            // is set.
            if (productCategoryRibbon.PictureId.HasValue && productCategoryRibbon.PictureId.Value != 0)
            {
                var picture = this._productRibbonService.GetRibbonPictureById(productCategoryRibbon.PictureId)?.PictureId ?? 0;

                if (picture > 0)
                {
                    var pictureUrl = this._pictureService.GetPictureUrl(picture, showDefaultPicture: true, storeLocation: null, defaultPictureType: PictureType.Entity);

                    if (pictureUrl != null)
                    {
                        categoryPageRibbonModel.RibbonPictureModel.PictureUrl = pictureUrl;
                    }
                }
            }

            categoryPageRibbonModel.ProductSeName = this.UrlRecordService.GetSeName(product);
            categoryPageRibbonModel.Name = productRibbon.Name;

            productRibbonModel.CategoryPageRibbon = categoryPageRibbonModel;

            // Entries are appended in processing order: product order first, then ribbon priority
            // within each product.
            model.ProductRibbonModels.Add(productRibbonModel);
        }


        #endregion

        #region ProductPage

        /// <summary>
        /// Works like PrepareCategoryPageRibbonModel but uses the ribbon's product-page settings,
        /// and sets only ProductPageRibbon on the added entry.
        /// </summary>
        private void PrepareProductPageRibbonModel(
            ProductRibbon productRibbon,
            Product product,
            ProductRibbonsPublicModel model)
        {
            var productPageRibbon = this._productRibbonService.GetProductPageRibbonByProductRibbonId(productRibbon.Id);

            if (productPageRibbon.Enabled == false)
            {
                return;
            }

            var productRibbonModel = new ProductRibbonModel();

            var productPageRibbonModel = productPageRibbon.ToModel();
            productPageRibbonModel.ProductId = product.Id;
            productPageRibbonModel.ProductRibbonId = productRibbon.Id;
            productPageRibbonModel.Text = this._productRibbonsTokenManager.GetRibbonTextDataString(product,
                this.LocalizationService.GetLocalized(productPageRibbon, x => x.Text));
            if (productPageRibbon.PictureId.HasValue && productPageRibbon.PictureId.Value != 0)
            {
                var picture = this._productRibbonService.GetRibbonPictureById(productPageRibbonModel.PictureId)?.PictureId ?? 0;

                if (picture > 0)
                {
                    var pictureUrl = this._pictureService.GetPictureUrl(picture, showDefaultPicture: true, storeLocation: null, defaultPictureType: PictureType.Entity);

                    if (pictureUrl != null)
                    {
                        productPageRibbonModel.RibbonPictureModel.PictureUrl = pictureUrl;
                    }
                }
            }

            productPageRibbonModel.ProductSeName = this.UrlRecordService.GetSeName(product);
            productPageRibbonModel.Name = productRibbon.Name;

            productRibbonModel.ProductPageRibbon = productPageRibbonModel;

            // Product-page entries are appended after all category-page entries, since this loop
            // runs after the category loop.
            model.ProductRibbonModels.Add(productRibbonModel);
        }

        #endregion
    }
}
