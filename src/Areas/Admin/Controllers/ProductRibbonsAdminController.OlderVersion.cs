/*
 * Serves the admin pages of the product ribbons plugin, which fall into three groups. The settings
 * page loads and saves ProductRibbonsSettings for the active store scope and adds the plugin's
 * widget system name to the active widget list. The ribbon pages create, edit, list and delete
 * ribbons; each ribbon is a general record plus a category-page part and a product-page part, and
 * each part has localized text. The picture pages manage a library of RibbonPicture records whose
 * ids are stored on those parts. The list grids take the factory's full list and page it in
 * memory.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Domain.Cms;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Media;
using Nop.Web.Framework;
using Nop.Web.Framework.Models.Extensions;
using Nop.Web.Framework.Mvc.Filters;
using ObneRia.Nop.Framework.Areas.Admin.ControllerAttributes;
using ObneRia.Nop.Framework.Areas.Admin.Controllers;
using ObneRia.Nop.Framework.Areas.Admin.Helpers;
using ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Extensions;
using ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Factories;
using ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models;
using ObneRia.Nop.Plugins.ProductRibbons.Domain;
using ObneRia.Nop.Plugins.ProductRibbons.Services;

namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Controllers
{
    /// <summary>
    /// The same plugin system name keys this attribute and is the entry the settings actions look
    /// for in, or add to, WidgetSettings.ActiveWidgetSystemNames.
    /// </summary>
    [ManagePluginsAdminAuthorize("ObneRia.Nop.Plugins.ProductRibbons")]
    public class ProductRibbonsAdminController : Base7SpikesAdminController
    {
        private readonly ILanguageService _languageService;
        private readonly ILocalizationService _localizationService;
        private readonly ILocalizedEntityService _localizedEntityService;
        private readonly ILogger _logger;
        private readonly IPictureService _pictureService;
        private readonly IProductRibbonService _productRibbonService;
        private readonly ISettingService _settingService;
        /// <summary>
        /// The three default-settings objects only prefill a new ribbon in Create. WidgetSettings
        /// holds the active widget list that both Settings actions read and the POST action may
        /// extend.
        /// </summary>
        private readonly CategoryPageRibbonDefaultSettings _categoryPageRibbonSettings;
        private readonly ProductPageRibbonDefaultSettings _productPageRibbonSettings;
        private readonly ProductRibbonDefaultSettings _productRibbonDefaultSettings;
        private readonly WidgetSettings _widgetSettings;
        private readonly IProductRibbonModelFactory _productRibbonModelFactory;

        public ProductRibbonsAdminController(
            ILanguageService languageService,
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
            this._settingService = settingService;
            this._productRibbonService = productRibbonService;
            this._categoryPageRibbonSettings = categoryPageRibbonSettings;
            this._productPageRibbonSettings = productPageRibbonSettings;
            this._productRibbonDefaultSettings = productRibbonDefaultSettings;
            this._widgetSettings = widgetSettings;
            this._productRibbonModelFactory = productRibbonModelFactory;
        }

        /// <summary>
        /// Builds the settings form for the store scope currently chosen in the admin, loading the
        /// values stored for that scope.
        /// </summary>
        public ActionResult Settings()
        {
            var activeStoreScopeConfiguration = base.StoreContext.ActiveStoreScopeConfiguration;
            var productRibbonSettings = this._settingService.LoadSetting<ProductRibbonsSettings>(activeStoreScopeConfiguration);

            var model = productRibbonSettings.ToModel();

            model.ActiveStoreScopeConfiguration = activeStoreScopeConfiguration;
            // The checkbox shows as enabled only when the stored flag is true and the widget name
            // is also active; a stored true with the widget missing from the list shows as false.
            model.Enabled = model.Enabled
                            && this._widgetSettings.ActiveWidgetSystemNames.Contains("ObneRia.Nop.Plugins.ProductRibbons");

            // Override flags are filled only for a scope above zero. Each flag reports whether the
            // helper finds a value for that property under this scope, so the view knows which
            // fields to mark as store-specific.
            if (activeStoreScopeConfiguration > 0)
            {
                var storeScopeSettingsHelper = new StoreScopeSettingsHelper<ProductRibbonsSettings>(
                    productRibbonSettings,
                    activeStoreScopeConfiguration,
                    this._settingService);

                model.Enabled_OverrideForStore = storeScopeSettingsHelper.SettingExists(x => x.Enabled);
                model.ProductBoxSelector_OverrideForStore = storeScopeSettingsHelper.SettingExists(x => x.ProductBoxSelector);
                model.ProductBoxPictureContainerSelector_OverrideForStore = storeScopeSettingsHelper.SettingExists(x => x.ProductBoxPictureContainerSelector);
                model.ProductPagePicturesParentContainerSelector_OverrideForStore = storeScopeSettingsHelper.SettingExists(x => x.ProductPagePicturesParentContainerSelector);
                model.ProductPageBugPictureContainerSelector_OverrideForStore = storeScopeSettingsHelper.SettingExists(x => x.ProductPageBugPictureContainerSelector);
            }

            model.IsTrialVersion = false;

            return this.View("Settings", model);
        }

        /// <summary>
        /// Saves the settings form. An invalid model redirects back to the GET action, and the
        /// posted values are dropped.
        /// </summary>
        [HttpPost]
        public ActionResult Settings(ProductRibbonsSettingsModel model)
        {
            if (!ModelState.IsValid)
            {
                return this.RedirectToAction("Settings");
            }

            // Enabling adds the widget name once and saves WidgetSettings. Unchecking the box
            // leaves the list as it is, so it changes only the stored Enabled setting.
            if (model.Enabled && !this._widgetSettings.ActiveWidgetSystemNames.Contains("ObneRia.Nop.Plugins.ProductRibbons"))
            {
                this._widgetSettings.ActiveWidgetSystemNames.Add("ObneRia.Nop.Plugins.ProductRibbons");
                this._settingService.SaveSetting(this._widgetSettings);
            }

            var activeStoreScopeConfiguration = base.StoreContext.ActiveStoreScopeConfiguration;

            var productRibbonSettings = model.ToEntity();
            // The posted values become a settings entity. Each field is handed to the helper
            // together with its override flag, so the same five properties as in the GET action
            // are written for this scope.
            var storeScopeSettingsHelper = new StoreScopeSettingsHelper<ProductRibbonsSettings>(productRibbonSettings, activeStoreScopeConfiguration, this._settingService);
            storeScopeSettingsHelper.SaveStoreSetting(model.Enabled_OverrideForStore, x => x.Enabled);
            storeScopeSettingsHelper.SaveStoreSetting(model.ProductBoxSelector_OverrideForStore, x => x.ProductBoxSelector);
            storeScopeSettingsHelper.SaveStoreSetting(model.ProductBoxPictureContainerSelector_OverrideForStore, x => x.ProductBoxPictureContainerSelector);
            storeScopeSettingsHelper.SaveStoreSetting(model.ProductPagePicturesParentContainerSelector_OverrideForStore, x => x.ProductPagePicturesParentContainerSelector);
            storeScopeSettingsHelper.SaveStoreSetting(model.ProductPageBugPictureContainerSelector_OverrideForStore, x => x.ProductPageBugPictureContainerSelector);

            // The settings cache is cleared after the writes, so the redirect's LoadSetting reads
            // the new values.
            this._settingService.ClearCache();

            this.SuccessNotification(this._localizationService.GetResource("Admin.Configuration.Updated"));

            return this.RedirectToAction("Settings");
        }

        /// <summary>
        /// New ribbons start from the injected default settings for the general, category-page and
        /// product-page parts.
        /// </summary>
        public ActionResult Create()
        {
            var ribbonModel = new ProductRibbonModel
            {
                IsTrialVersion = false,
                RibbonGeneralInformation = this._productRibbonDefaultSettings.ToModel(),
                CategoryPageRibbon = this._categoryPageRibbonSettings.ToModel(),
                ProductPageRibbon = this._productPageRibbonSettings.ToModel()
            };

            // The base AddLocales helper fills each part's Locales from the language service,
            // giving the form its localized text inputs.
            this.AddLocales(this._languageService, ribbonModel.CategoryPageRibbon.Locales);

            this.AddLocales(this._languageService, ribbonModel.ProductPageRibbon.Locales);

            // Each part gets its own freshly built position list.
            ribbonModel.CategoryPageRibbon.AvailablePositions = this.GetAvailablePositions();

            ribbonModel.ProductPageRibbon.AvailablePositions = this.GetAvailablePositions();
            return this.View("Create", ribbonModel);
        }

        [HttpPost]
        [ParameterBasedOnFormName("save-continue", "continueEditing")]
        public ActionResult Create(ProductRibbonModel productRibbonModel, bool continueEditing)
        {
            // A missing name is the only check here. The form is shown again with the posted
            // values, and its position lists are rebuilt as in the GET action.
            if (string.IsNullOrEmpty(productRibbonModel.RibbonGeneralInformation.Name))
            {
                productRibbonModel.CategoryPageRibbon.AvailablePositions = this.GetAvailablePositions();
                productRibbonModel.ProductPageRibbon.AvailablePositions = this.GetAvailablePositions();
                return this.View("Create", productRibbonModel);
            }

            var productRibbon = productRibbonModel.RibbonGeneralInformation.ToEntity();
            var categoryPageRibbon = productRibbonModel.CategoryPageRibbon.ToEntity();
            // A PictureId of 0 from the form is stored as null, meaning no picture. Edit treats
            // both null and 0 as no picture.
            if (categoryPageRibbon.PictureId == 0)
            {
                categoryPageRibbon.PictureId = null;
            }

            var productPageRibbon = productRibbonModel.ProductPageRibbon.ToEntity();
            if (productPageRibbon.PictureId == 0)
            {
                productPageRibbon.PictureId = null;
            }

            // The insert comes first. The redirect below reads productRibbon.Id, and the locales
            // are saved against the inserted category-page and product-page entities.
            this._productRibbonService.InsertProductRibbon(productRibbon, categoryPageRibbon, productPageRibbon);
            this.UpdateLocales(categoryPageRibbon, productPageRibbon, productRibbonModel);

            this.SuccessNotification(this._localizationService.GetResource("ObneRia.ProductRibbons.Admin.Created"));

            // continueEditing is true when the form was posted with the button named
            // save-continue. In that case the selected tab is kept and the new ribbon opens in
            // Edit.
            if (continueEditing)
            {
                this.SaveSelectedTabName();

                return this.RedirectToAction("Edit", new { id = productRibbon.Id });
            }

            return this.RedirectToAction("List");
        }

        public ActionResult List()
        {
            return this.View("List");
        }

        /// <summary>
        /// Pages the factory's full ribbon list in memory. Page is 1-based and PagedList takes a
        /// 0-based index; for example, Page 2 with PageSize 10 gives index 1, which is items 10 to
        /// 19.
        /// </summary>
        [HttpPost]
        public ActionResult ListCommand(ProductRibbonAdminSearchModel searchModel)
        {
            var productRibbons = this._productRibbonModelFactory.PrepareListModel();
            var pagedList = new PagedList<ProductRibbonAdminModel>(productRibbons, searchModel.Page - 1, searchModel.PageSize);

            var gridModel = new ProductRibbonAdminListModel().PrepareToGrid(
                searchModel,
                pagedList,
                () => pagedList);

            return this.Json(gridModel);
        }

        /// <summary>
        /// Delete from the grid: an unknown id throws, otherwise the ribbon is removed and the grid
        /// data for the same search is returned again.
        /// </summary>
        [HttpPost]
        public ActionResult DeleteRibbon(int id, ProductRibbonAdminSearchModel searchModel)
        {
            var productRibbon = this._productRibbonService.GetProductRibbonById(id);

            if (productRibbon == null)
            {
                throw new ArgumentException("No product ribbon found with the specified id");
            }

            this._productRibbonService.DeleteProductRibbon(productRibbon);

            return this.ListCommand(searchModel);
        }

        /// <summary>
        /// Bound to the action name "Delete", so a form posting to Delete lands here. After
        /// deleting, it shows a notification and redirects to the list.
        /// </summary>
        [HttpPost, ActionName("Delete")]
        public ActionResult DeleteConfirmed(int id)
        {
            var productRibbon = this._productRibbonService.GetProductRibbonById(id);

            if (productRibbon == null)
            {
                throw new ArgumentException("No product ribbon found with the specified id");
            }

            this._productRibbonService.DeleteProductRibbon(productRibbon);

            this.SuccessNotification(this._localizationService.GetResource("ObneRia.ProductRibbons.Admin.Deleted"));

            return this.RedirectToAction("List");
        }

        /// <summary>
        /// Loads the ribbon and both of its parts by the ribbon id. An unknown ribbon sends the
        /// user back to the list.
        /// </summary>
        public ActionResult Edit(int id)
        {
            var productRibbon = this._productRibbonService.GetProductRibbonById(id);
            var categoryPageRibbon = this._productRibbonService.GetCategoryPageRibbonByProductRibbonId(id);
            var productPageRibbon = this._productRibbonService.GetProductPageRibbonByProductRibbonId(id);
            if (productRibbon == null)
            {
                return this.RedirectToAction("List");
            }

            var ribbonModel = new ProductRibbonModel
            {
                Id = productRibbon.Id,
                RibbonGeneralInformation = productRibbon.ToModel(),
                CategoryPageRibbon = categoryPageRibbon.ToModel(),
                ProductPageRibbon = productPageRibbon.ToModel(),
                IsTrialVersion = false
            };

            ribbonModel.CategoryPageRibbon.AvailablePositions = this.GetAvailablePositions();
            ribbonModel.ProductPageRibbon.AvailablePositions = this.GetAvailablePositions();

            // A part's PictureId holds a RibbonPicture id, not a media picture id. It is resolved
            // through GetRibbonPicture to that record's PictureId, which the picture service turns
            // into a URL. A null or 0 id leaves the URL unset.
            if (categoryPageRibbon.PictureId != null && categoryPageRibbon.PictureId != 0)
            {
                ribbonModel.CategoryPageRibbon.RibbonPictureModel.PictureUrl = this._pictureService.GetPictureUrl(this.GetRibbonPicture(categoryPageRibbon.PictureId.Value).PictureId);
            }

            if (productPageRibbon.PictureId != null && productPageRibbon.PictureId != 0)
            {
                ribbonModel.ProductPageRibbon.RibbonPictureModel.PictureUrl = this._pictureService.GetPictureUrl(this.GetRibbonPicture(productPageRibbon.PictureId.Value).PictureId);
            }

            // Each language's locale entry is filled with the part's current localized Text, so
            // existing translations appear in the form.
            this.AddLocales(this._languageService, ribbonModel.CategoryPageRibbon.Locales, (locale, languageId) =>
            {
                locale.Text = this._localizationService
                    .GetLocalized(categoryPageRibbon, x => x.Text, languageId, false, false);
            });

            this.AddLocales(this._languageService, ribbonModel.ProductPageRibbon.Locales, (locale, languageId) =>
            {
                locale.Text = this._localizationService
                    .GetLocalized(productPageRibbon, x => x.Text, languageId, false, false);
            });

            // Fills the store mapping section from the ribbon's current store mappings.
            this.PrepareStoresMappingModel(ribbonModel.StoreMappingModel, productRibbon, false);

            return this.View("Edit", ribbonModel);
        }

        /// <summary>
        /// Applies the posted form to the stored ribbon. An unknown id throws instead of creating a
        /// new record.
        /// </summary>
        [HttpPost]
        [ParameterBasedOnFormName("save-continue", "continueEditing")]
        public ActionResult Edit(ProductRibbonModel model, bool continueEditing)
        {
            var productRibbon = this._productRibbonService.GetProductRibbonById(model.Id);

            if (productRibbon == null)
            {
                throw new ArgumentException("No product ribbon found with the specified id");
            }

            // ToEntity with an existing entity maps the model onto that loaded instance, so the
            // update acts on the stored record.
            productRibbon = model.RibbonGeneralInformation.ToEntity(productRibbon);

            var categoryPageRibbon = this._productRibbonService.GetCategoryPageRibbonByProductRibbonId(productRibbon.Id);
            categoryPageRibbon = model.CategoryPageRibbon.ToEntity(categoryPageRibbon);
            // As in Create, a picture id of 0 is stored as null.
            if (categoryPageRibbon.PictureId == 0)
            {
                categoryPageRibbon.PictureId = null;
            }

            var productPageRibbon = this._productRibbonService.GetProductPageRibbonByProductRibbonId(productRibbon.Id);
            productPageRibbon = model.ProductPageRibbon.ToEntity(productPageRibbon);
            if (productPageRibbon.PictureId == 0)
            {
                productPageRibbon.PictureId = null;
            }

            // Store mappings are saved before the ribbon update, and the locales after it.
            this.SaveStoreMappings<ProductRibbon>(productRibbon, model.StoreMappingModel);

            this._productRibbonService.UpdateProductRibbon(productRibbon, categoryPageRibbon, productPageRibbon);
            this.UpdateLocales(categoryPageRibbon, productPageRibbon, model);

            this.SuccessNotification(this._localizationService.GetResource("ObneRia.ProductRibbons.Admin.Edited"));

            if (continueEditing)
            {
                this.SaveSelectedTabName();

                return this.RedirectToAction("Edit", new { id = model.Id });
            }

            return this.RedirectToAction("List");
        }

        /// <summary>
        /// Opens the ribbon picture library page. Its grid data comes from RibbonPicturesList.
        /// </summary>
        public ActionResult AddDeleteProductRibbonPicture()
        {
            var model = new RibbonPictureModel
            {
                IsTrialVersion = false
            };

            return this.View("AddDeleteProductRibbonPicture", model);
        }

        /// <summary>
        /// Posts back the library grid, with the same in-memory paging as ListCommand, which
        /// converts the 1-based Page to a 0-based index.
        /// </summary>
        [HttpPost]
        public ActionResult RibbonPicturesList(RibbonPictureSearchModel searchModel)
        {
            var ribbonPicturesModels = this._productRibbonModelFactory.PrepareRibbonPictureModels();
            var pagedList = new PagedList<RibbonPictureModel>(ribbonPicturesModels, searchModel.Page - 1, searchModel.PageSize);

            var gridModel = new RibbonPictureListModel().PrepareToGrid(
                searchModel,
                pagedList,
                () => pagedList);

            return this.Json(gridModel);
        }

        /// <summary>
        /// Returns the same picture data and paging as RibbonPicturesList, but it has no HttpPost
        /// attribute, so it answers other verbs too. It feeds the grid in the picture selection
        /// view returned by GetRibbonPicturesGrid.
        /// </summary>
        public ActionResult SelectRibbonPicture(RibbonPictureSearchModel searchModel)
        {
            var ribbonPicturesModels = this._productRibbonModelFactory.PrepareRibbonPictureModels();
            var pagedList = new PagedList<RibbonPictureModel>(ribbonPicturesModels, searchModel.Page - 1, searchModel.PageSize);

            var gridModel = new RibbonPictureListModel().PrepareToGrid(
                searchModel,
                pagedList,
                () => pagedList);

            return this.Json(gridModel);
        }

        public ActionResult GetRibbonPicturesGrid()
        {
            return this.View("SelectProductRibbonPicturePopup");
        }

        /// <summary>
        /// Adds an existing media picture to the ribbon picture library by its picture id. An id of
        /// 0 is rejected with an exception, and success returns JSON true.
        /// </summary>
        [HttpPost]
        public ActionResult RibbonPictureAdd(int pictureId)
        {
            if (pictureId == 0)
            {
                throw new ArgumentException();
            }

            var ribbonPicture = new RibbonPicture
            {
                PictureId = pictureId
            };

            this._productRibbonService.InsertRibbonPicture(ribbonPicture);

            return this.Json(true);
        }

        /// <summary>
        /// The id is a RibbonPicture id, and values of zero or below throw. Ribbon parts that use
        /// the picture are cleared before the record is deleted, so no part keeps pointing at the
        /// removed id.
        /// </summary>
        [HttpPost]
        public ActionResult RibbonPictureDelete(int id)
        {
            if (id <= 0)
            {
                throw new ArgumentException();
            }

            this.RemovePictureFromExistingRibbons(id);
            var ribbonPicture = this._productRibbonService.GetRibbonPictureById(id);
            this._productRibbonService.DeleteRibbonPicture(ribbonPicture);

            return this.EmptyJson;
        }

        /// <summary>
        /// Walks every ribbon and sets to null any category-page or product-page PictureId equal to
        /// the deleted RibbonPicture id. For example, deleting id 5 when only ribbon A's category
        /// part uses it clears just that field. UpdateProductRibbon is still called for every
        /// ribbon, changed or not.
        /// </summary>
        private void RemovePictureFromExistingRibbons(int id)
        {
            var ribbons = this._productRibbonService.GetAllProductRibbons();
            foreach (var ribbon in ribbons)
            {
                var categoryPageRibbon = this._productRibbonService.GetCategoryPageRibbonByProductRibbonId(ribbon.Id);

                // Either part may be missing, so each is checked for null before its picture id is
                // compared.
                if (categoryPageRibbon != null
                    && categoryPageRibbon.PictureId != null
                    && categoryPageRibbon.PictureId.Value == id)
                {
                    categoryPageRibbon.PictureId = null;
                }

                var productPageRibbon = this._productRibbonService.GetProductPageRibbonByProductRibbonId(ribbon.Id);

                if (productPageRibbon != null
                    && productPageRibbon.PictureId != null
                    && productPageRibbon.PictureId.Value == id)
                {
                    productPageRibbon.PictureId = null;
                }

                this._productRibbonService.UpdateProductRibbon(ribbon, categoryPageRibbon, productPageRibbon);
            }
        }

        /// <summary>
        /// Builds nine placement options whose Text and Value are the same position name. A new
        /// list is built on every call, so the two dropdowns never share SelectListItem instances.
        /// </summary>
        private List<Microsoft.AspNetCore.Mvc.Rendering.SelectListItem> GetAvailablePositions()
        {
            return new[]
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
                   }
                   .Select(position => new Microsoft.AspNetCore.Mvc.Rendering.SelectListItem
                   {
                       Text = position,
                       Value = position
                   })
                   .ToList();
        }

        /// <summary>
        /// An id of 0 means no picture and returns null without asking the service. Any other id is
        /// passed on, and a missing record also comes back as null.
        /// </summary>
        private RibbonPicture? GetRibbonPicture(int pictureId)
        {
            if (pictureId == 0)
            {
                return null;
            }

            return this._productRibbonService.GetRibbonPictureById(pictureId);
        }

        /// <summary>
        /// Saves every posted locale's Text for both parts under that locale's LanguageId. The
        /// entities passed in must already exist, which is why Create calls this only after the
        /// insert. An empty locale list saves nothing.
        /// </summary>
        [NonAction]
        private void UpdateLocales(CategoryPageRibbon categoryPageRibbon, ProductPageRibbon productPageRibbon, ProductRibbonModel model)
        {
            foreach (var locale in model.CategoryPageRibbon.Locales)
            {
                this._localizedEntityService.SaveLocalizedValue(
                    categoryPageRibbon,
                    x => x.Text,
                    locale.Text,
                    locale.LanguageId);
            }

            foreach (var locale in model.ProductPageRibbon.Locales)
            {
                this._localizedEntityService.SaveLocalizedValue(
                    productPageRibbon,
                    x => x.Text,
                    locale.Text,
                    locale.LanguageId);
            }
        }
    }
}
