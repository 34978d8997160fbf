/*
 * Connects the ribbons widget to nopCommerce: it names the configuration page and the view
 * component, adds a folder check to the warnings, and runs extra install and uninstall steps.
 * Install sets up conditions and mappings for the plugin's entity type and adds the plugin to the
 * active widgets once. It then imports each image file in the bundled folder as a store picture
 * plus a ribbon picture row. Uninstall removes only the conditions and mappings.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.StaticFiles;
using Nop.Core.Domain.Cms;
using Nop.Core.Domain.Media;
using Nop.Core.Infrastructure;
using Nop.Services.Configuration;
using Nop.Services.Media;
using ObneRia.Nop.Conditions.Services;
using ObneRia.Nop.Framework.Areas.Admin.Models;
using ObneRia.Nop.Framework.Plugin;
using ObneRia.Nop.Mappings.Services;
using ObneRia.Nop.Plugins.ProductRibbons.Domain;
using ObneRia.Nop.Plugins.ProductRibbons.Infrastructure.Constants;
using ObneRia.Nop.Plugins.ProductRibbons.Services;

namespace ObneRia.Nop.Plugins.ProductRibbons.Infrastructure;

public class ProductRibbonsPlugin : BaseAdminWidgetPluginnorveRia
{
    /// <summary>
    /// App-relative path; MapPath turns it into the physical folder that both the warning check and
    /// the image import read.
    /// </summary>
    private const string ProductRibbonsPictureLocation = "~/Plugins/ObneRia.Nop.Plugins.ProductRibbons/RibbonPictures";

    private readonly IConditionsInstallerService _conditionsInstallerService;
    private readonly IMappingInstallerService _mappingInstallerService;
    private readonly IPictureService _pictureService;
    private readonly IProductRibbonService _productRibbonService;
    private readonly ISettingService _settingService;
    private readonly INopFileProvider _fileProvider;
    private readonly WidgetSettings _widgetSettings;

    public ProductRibbonsPlugin(IConditionsInstallerService conditionsInstallerService,
        IMappingInstallerService mappingInstallerService,
        IPictureService pictureService,
        IProductRibbonService productRibbonService,
        ISettingService settingService,
        WidgetSettings widgetSettings,
        INopFileProvider fileProvider) : base(Constants.Plugin.MenuItems, "ObneRia.Plugins.ProductRibbons.Admin.Menu.MenuName", "ObneRia.Nop.Plugins.ProductRibbons", Constants.Plugin.IsTrialVersion, "http://www.plugin-vendor.example/product-ribbons-plugin-for-nopcommerce")
    {
        _conditionsInstallerService = conditionsInstallerService;
        _mappingInstallerService = mappingInstallerService;
        _pictureService = pictureService;
        _productRibbonService = productRibbonService;
        _settingService = settingService;
        _widgetSettings = widgetSettings;
        _fileProvider = fileProvider;
    }

    public override string GetConfigurationPageUrl()
    {
        return $"{StoreLocation}Admin/ProductRibbonsAdmin/Settings";
    }

    /// <summary>
    /// The zone is ignored, so every zone gets the same component.
    /// </summary>
    public override string GetWidgetViewComponentName(string widgetZone)
    {
        return "NopProductRibbons";
    }

    public override async Task<WarningsModel> WarningsAsync()
    {
        // The base warnings come first, and the folder check then adds to the same model.
        WarningsModel warningModel = await base.WarningsAsync();
        var ribbonPictureLocation = _fileProvider.MapPath(ProductRibbonsPictureLocation);

        CheckIfDirectoryExistsAndHasCorrectPermissions(ribbonPictureLocation, warningModel, true, true);

        return warningModel;
    }

    protected override async Task InstallAdditionalSettingsAsync()
    {
        // Conditions and mappings are keyed by the plugin's entity type, and the uninstall hook
        // removes them with the same key.
        await _conditionsInstallerService.InstallConditionsForEntityAsync(Constants.Plugin.EntityType);
        await _mappingInstallerService.InstallMappingsForEntityAsync(Constants.Plugin.EntityType);

        // The Contains check stops a reinstall from adding a duplicate name, and the setting is
        // saved only when the list changed.
        if (!_widgetSettings.ActiveWidgetSystemNames.Contains(Constants.Plugin.SystemName))
        {
            _widgetSettings.ActiveWidgetSystemNames.Add(Constants.Plugin.SystemName);
            await _settingService.SaveSettingAsync(_widgetSettings);
        }

        await InstallDefaultRibbonImagesAsync();
    }

    protected override async Task UninstallAdditionalSettingsAsync()
    {
        await _conditionsInstallerService.UnInstallConditionsForEntityAsync(Constants.Plugin.EntityType);
        await _mappingInstallerService.UnInstallMappingsForEntityAsync(Constants.Plugin.EntityType);
    }

    /// <summary>
    /// Checks each file in the folder's top level by extension, without searching subfolders. An
    /// image's bytes become a new store picture, and that picture's id goes into a new ribbon
    /// picture row.
    /// </summary>
    private async Task InstallDefaultRibbonImagesAsync()
    {
        var imageDirectory = _fileProvider.MapPath(ProductRibbonsPictureLocation);
        // With no mapped path there is nothing to import, so the install finishes without
        // pictures.
        if (imageDirectory == null)
        {
            return;
        }

        var allowedExtensions = new[] { ".jpg", ".jpeg", ".png", ".gif", ".tiff", ".bmp" };
        var imagesPaths = System.IO.Directory.EnumerateFiles(imageDirectory);

        foreach (var imagePath in imagesPaths)
        {
            var fileInfo = new System.IO.FileInfo(imagePath);
            var isImage = allowedExtensions.Contains(fileInfo.Extension);
            if (!isImage)
            {
                continue;
            }

            // The MIME type comes from the file extension, for example .png gives image/png.
            new FileExtensionContentTypeProvider().TryGetContentType(imagePath, out var imageMimeType);

            // The whole file is read into memory, and the SEO name is derived from its file name.
            Picture picture = await _pictureService.InsertPictureAsync(System.IO.File.ReadAllBytes(imagePath), imageMimeType, await _pictureService.GetPictureSeNameAsync(System.IO.Path.GetFileNameWithoutExtension(imagePath)));
            // The ribbon picture row stores only the new picture's id, which links the ribbon to
            // the stored picture.
            RibbonPicture ribbonPicture = new RibbonPicture { PictureId = picture.Id };

            await _productRibbonService.InsertRibbonPictureAsync(ribbonPicture);
        }
    }
}
