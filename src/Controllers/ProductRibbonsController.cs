/*
 * Answers a storefront POST that lists the product ids shown on a category page and an optional
 * product detail page id, and returns a rendered partial of the ribbons that match. Ribbons
 * allowed in the current store are walked in ascending Priority order. Each one is tested against
 * its stored condition with the customer and product, and each ribbon that passes adds its
 * category-page or product-page variant to one shared model. The whole model is cached under a key
 * built from the customer, their roles, the requested ids, store, language, currency and
 * connection security. On a cache hit, the ribbon queries, condition checks, token replacement and
 * picture lookups are all skipped.
 */
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Services.Catalog;
using Nop.Services.Media;
using Nop.Services.Security;
using Nop.Services.Seo;
using Nop.Services.Stores;
using ObneRia.Nop.Conditions.Helpers;
using ObneRia.Nop.Conditions.Services;
using ObneRia.Nop.Framework.Controllers;
using ObneRia.Nop.Plugins.ProductRibbons.Domain;
using ObneRia.Nop.Plugins.ProductRibbons.Extensions;
using Constants = ObneRia.Nop.Plugins.ProductRibbons.Infrastructure.Constants;
using ObneRia.Nop.Plugins.ProductRibbons.Models;
using ObneRia.Nop.Plugins.ProductRibbons.Services;
using ObneRia.Nop.Plugins.ProductRibbons.TokenManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ObneRia.Nop.Plugins.ProductRibbons.Controllers
{
    public class ProductRibbonsController : BasenorveRiaPublicController
    {
        #region Fields

        /// <summary>
        /// The condition service loads the stored condition for a ribbon, and the checker evaluates
        /// it against the customer and product entities.
        /// </summary>
        private readonly IConditionChecker _conditionChecker;
        private readonly IConditionService _conditionService;
        private readonly IPictureService _pictureService;
        private readonly IProductRibbonService _productRibbonService;
        private readonly IProductRibbonsTokenManager _productRibbonsTokenManager;
        private readonly IProductService _productService;
        private readonly IStaticCacheManager _staticCacheManager;
        private readonly IStoreContext _storeContext;
        private readonly IStoreMappingService _storeMappingService;
        private readonly IWebHelper _webHelper;
        private readonly IWorkContext _workContext;

        #endregion

        #region Constructor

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
            _conditionChecker = conditionChecker;
            _conditionService = conditionService;
            _pictureService = pictureService;
            _productRibbonService = productRibbonService;
            _productRibbonsTokenManager = productRibbonsTokenManager;
            _productService = productService;
            _staticCacheManager = staticCacheManager;
            _storeContext = storeContext;
            _storeMappingService = storeMappingService;
            _webHelper = webHelper;
            _workContext = workContext;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The GET overload renders nothing; ribbons are only produced for a POST that carries a
        /// JSON body.
        /// </summary>
        [HttpGet]
        public ActionResult RetrieveProductRibbons()
        {
            return new EmptyResult();
        }

        [HttpPost]
        public async Task<ActionResult> RetrieveProductRibbons([FromBody] ProductRibbonsInfoModel model)
        {
            // A null model renders nothing rather than an empty ribbon partial.
            if (model == null)
            {
                return new EmptyResult();
            }

            var categoryPageIdsString = string.Empty;

            var customer = await _workContext.GetCurrentCustomerAsync();

            // The ids are joined in request order with duplicates kept. So [12, 7, 12] gives the
            // key part "12, 7, 12", and [7, 12] makes a separate cache entry even though [12, 7]
            // renders the same products.
            if (model.CategoryPageIds != null)
            {
                categoryPageIdsString = string.Join(", ", model.CategoryPageIds);
            }

            // Customer and role ids, the requested ids, store, language, currency and the HTTPS
            // flag all take part in the key. Two requests share a cached model only when every one
            // of these matches.
            var cacheKey = StaticCacheManager.PrepareKeyForDefaultCache(Constants.CacheKeys.ProductRibbonsRibbonsModelCacheKey,
                    customer.Id,
                    await CustomerService.GetCustomerRoleIdsAsync(customer),
                    categoryPageIdsString,
                    model.ProductPageId,
                    (await _storeContext.GetCurrentStoreAsync()).Id,
                    (await _workContext.GetWorkingLanguageAsync()).Id,
                    (await _workContext.GetWorkingCurrencyAsync()).Id,
                    _webHelper.IsCurrentConnectionSecured());

            var ribbonsModel = await _staticCacheManager.GetAsync(cacheKey, async () =>
            {
                // Store mapping is checked for each ribbon before ordering. Ascending Priority
                // means lower numbers are tried first, which is what lets a ribbon with the stop
                // flag keep later ones off the same product.
                var productRibbons = await (await _productRibbonService.GetAllAvailableProductRibbonsAsync())
                    .WhereAwait(async pr => await _storeMappingService.AuthorizeAsync(pr))
                    .OrderBy(pr => pr.Priority)
                    .ToListAsync();
                var productRibbonsPublicModel = new ProductRibbonsPublicModel();

                var categoryPageIds = Enumerable.Empty<int>();

                // Duplicate ids are removed so that a product listed twice gets its ribbons only
                // once. With no ids, the empty array yields no products and so no category-page
                // ribbons.
                if (model.CategoryPageIds != null && model.CategoryPageIds.Length > 0)
                {
                    categoryPageIds = model.CategoryPageIds.Distinct();
                }

                var products = await _productService.GetProductsByIdsAsync(categoryPageIds.ToArray());

                // Loaded even when ProductPageId is zero; it is only used below when ProductPageId
                // is positive.
                var productPage = await _productService.GetProductByIdAsync(model.ProductPageId);

                foreach (var product in products)
                {
                    // Each product restarts the ribbon list, so the stop flag only ends the search
                    // for the current product.
                    foreach (var productRibbon in productRibbons)
                    {
                        var checkCondition = await CheckConditionAsync(productRibbon, product, customer);

                        if (!checkCondition)
                        {
                            continue;
                        }

                        await PrepareCategoryPageRibbonModelAsync(productRibbon, product, productRibbonsPublicModel);

                        // The break follows the prepare call whether or not the category-page
                        // variant is enabled, so a passing ribbon with the stop flag blocks later
                        // ones even when it adds nothing. Example: with priorities 1, 5 and 9 and
                        // the stop flag on 5, if 5 passes then 9 is never checked for that
                        // product.
                        if (productRibbon.StopAddingRibbonsAftherThisOneIsAdded)
                        {
                            break;
                        }
                    }
                }

                // Product-page ribbons go into the same model list as the category-page ones. When
                // ProductPageId is zero or negative, or names no product, the loop runs but adds
                // nothing.
                foreach (var productRibbon in productRibbons)
                {
                    if (model.ProductPageId > 0 && productPage != null)
                    {
                        var checkCondition = await CheckConditionAsync(productRibbon, productPage, customer);

                        if (!checkCondition)
                        {
                            continue;
                        }

                        await PrepareProductPageRibbonModelAsync(productRibbon, productPage, productRibbonsPublicModel);

                        if (productRibbon.StopAddingRibbonsAftherThisOneIsAdded)
                        {
                            break;
                        }
                    }
                }

                return productRibbonsPublicModel;
            });

            // On a cache hit the factory is not run and the stored model is rendered as it is.
            return PartialView(Constants.Views.ViewProductRibbonsHtml, ribbonsModel);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Returns false when the ribbon has no condition, so a ribbon without one is never shown.
        /// The checker receives the customer, the product, and a ProductSpecification wrapper built
        /// from the same product.
        /// </summary>
        private async Task<bool> CheckConditionAsync(ProductRibbon productRibbon, Product product, Customer customer)
        {
            var checkCondition = false;

            var condition = await _conditionService.GetConditionByEntityTypeAndEntityIdAsync(Constants.Plugin.EntityType, productRibbon.Id, true);

            if (condition != null)
            {
                var productSpecific = new Conditions.Domain.FakeEntity.ProductSpecification(product);

                var entities = new List<BaseEntity>
                    {
                        customer,
                        product,
                        productSpecific
                    };

                checkCondition = await _conditionChecker.CheckAsync(condition, entities);
            }

            return checkCondition;
        }

        /// <summary>
        /// Builds one ProductRibbonModel that holds only the category-page variant and appends it
        /// to the shared model. A disabled variant adds nothing.
        /// </summary>
        private async Task PrepareCategoryPageRibbonModelAsync(ProductRibbon productRibbon, Product product, ProductRibbonsPublicModel model)
        {
            var categoryPageRibbon = await _productRibbonService.GetCategoryPageRibbonByProductRibbonIdAsync(productRibbon.Id);

            if (categoryPageRibbon.Enabled)
            {
                var productRibbonModel = new ProductRibbonModel();
                var categoryPageRibbonModel = categoryPageRibbon.ToModel();

                categoryPageRibbonModel.ProductId = product.Id;
                categoryPageRibbonModel.ProductRibbonId = productRibbon.Id;

                // The text is localized for the working language, then passed through the token
                // manager together with the product before it is stored.
                categoryPageRibbonModel.Text = await _productRibbonsTokenManager.GetRibbonTextDataStringAsync(product, await LocalizationService.GetLocalizedAsync(categoryPageRibbon, x => x.Text));

                // PictureId refers to a ribbon picture record, whose own PictureId is the media
                // picture. Both zero and null skip the lookup.
                if (categoryPageRibbon.PictureId != 0 && categoryPageRibbon.PictureId != null)
                {
                    var pictureId = (await _productRibbonService.GetRibbonPictureByIdAsync(categoryPageRibbon.PictureId))?.PictureId;

                    // Comparing the nullable id gives false when the ribbon picture record was not
                    // found, so a missing record leaves PictureUrl unset.
                    if (pictureId > 0)
                    {
                        var pictureUrl = await _pictureService.GetPictureUrlAsync(pictureId.Value);

                        if (pictureUrl != null)
                        {
                            categoryPageRibbonModel.RibbonPictureModel.PictureUrl = pictureUrl;
                        }
                    }
                }

                categoryPageRibbonModel.ProductSeName = await UrlRecordService.GetSeNameAsync(product);
                // The ribbon's own Name is copied onto the variant model, next to the product's
                // SEO name.
                categoryPageRibbonModel.Name = productRibbon.Name;

                productRibbonModel.CategoryPageRibbon = categoryPageRibbonModel;

                model.ProductRibbonModels.Add(productRibbonModel);
            }
        }

        /// <summary>
        /// Mirrors the category-page method for the product-page variant, filling ProductPageRibbon
        /// instead of CategoryPageRibbon.
        /// </summary>
        private async Task PrepareProductPageRibbonModelAsync(ProductRibbon productRibbon, Product product, ProductRibbonsPublicModel model)
        {
            var productPageRibbon = await _productRibbonService.GetProductPageRibbonByProductRibbonIdAsync(productRibbon.Id);

            if (productPageRibbon.Enabled)
            {
                var productRibbonModel = new ProductRibbonModel();
                var productPageRibbonModel = productPageRibbon.ToModel();

                productPageRibbonModel.ProductId = product.Id;
                productPageRibbonModel.ProductRibbonId = productRibbon.Id;

                productPageRibbonModel.Text = await _productRibbonsTokenManager.GetRibbonTextDataStringAsync(product, await LocalizationService.GetLocalizedAsync(productPageRibbon, x => x.Text));

                // Uses the same two-step picture resolution as for category pages: first the
                // ribbon picture record, then its media picture id, then the URL.
                if (productPageRibbon.PictureId != 0 && productPageRibbon.PictureId != null)
                {
                    var pictureId = (await _productRibbonService.GetRibbonPictureByIdAsync(productPageRibbonModel.PictureId))?.PictureId;

                    if (pictureId > 0)
                    {
                        var pictureUrl = await _pictureService.GetPictureUrlAsync(pictureId.Value);

                        if (pictureUrl != null)
                        {
                            productPageRibbonModel.RibbonPictureModel.PictureUrl = pictureUrl;
                        }
                    }
                }

                productPageRibbonModel.ProductSeName = await UrlRecordService.GetSeNameAsync(product);
                productPageRibbonModel.Name = productRibbon.Name;

                productRibbonModel.ProductPageRibbon = productPageRibbonModel;

                model.ProductRibbonModels.Add(productRibbonModel);
            }
        }

        #endregion
    }
}
