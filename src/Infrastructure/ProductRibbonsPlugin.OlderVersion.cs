/*
 * Plugin entry point. It passes menu and identity data to the framework base class, names the
 * configuration page and widget component, and does the plugin-specific install and uninstall
 * work. Install runs the conditions and mappings installers, adds the widget to the active list if
 * it is absent, and turns each image file in the RibbonPictures folder into a Nop picture plus a
 * RibbonPicture row. Uninstall only removes conditions and mappings. Warnings extends the base
 * warnings with a check on the same picture folder.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.StaticFiles;
using Nop.Core.Domain.Cms;
using Nop.Core.Domain.Media;
using Nop.Core.Infrastructure;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Media;
using ObneRia.Nop.Conditions.Services;
using ObneRia.Nop.Framework.Plugin;
using ObneRia.Nop.Mappings.Services;
using ObneRia.Nop.Plugins.ProductRibbons.Domain;
using ObneRia.Nop.Plugins.ProductRibbons.Infrastructure.Constants;
using ObneRia.Nop.Plugins.ProductRibbons.Services;

namespace ObneRia.Nop.Plugins.ProductRibbons.Infrastructure
{
    using ObneRia.Nop.Framework.Areas.Admin.Models;

    public class ProductRibbonsPlugin : BaseAdminWidgetPluginnorveRia
    {
        /// <summary>
        /// Virtual path mapped through the file provider, both for loading stock images and for the
        /// Warnings folder check.
        /// </summary>
        private const string ProductRibbonsPictureLocation = "~/Plugins/ObneRia.Nop.Plugins.ProductRibbons/RibbonPictures";

        private readonly IConditionsInstallerService _conditionsInstallerService;
        private readonly IMappingInstallerService _mappingInstallerService;
        private readonly IPictureService _pictureService;
        private readonly IProductRibbonService _productRibbonService;
        private readonly ISettingService _settingService;
        private readonly INopFileProvider _fileProvider;
        private readonly WidgetSettings _widgetSettings;

        public ProductRibbonsPlugin(
            IConditionsInstallerService conditionsInstallerService,
            IMappingInstallerService mappingInstallerService,
            IPictureService pictureService,
            IProductRibbonService productRibbonService,
            ISettingService settingService,
            WidgetSettings widgetSettings,
            INopFileProvider fileProvider)
            : base(
                  Plugin.MenuItems,
                  Constants.Plugin.ResourceName,
                  Constants.Plugin.SystemName,
                  Constants.Plugin.IsTrialVersion,
                  Constants.Plugin.UrlInStore)
        {
            this._conditionsInstallerService = conditionsInstallerService;
            this._mappingInstallerService = mappingInstallerService;
            this._pictureService = pictureService;
            this._productRibbonService = productRibbonService;
            this._settingService = settingService;
            this._widgetSettings = widgetSettings;
            this._fileProvider = fileProvider;
        }

        public override string GetConfigurationPageUrl()
        {
            // Built by plain concatenation, so StoreLocation must already end with a separator.
            return $"{this.StoreLocation}Admin/ProductRibbonsAdmin/Settings";
        }

        public override string GetWidgetViewComponentName(string widgetZone)
        {
            // Every zone gets the same view component, and widgetZone is not used.
            return Constants.Views.NopProductRibbons;
        }

        protected override void InstallAdditionalSettings()
        {
            this._conditionsInstallerService.InstallConditionsForEntity(Constants.Plugin.EntityType);
            this._mappingInstallerService.InstallMappingsForEntity(Constants.Plugin.EntityType);

            // The Contains check keeps a reinstall from adding the system name twice. Settings are
            // saved only when the list actually changed.
            if (!this._widgetSettings.ActiveWidgetSystemNames.Contains(Constants.Plugin.SystemName))
            {
                this._widgetSettings.ActiveWidgetSystemNames.Add(Constants.Plugin.SystemName);
                this._settingService.SaveSetting(this._widgetSettings);
            }

            // Runs last, after the conditions, mappings and widget activation are in place.
            this.InstallDefaultRibbonImages();
        }

        protected override void UninstallAdditionalSettings()
        {
            // Ribbon pictures and the widget's entry in ActiveWidgetSystemNames are left in place.
            this._conditionsInstallerService.UnInstallConditionsForEntity(Constants.Plugin.EntityType);
            this._mappingInstallerService.UnInstallMappingsForEntity(Constants.Plugin.EntityType);
        }

        private void InstallDefaultRibbonImages()
        {
            var imageDirectoryPath = this._fileProvider.MapPath(ProductRibbonsPictureLocation);

            // A null mapped path ends the image install and creates no pictures.
            if (imageDirectoryPath == null)
            {
                return;
            }

            // Checked against FileInfo.Extension with the default comparer, so the match is
            // case-sensitive: "sale.PNG" is skipped, while "sale.png" is imported.
            var acceptedExtensions = new[] { ".jpg", ".jpeg", ".png", ".gif", ".tiff", ".bmp" };

            foreach (var filePath in Directory.EnumerateFiles(imageDirectoryPath))
            {
                var file = new FileInfo(filePath);
                if (acceptedExtensions.Contains(file.Extension))
                {
                    // The MIME type comes from the file name's extension, not from the file's
                    // bytes.
                    new FileExtensionContentTypeProvider().TryGetContentType(filePath, out var mimeType);

                    // The SEO name comes from the file name without its extension; for example,
                    // "sale-red.png" is passed as "sale-red". Only the new picture's Id is kept.
                    var pictureId = this._pictureService.InsertPicture(
                        File.ReadAllBytes(filePath),
                        mimeType,
                        this._pictureService.GetPictureSeName(Path.GetFileNameWithoutExtension(filePath)),
                        null,
                        null,
                        true,
                        true).Id;

                    // Nothing checks for existing rows, so each install adds another picture and
                    // RibbonPicture for every file in the folder.
                    var picture = new RibbonPicture() { PictureId = pictureId };
                    this._productRibbonService.InsertRibbonPicture(picture);
                }
            }
        }

        public override WarningsModel Warnings()
        {
            // The base warnings come first, and the picture-folder check is appended to the same
            // model.
            var warnings = base.Warnings();

            var productRibbonsPictureDestionationPath = this._fileProvider.MapPath(ProductRibbonsPictureLocation);
            this.CheckIfDirectoryExistsAndHasCorrectPermissions(productRibbonsPictureDestionationPath, warnings);

            return warnings;
        }
    }
}
