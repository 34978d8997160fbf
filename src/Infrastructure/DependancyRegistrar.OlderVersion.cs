/*
 * Sets up the plugin's object mappings and its container registrations by overriding two hooks of
 * BaseDependancyRegistrarnorveRia. CreateModelMappings pairs each MVC model with a domain entity
 * through CreateMvcModelMap. RegisterPluginServices binds the ribbon service, the token manager
 * and the admin model factory to their interfaces in Autofac. When the base class calls either
 * hook is decided outside this class.
 */
using Autofac;
using ObneRia.Nop.Framework.DependancyRegistrar;
using ObneRia.Nop.Plugins.ProductRibbons.Services;
using ObneRia.Nop.Plugins.ProductRibbons.TokenManager;
using ObneRia.Nop.Plugins.ProductRibbons.Domain;
using ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models;
using ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Factories;

namespace ObneRia.Nop.Plugins.ProductRibbons.Infrastructure
{
    public class DependancyRegistrar : BaseDependancyRegistrarnorveRia
    {
        protected override void CreateModelMappings()
        {
            // The public Models namespace and the imported Areas.Admin.Models namespace both
            // define CategoryPageRibbonModel and ProductPageRibbonModel, so the namespace prefix
            // picks which one is mapped. Each of these page models is mapped twice: once to the
            // per-ribbon entity and once to its default-settings entity.
            base.CreateMvcModelMap<Models.CategoryPageRibbonModel, CategoryPageRibbon>();
            base.CreateMvcModelMap<Models.ProductPageRibbonModel, ProductPageRibbon>();
            base.CreateMvcModelMap<Models.ProductPageRibbonModel, ProductPageRibbonDefaultSettings>();
            base.CreateMvcModelMap<Models.CategoryPageRibbonModel, CategoryPageRibbonDefaultSettings>();

            // These types are written without a prefix, so they come from the Areas.Admin.Models
            // namespace imported above. ProductRibbonGeneralInformationModel is mapped both to
            // ProductRibbon and to ProductRibbonDefaultSettings.
            base.CreateMvcModelMap<ProductRibbonsSettingsModel, ProductRibbonsSettings>();
            base.CreateMvcModelMap<ProductRibbonGeneralInformationModel, ProductRibbon>();
            base.CreateMvcModelMap<Areas.Admin.Models.CategoryPageRibbonModel, CategoryPageRibbon>();
            base.CreateMvcModelMap<Areas.Admin.Models.ProductPageRibbonModel, ProductPageRibbon>();
            base.CreateMvcModelMap<ProductRibbonGeneralInformationModel, ProductRibbonDefaultSettings>();
            base.CreateMvcModelMap<Areas.Admin.Models.ProductPageRibbonModel, ProductPageRibbonDefaultSettings>();
            base.CreateMvcModelMap<Areas.Admin.Models.CategoryPageRibbonModel, CategoryPageRibbonDefaultSettings>();
        }

        // We register the plugin's services here
        protected override void RegisterPluginServices(ContainerBuilder builder)
        {
            // InstancePerLifetimeScope gives one shared instance per Autofac lifetime scope.
            // Everything resolved in the same scope therefore works with the same service, token
            // manager and factory.
            builder.RegisterType<ProductRibbonService>().As<IProductRibbonService>().InstancePerLifetimeScope();
            builder.RegisterType<ProductRibbonsTokenManager>().As<IProductRibbonsTokenManager>().InstancePerLifetimeScope();

            builder.RegisterType<ProductRibbonModelFactory>().As<IProductRibbonModelFactory>().InstancePerLifetimeScope();
        }
    }
}
