/*
 * Back-office MVC controller that stores the ribbon plugin's per-store settings, creates, edits,
 * lists and deletes ribbons, and manages the ribbon image library. Each ribbon is three records
 * loaded and written together through the ribbon service: general information, a category-page
 * ribbon and a product-page ribbon, the last two found by the general record's id. Translated Text
 * is saved per language only after those records have been inserted or updated. A page ribbon's
 * PictureId points at an entry in the ribbon image library, and that entry points at a media
 * picture, so showing an image takes two lookups and deleting a library entry first clears it from
 * every ribbon. Grids get JSON built from in-memory lists that are paged on each request.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Core;
using Nop.Core.Domain.Cms;
using Nop.Core.Domain.Media;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Media;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Models.Extensions;
using Nop.Web.Framework.Mvc.Filters;
using ObneRia.Nop.Framework.Areas.Admin.ControllerAttributes;
using ObneRia.Nop.Framework.Areas.Admin.Controllers;
using ObneRia.Nop.Framework.Areas.Admin.Helpers;
using ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Extensions;
using ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Factories;
using ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models;
using ObneRia.Nop.Plugins.ProductRibbons.Domain;
using Constants = ObneRia.Nop.Plugins.ProductRibbons.Infrastructure.Constants;
using ObneRia.Nop.Plugins.ProductRibbons.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Controllers
{
    [ManagePluginsAdminAuthorize("ObneRia.Nop.Plugins.ProductRibbons", false)]
    public class ProductRibbonsAdminController : BasenorveRiaAdminController
    {
        #region Fields

        private readonly ILanguageService _languageService;
        private readonly ILocalizationService _localizationService;
        private readonly ILocalizedEntityService _localizedEntityService;
        private readonly ILogger _logger;
        private readonly IPictureService _pictureService;
        private readonly IProductRibbonService _productRibbonService;
        private readonly ISettingService _settingService;
        /// <summary>
        /// These three default-settings objects are only used to prefill a new ribbon in Create.
        /// </summary>
        private readonly CategoryPageRibbonDefaultSettings _categoryPageRibbonSettings;
        private readonly ProductPageRibbonDefaultSettings _productPageRibbonSettings;
        private readonly ProductRibbonDefaultSettings _productRibbonDefaultSettings;
        /// <summary>
        /// The widget's system name in ActiveWidgetSystemNames is what switches ribbons on,
        /// alongside the stored Enabled flag.
        /// </summary>
        private readonly WidgetSettings _widgetSettings;
        private readonly IProductRibbonModelFactory _productRibbonModelFactory;

        #endregion

        #region Ctor

        public ProductRibbonsAdminController(ILanguageService languageService,
            ILocalizationService localizationService,
            ILocalizedEntityService localizedEntityService,
            ILogger logger,
            IPictureService pictureService,
            IProductRibbonService productRibbonService,
            ISettingService settingService,
            CategoryPageRibbonDefaultSettings categoryPageRibbonSettings,
            ProductPageRibbonDefaultSettings productPageRibbonSettings,
            ProductRibbonDefaultSettings productRibbonDefaultSettings,
            WidgetSettings widgetSettings,
            IProductRibbonModelFactory productRibbonModelFactory)
        {
            this._languageService = languageService;
            this._localizationService = localizationService;
            this._localizedEntityService = localizedEntityService;
            this._logger = logger;
            this._pictureService = pictureService;
            this._productRibbonService = productRibbonService;
            this._settingService = settingService;
            this._categoryPageRibbonSettings = categoryPageRibbonSettings;
            this._productPageRibbonSettings = productPageRibbonSettings;
            this._productRibbonDefaultSettings = productRibbonDefaultSettings;
            this._widgetSettings = widgetSettings;
            this._productRibbonModelFactory = productRibbonModelFactory;
        }

        #endregion

        #region Methods

        #region Settings

        /// <summary>
        /// Shows the settings form for the store chosen in the admin store switcher.
        /// </summary>
        public async Task<ActionResult> Settings()
        {
            int storeScope = await StoreContext.GetActiveStoreScopeConfigurationAsync();
            ProductRibbonsSettings productRibbonSettings = await this._settingService.LoadSettingAsync<ProductRibbonsSettings>(storeScope);
            ProductRibbonsSettingsModel model = productRibbonSettings.ToModel();
            model.ActiveStoreScopeConfiguration = storeScope;
            // The checkbox shows as on only when the stored flag is true and the widget is also
            // active, so an active flag on an inactive widget reads as off.
            model.Enabled = model.Enabled && _widgetSettings.ActiveWidgetSystemNames.Contains(Constants.Plugin.SystemName);

            // Scope 0 means the all-stores configuration. Per-store override flags matter only for
            // a chosen store, so each one records whether that store has its own stored value for
            // the field.
            if (storeScope > 0)
            {
                StoreScopeSettingsHelper<ProductRibbonsSettings> storeScopeSetting = new(productRibbonSettings, storeScope, this._settingService);

                model.Enabled_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.Enabled);
                model.ProductBoxSelector_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.ProductBoxSelector);
                model.ProductBoxPictureContainerSelector_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.ProductBoxPictureContainerSelector);
                model.ProductPagePicturesParentContainerSelector_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.ProductPagePicturesParentContainerSelector);
                model.ProductPageBugPictureContainerSelector_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.ProductPageBugPictureContainerSelector);
            }
            model.IsTrialVersion = false;

            return this.View("Settings", model);
        }

        [HttpPost]
        public async Task<ActionResult> Settings(ProductRibbonsSettingsModel model)
        {
            if (!this.ModelState.IsValid)
            {
                // The posted form is shown again with its errors.
                return this.View("Settings", model);
            }

            // Enable plugin
            if (model.Enabled && !_widgetSettings.ActiveWidgetSystemNames.Contains(Constants.Plugin.SystemName))
            {
                // Activating the widget is saved at once through the global WidgetSettings, not
                // per store.
                _widgetSettings.ActiveWidgetSystemNames.Add(Constants.Plugin.SystemName);
                await this._settingService.SaveSettingAsync(_widgetSettings);
            }

            // Handle the other settings

            int storeScope = await StoreContext.GetActiveStoreScopeConfigurationAsync();
            // Builds a fresh settings object from the posted values; the helper then writes each
            // field for the store scope according to its override checkbox.
            ProductRibbonsSettings productRibbonSettings = model.ToEntity();
            StoreScopeSettingsHelper<ProductRibbonsSettings> storeScopeSetting = new(productRibbonSettings, storeScope, this._settingService);

            await storeScopeSetting.SaveStoreSettingAsync(model.Enabled_OverrideForStore, x => x.Enabled);
            await storeScopeSetting.SaveStoreSettingAsync(model.ProductBoxSelector_OverrideForStore, x => x.ProductBoxSelector);
            await storeScopeSetting.SaveStoreSettingAsync(model.ProductBoxPictureContainerSelector_OverrideForStore, x => x.ProductBoxPictureContainerSelector);
            await storeScopeSetting.SaveStoreSettingAsync(model.ProductPagePicturesParentContainerSelector_OverrideForStore, x => x.ProductPagePicturesParentContainerSelector);
            await storeScopeSetting.SaveStoreSettingAsync(model.ProductPageBugPictureContainerSelector_OverrideForStore, x => x.ProductPageBugPictureContainerSelector);

            // Clears cached settings so the next load, including the redirect to Settings, reads
            // the values just saved.
            await this._settingService.ClearCacheAsync();

            SuccessNotification(await _localizationService.GetResourceAsync("Admin.Configuration.Updated"));
            return this.RedirectToAction("Settings");
        }

        #endregion

        #region Ribbons and RibbonPictures

        /// <summary>
        /// Builds an empty ribbon form prefilled from the three default-settings objects.
        /// </summary>
        public async Task<ActionResult> Create()
        {
            ProductRibbonModel model = new()
            {
                IsTrialVersion = false,
                RibbonGeneralInformation = this._productRibbonDefaultSettings.ToModel(),
                CategoryPageRibbon = this._categoryPageRibbonSettings.ToModel(),
                ProductPageRibbon = this._productPageRibbonSettings.ToModel()
            };

            // Adds one locale entry per language so the view shows a Text box for each language;
            // new ribbons start with none filled.
            await AddLocalesAsync<BasePageRibbonLocalizedModel>(this._languageService, model.CategoryPageRibbon.Locales);
            await AddLocalesAsync<BasePageRibbonLocalizedModel>(this._languageService, model.ProductPageRibbon.Locales);

            // Each call returns a new list, so the two page models do not share the same select
            // items.
            model.CategoryPageRibbon.AvailablePositions = this.GetAvailablePositions();
            model.ProductPageRibbon.AvailablePositions = this.GetAvailablePositions();

            return this.View("Create", model);
        }

        [HttpPost]
        [ParameterBasedOnFormName("save-continue", "continueEditing")]
        public async Task<ActionResult> Create(ProductRibbonModel productRibbonModel, bool continueEditing)
        {
            // A ribbon without a name is not saved, and the posted model is shown again in the
            // Create view.
            if (string.IsNullOrEmpty(productRibbonModel.RibbonGeneralInformation.Name))
            {
                productRibbonModel.CategoryPageRibbon.AvailablePositions = this.GetAvailablePositions();
                productRibbonModel.ProductPageRibbon.AvailablePositions = this.GetAvailablePositions();
                return this.View("Create", productRibbonModel);
            }

            ProductRibbon productRibbonGeneralInformation = productRibbonModel.RibbonGeneralInformation.ToEntity();

            CategoryPageRibbon categoryPageRibbon = productRibbonModel.CategoryPageRibbon.ToEntity();
            if (categoryPageRibbon.PictureId is not null and 0)
            {
                categoryPageRibbon.PictureId = null;
            }

            ProductPageRibbon productPageRibbon = productRibbonModel.ProductPageRibbon.ToEntity();
            if (productPageRibbon.PictureId is not null and 0)
            {
                productPageRibbon.PictureId = null;
            }
            // All three records are inserted in one service call; afterwards the general record
            // carries the new Id used for the redirect to Edit.
            await this._productRibbonService.InsertProductRibbonAsync(productRibbonGeneralInformation, categoryPageRibbon, productPageRibbon);

            // Process and save any locales
            await UpdateLocalesAsync(categoryPageRibbon, productPageRibbon, productRibbonModel);

            SuccessNotification(await this._localizationService.GetResourceAsync("ObneRia.ProductRibbons.Admin.Created"));
            if (continueEditing)
            {
                //selected tab
                SaveSelectedTabName();
                // SaveSelectedTabName above keeps the open tab across this redirect.
                return this.RedirectToAction("Edit", new { id = productRibbonGeneralInformation.Id });
            }
            else
            {
                return this.RedirectToAction("List");
            }
        }


        public ActionResult List()
        {
            return View("List");
        }

        [HttpPost]
        public async Task<ActionResult> ListCommand(ProductRibbonAdminSearchModel searchModel)
        {
            // The factory returns every ribbon, and paging happens in memory. Grid pages count
            // from 1 and PagedList from 0, so Page 2 with PageSize 10 gives pageIndex 1 and rows
            // 11 to 20.
            IList<ProductRibbonAdminModel> productRibbonModels = await this._productRibbonModelFactory.PrepareListModelAsync();
            IPagedList<ProductRibbonAdminModel> pagedList = new PagedList<ProductRibbonAdminModel>(productRibbonModels,
                pageIndex: searchModel.Page - 1, pageSize: searchModel.PageSize);

            ProductRibbonAdminListModel gridModel = new ProductRibbonAdminListModel().PrepareToGrid(searchModel, pagedList, () =>
            {
                return pagedList;
            });

            return this.Json(gridModel);
        }

        [HttpPost]
        public async Task<ActionResult> DeleteRibbon(int id, ProductRibbonAdminSearchModel searchModel)
        {
            ProductRibbon productRibbon = await this._productRibbonService.GetProductRibbonByIdAsync(id);
            if (productRibbon is null)
            {
                // An unknown id throws instead of returning an error result.
                throw new ArgumentException("No product ribbon found with the specified id");
            }

            await this._productRibbonService.DeleteProductRibbonAsync(productRibbon);

            return await this.ListCommand(searchModel);
        }

        /// <summary>
        /// Bound to the Delete action name; after deleting, it redirects to the list with a
        /// notification rather than returning grid JSON.
        /// </summary>
        [HttpPost, ActionName("Delete")]
        public async Task<ActionResult> DeleteConfirmed(int id)
        {
            ProductRibbon productRibbon = await this._productRibbonService.GetProductRibbonByIdAsync(id);
            if (productRibbon is null)
            {
                throw new ArgumentException("No product ribbon found with the specified id");
            }

            await this._productRibbonService.DeleteProductRibbonAsync(productRibbon);

            SuccessNotification(await this._localizationService.GetResourceAsync("ObneRia.ProductRibbons.Admin.Deleted"));
            return this.RedirectToAction("List");
        }

        /// <summary>
        /// Loads the general record and both page ribbons by the same id and builds the edit form
        /// with positions, image URLs, translations and store mapping.
        /// </summary>
        public async Task<ActionResult> Edit(int id)
        {
            ProductRibbon productRibbon = await this._productRibbonService.GetProductRibbonByIdAsync(id);
            CategoryPageRibbon categoryPageRibbon = await this._productRibbonService.GetCategoryPageRibbonByProductRibbonIdAsync(id);
            ProductPageRibbon productPageRibbon = await this._productRibbonService.GetProductPageRibbonByProductRibbonIdAsync(id);
            if (productRibbon is null)
            {
                return this.RedirectToAction("List");
            }

            ProductRibbonModel model = new()
            {
                Id = productRibbon.Id,
                RibbonGeneralInformation = productRibbon.ToModel(),
                CategoryPageRibbon = categoryPageRibbon.ToModel(),
                ProductPageRibbon = productPageRibbon.ToModel(),
                IsTrialVersion = false
            };

            model.CategoryPageRibbon.AvailablePositions = this.GetAvailablePositions();
            model.ProductPageRibbon.AvailablePositions = this.GetAvailablePositions();

            // A page ribbon's PictureId holds a ribbon library id, so the library entry is fetched
            // first and its media PictureId gives the URL. For example, library entry 7 holding
            // media picture 42 yields the URL for picture 42; showDefaultPicture returns the
            // default image URL when the media picture is missing.
            if (categoryPageRibbon.PictureId is not null and not 0)
            {
                model.CategoryPageRibbon.RibbonPictureModel.PictureUrl = await this._pictureService.GetPictureUrlAsync(
                    (await this.GetRibbonPictureAsync(categoryPageRibbon.PictureId.Value)).PictureId, showDefaultPicture: true);
            }

            if (productPageRibbon.PictureId is not null and not 0)
            {
                model.ProductPageRibbon.RibbonPictureModel.PictureUrl = await this._pictureService.GetPictureUrlAsync(
                    (await this.GetRibbonPictureAsync(productPageRibbon.PictureId.Value)).PictureId, showDefaultPicture: true);
            }

            // returnDefaultValue and ensureTwoPublishedLanguages are false, so each box shows only
            // a stored translation and stays empty rather than falling back to the untranslated
            // Text.
            await AddLocalesAsync<BasePageRibbonLocalizedModel>(this._languageService, model.CategoryPageRibbon.Locales, async (locale, languageId) =>
            {
                locale.Text = await this._localizationService.GetLocalizedAsync(categoryPageRibbon, x => x.Text, languageId, false, false);
            });
            await AddLocalesAsync<BasePageRibbonLocalizedModel>(this._languageService, model.ProductPageRibbon.Locales, async (locale, languageId) =>
            {
                locale.Text = await this._localizationService.GetLocalizedAsync(productPageRibbon, x => x.Text, languageId, false, false);
            });

            // Fills the store-mapping part of the model from this ribbon, which drives the store
            // limit selection on the form.
            await base.PrepareStoresMappingModelAsync(model.StoreMappingModel, productRibbon, false);

            return this.View("Edit", model);
        }

        [HttpPost]
        [ParameterBasedOnFormName("save-continue", "continueEditing")]
        public async Task<ActionResult> Edit(ProductRibbonModel model, bool continueEditing)
        {
            ProductRibbon productRibbon = await this._productRibbonService.GetProductRibbonByIdAsync(model.Id);
            if (productRibbon is null)
            {
                throw new ArgumentException("No product ribbon found with the specified id");
            }

            // ToEntity with an existing instance writes the posted fields onto the loaded entity,
            // keeping its Id for the update.
            productRibbon = model.RibbonGeneralInformation.ToEntity(productRibbon);

            CategoryPageRibbon categoryPageRibbon = await this._productRibbonService.GetCategoryPageRibbonByProductRibbonIdAsync(productRibbon.Id);
            categoryPageRibbon = model.CategoryPageRibbon.ToEntity(categoryPageRibbon);
            // The picker posts 0 for no image; it is stored as null so no page ribbon points at a
            // nonexistent library entry.
            if (categoryPageRibbon.PictureId is not null and 0)
            {
                categoryPageRibbon.PictureId = null;
            }

            ProductPageRibbon productPageRibbon = await this._productRibbonService.GetProductPageRibbonByProductRibbonIdAsync(productRibbon.Id);
            productPageRibbon = model.ProductPageRibbon.ToEntity(productPageRibbon);
            if (productPageRibbon.PictureId is not null and 0)
            {
                productPageRibbon.PictureId = null;
            }

            // Save model
            await this.SaveStoreMappingsAsync(productRibbon, model.StoreMappingModel);
            await this._productRibbonService.UpdateProductRibbonAsync(productRibbon, categoryPageRibbon, productPageRibbon);

            // Process and save any locales
            await this.UpdateLocalesAsync(categoryPageRibbon, productPageRibbon, model);

            SuccessNotification(await this._localizationService.GetResourceAsync("ObneRia.ProductRibbons.Admin.Edited"));
            if (continueEditing)
            {
                //selected tab
                SaveSelectedTabName();

                return this.RedirectToAction("Edit", new { id = model.Id });
            }

            return this.RedirectToAction("List");
        }

        #region Picture management

        /// <summary>
        /// Opens the ribbon image library page; its grid data comes from RibbonPicturesList.
        /// </summary>
        public ActionResult AddDeleteProductRibbonPicture()
        {
            RibbonPictureModel model = new()
            {
                IsTrialVersion = false
            };

            return this.View("AddDeleteProductRibbonPicture", model);
        }

        [HttpPost]
        public async Task<ActionResult> RibbonPicturesList(RibbonPictureSearchModel searchModel)
        {
            IList<RibbonPictureModel> ribbonPictureModels = await this._productRibbonModelFactory.PrepareRibbonPictureModelsAsync();
            IPagedList<RibbonPictureModel> pagedList = new PagedList<RibbonPictureModel>(ribbonPictureModels,
                pageIndex: searchModel.Page - 1, pageSize: searchModel.PageSize);

            RibbonPictureListModel gridModel = new RibbonPictureListModel().PrepareToGrid(searchModel, pagedList, () =>
            {
                return pagedList;
            });

            return this.Json(gridModel);
        }

        /// <summary>
        /// Same data as RibbonPicturesList but reachable by GET, for the picker popup opened
        /// through GetRibbonPicturesGrid.
        /// </summary>
        public async Task<ActionResult> SelectRibbonPicture(RibbonPictureSearchModel searchModel)
        {
            IList<RibbonPictureModel> ribbonPictureModels = await this._productRibbonModelFactory.PrepareRibbonPictureModelsAsync();
            IPagedList<RibbonPictureModel> pagedList = new PagedList<RibbonPictureModel>(ribbonPictureModels,
                pageIndex: searchModel.Page - 1, pageSize: searchModel.PageSize);

            RibbonPictureListModel gridModel = new RibbonPictureListModel().PrepareToGrid(searchModel, pagedList, () =>
            {
                return pagedList;
            });

            return this.Json(gridModel);
        }

        public ActionResult GetRibbonPicturesGrid()
        {
            return this.View("SelectProductRibbonPicturePopup");
        }

        [HttpPost]
        public async Task<ActionResult> RibbonPictureAdd(int pictureId)
        {
            // A media id of 0 means nothing was uploaded, so it is rejected with an exception.
            if (pictureId == 0)
            {
                throw new ArgumentException();
            }

            RibbonPicture ribbonPicture = new()
            {
                PictureId = pictureId
            };

            await this._productRibbonService.InsertRibbonPictureAsync(ribbonPicture);

            return this.Json(true);
        }

        [HttpPost]
        public async Task<ActionResult> RibbonPictureDelete(int id)
        {
            if (id <= 0)
            {
                throw new ArgumentException();
            }

            // References are cleared before the entry is deleted, so no page ribbon is left
            // pointing at a removed library entry.
            await this.RemovePictureFromExistingRibbonsAsync(id);

            RibbonPicture ribbonPicture = await this._productRibbonService.GetRibbonPictureByIdAsync(id);
            await this._productRibbonService.DeleteRibbonPictureAsync(ribbonPicture);

            return base.EmptyJson;
        }

        /// <summary>
        /// Goes through every ribbon, loads both page ribbons and sets PictureId to null where it
        /// equals the given library id. Each ribbon is then written back through
        /// UpdateProductRibbonAsync, so the cost is two lookups and one update per ribbon.
        /// </summary>
        private async Task RemovePictureFromExistingRibbonsAsync(int id)
        {
            List<ProductRibbon> productRibbons = await this._productRibbonService.GetAllProductRibbonsAsync();
            foreach (ProductRibbon productRibbon in productRibbons)
            {
                CategoryPageRibbon categoryPageRibbon = await this._productRibbonService.GetCategoryPageRibbonByProductRibbonIdAsync(productRibbon.Id);
                // The null-conditional check covers a ribbon with no category-page record; the
                // product-page check below does the same in two steps.
                if (categoryPageRibbon?.PictureId is not null && categoryPageRibbon.PictureId.Value == id)
                {
                    categoryPageRibbon.PictureId = null;
                }

                ProductPageRibbon productPageRibbon = await this._productRibbonService.GetProductPageRibbonByProductRibbonIdAsync(productRibbon.Id);
                if (productPageRibbon?.PictureId is not null)
                {
                    if (productPageRibbon.PictureId.Value == id)
                    {
                        productPageRibbon.PictureId = null;
                    }
                }
                
                await this._productRibbonService.UpdateProductRibbonAsync(productRibbon, categoryPageRibbon, productPageRibbon);
            }
        }

        #endregion

        #endregion

        #region Private functions

        /// <summary>
        /// Offers the nine fixed ribbon positions, with Text and Value both set to the same string,
        /// so the stored position is one of these strings.
        /// </summary>
        private List<SelectListItem> GetAvailablePositions()
        {
            List<string> positions = new()
            {
                "top-left",
                "top-middle",
                "top-right",
                "right-middle",
                "bottom-right",
                "bottom-middle",
                "bottom-left",
                "left-middle",
                "center"
            };

            return positions
                .Select(position => new SelectListItem() { Text = position, Value = position })
                .ToList();
        }

        /// <summary>
        /// A library id of 0 means no picture and returns null without querying the service.
        /// </summary>
        private async Task<RibbonPicture> GetRibbonPictureAsync(int pictureId)
        {
            if (pictureId == 0)
            {
                return null;
            }

            return await this._productRibbonService.GetRibbonPictureByIdAsync(pictureId);
        }

        // Update language-dependent data
        [NonAction]
        private async Task UpdateLocalesAsync(CategoryPageRibbon categoryPageRibbon, ProductPageRibbon productPageRibbon, ProductRibbonModel model)
        {
            foreach (BasePageRibbonLocalizedModel localized in model.CategoryPageRibbon.Locales)
            {
                await _localizedEntityService.SaveLocalizedValueAsync(categoryPageRibbon,
                   x => x.Text,
                   localized.Text,
                   localized.LanguageId);
            }

            // Product-page translations are saved the same way, against the product-page ribbon
            // entity.
            foreach (BasePageRibbonLocalizedModel localized in model.ProductPageRibbon.Locales)
            {
                await _localizedEntityService.SaveLocalizedValueAsync(productPageRibbon,
                   x => x.Text,
                   localized.Text,
                   localized.LanguageId);
            }
        }


        #endregion

        #endregion
    }
}
