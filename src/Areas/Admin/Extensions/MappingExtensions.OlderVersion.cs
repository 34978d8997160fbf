/*
 * Extension methods that convert the plugin's settings, ribbon and default-settings entities to
 * and from their admin models, each by calling the generic MapTo helper with the source and target
 * types. Converting an entity to a model always creates a new model. Converting a model back has
 * two forms: one builds a new entity, and the other passes an existing entity as the destination.
 * The default-settings types map only to models, never back.
 */
using ObneRia.Nop.Framework.AutoMapper;
using ObneRia.Nop.Plugins.ProductRibbons.Domain;
using ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models;

namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Extensions
{
    public static class MappingExtensions
    {
        public static ProductRibbonsSettingsModel ToModel(this ProductRibbonsSettings entity)
        {
            return entity.MapTo<ProductRibbonsSettings, ProductRibbonsSettingsModel>();
        }

        public static ProductRibbonsSettings ToEntity(this ProductRibbonsSettingsModel model)
        {
            return model.MapTo<ProductRibbonsSettingsModel, ProductRibbonsSettings>();
        }

        public static ProductRibbonGeneralInformationModel ToModel(this ProductRibbon entity)
        {
            return entity.MapTo<ProductRibbon, ProductRibbonGeneralInformationModel>();
        }

        public static ProductRibbon ToEntity(this ProductRibbonGeneralInformationModel model)
        {
            return model.MapTo<ProductRibbonGeneralInformationModel, ProductRibbon>();
        }

        /// <summary>
        /// Hands the existing entity to MapTo as the destination and returns MapTo's result, for
        /// use when a stored ribbon is updated from a submitted form.
        /// </summary>
        public static ProductRibbon ToEntity(this ProductRibbonGeneralInformationModel model, ProductRibbon destination)
        {
            return model.MapTo(destination);
        }

        public static CategoryPageRibbonModel ToModel(this CategoryPageRibbon entity)
        {
            return entity.MapTo<CategoryPageRibbon, CategoryPageRibbonModel>();
        }

        public static CategoryPageRibbon ToEntity(this CategoryPageRibbonModel model)
        {
            return model.MapTo<CategoryPageRibbonModel, CategoryPageRibbon>();
        }

        /// <summary>
        /// Same destination-taking form as the ribbon overload, for the category page part of a
        /// ribbon.
        /// </summary>
        public static CategoryPageRibbon ToEntity(this CategoryPageRibbonModel model, CategoryPageRibbon destination)
        {
            return model.MapTo(destination);
        }

        public static ProductPageRibbonModel ToModel(this ProductPageRibbon entity)
        {
            return entity.MapTo<ProductPageRibbon, ProductPageRibbonModel>();
        }

        public static ProductPageRibbon ToEntity(this ProductPageRibbonModel model)
        {
            return model.MapTo<ProductPageRibbonModel, ProductPageRibbon>();
        }

        /// <summary>
        /// Same destination-taking form, for the product page part of a ribbon.
        /// </summary>
        public static ProductPageRibbon ToEntity(this ProductPageRibbonModel model, ProductPageRibbon destination)
        {
            return model.MapTo(destination);
        }

        /// <summary>
        /// Produces the same model type as ToModel(ProductRibbon), so defaults and a stored ribbon
        /// can fill the same form.
        /// </summary>
        public static ProductRibbonGeneralInformationModel ToModel(this ProductRibbonDefaultSettings entity)
        {
            return entity.MapTo<ProductRibbonDefaultSettings, ProductRibbonGeneralInformationModel>();
        }

        public static ProductPageRibbonModel ToModel(this ProductPageRibbonDefaultSettings entity)
        {
            return entity.MapTo<ProductPageRibbonDefaultSettings, ProductPageRibbonModel>();
        }

        public static CategoryPageRibbonModel ToModel(this CategoryPageRibbonDefaultSettings entity)
        {
            return entity.MapTo<CategoryPageRibbonDefaultSettings, CategoryPageRibbonModel>();
        }
    }
}
