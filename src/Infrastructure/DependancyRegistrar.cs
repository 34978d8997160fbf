/*
 * Registers the plugin's services and object mappings through the base registrar's two hooks. All
 * three services are transient, so each resolution gets a new instance. Each mapping pairs a view
 * model with a domain type. Public and admin models share class names, so the aliases decide which
 * one is mapped.
 */
using Microsoft.Extensions.DependencyInjection;
using ObneRia.Nop.Framework.DependancyRegistrar;
using ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Factories;
using ObneRia.Nop.Plugins.ProductRibbons.Domain;
using ObneRia.Nop.Plugins.ProductRibbons.Services;
using ObneRia.Nop.Plugins.ProductRibbons.TokenManager;
using AdminModels = ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models;
using PublicModels = ObneRia.Nop.Plugins.ProductRibbons.Models;

namespace ObneRia.Nop.Plugins.ProductRibbons.Infrastructure;

public class DependancyRegistrar : BaseDependancyRegistrarnorveRia
{
    protected override void RegisterPluginServices(IServiceCollection services)
    {
        services.AddTransient<IProductRibbonService, ProductRibbonService>();
        services.AddTransient<IProductRibbonsTokenManager, ProductRibbonsTokenManager>();
        services.AddTransient<IProductRibbonModelFactory, ProductRibbonModelFactory>();
    }

    protected override void CreateModelMappings()
    {
        // Each public page model is mapped twice: to its stored ribbon type and to its
        // default-settings type.
        this.CreateMvcModelMap<PublicModels.CategoryPageRibbonModel, CategoryPageRibbon>();
        this.CreateMvcModelMap<PublicModels.ProductPageRibbonModel, ProductPageRibbon>();
        this.CreateMvcModelMap<PublicModels.ProductPageRibbonModel, ProductPageRibbonDefaultSettings>();
        this.CreateMvcModelMap<PublicModels.CategoryPageRibbonModel, CategoryPageRibbonDefaultSettings>();
        this.CreateMvcModelMap<AdminModels.ProductRibbonsSettingsModel, ProductRibbonsSettings>();
        // The admin models follow the same pattern; the general information model maps to both
        // ProductRibbon and ProductRibbonDefaultSettings.
        this.CreateMvcModelMap<AdminModels.ProductRibbonGeneralInformationModel, ProductRibbon>();
        this.CreateMvcModelMap<AdminModels.CategoryPageRibbonModel, CategoryPageRibbon>();
        this.CreateMvcModelMap<AdminModels.ProductPageRibbonModel, ProductPageRibbon>();
        this.CreateMvcModelMap<AdminModels.ProductRibbonGeneralInformationModel, ProductRibbonDefaultSettings>();
        this.CreateMvcModelMap<AdminModels.ProductPageRibbonModel, ProductPageRibbonDefaultSettings>();
        this.CreateMvcModelMap<AdminModels.CategoryPageRibbonModel, CategoryPageRibbonDefaultSettings>();
    }
}
