/*
 * Converts ribbon records and ribbon settings to and from their admin form models, handing every
 * conversion to a shared mapper configuration. Each record type has a ToModel for display and a
 * ToEntity for saving. ToEntity overloads that take a destination write the form values onto an
 * existing object instead of creating one. The default-settings types convert only toward form
 * models.
 */
using ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models;
using ObneRia.Nop.Plugins.ProductRibbons.Domain;
using ObneRia.Nop.Framework.AutoMapper;

namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Extensions
{
    /// <summary>
    /// Each method is a one-line wrapper, so what a conversion copies is decided by the mapper's
    /// registered type pairs, not here.
    /// </summary>
    public static class MappingExtensions
    {
        /// <summary>
        /// Pairs with the ToEntity below for the plugin-wide settings form.
        /// </summary>
        public static ProductRibbonsSettingsModel ToModel(
            this ProductRibbonsSettings entity)
        {
            return AutoMapperConfiguration7Spikes.MapTo<ProductRibbonsSettings, ProductRibbonsSettingsModel>(entity);
        }

        public static ProductRibbonsSettings ToEntity(this ProductRibbonsSettingsModel model)
        {
            return AutoMapperConfiguration7Spikes.MapTo<ProductRibbonsSettingsModel, ProductRibbonsSettings>(model);
        }

        public static ProductRibbonGeneralInformationModel ToModel(this ProductRibbon entity)
        {
            return AutoMapperConfiguration7Spikes.MapTo<ProductRibbon, ProductRibbonGeneralInformationModel>(entity);
        }

        public static ProductRibbon ToEntity(this ProductRibbonGeneralInformationModel model)
        {
            return AutoMapperConfiguration7Spikes.MapTo<ProductRibbonGeneralInformationModel, ProductRibbon>(model);
        }

        /// <summary>
        /// Maps onto the given entity rather than a new one, so members the mapping does not set
        /// keep the values they were loaded with.
        /// </summary>
        public static ProductRibbon ToEntity(this ProductRibbonGeneralInformationModel model,
            ProductRibbon destination)
        {
            return AutoMapperConfiguration7Spikes.MapTo(model, destination);
        }

        public static CategoryPageRibbonModel ToModel(this CategoryPageRibbon entity)
        {
            return AutoMapperConfiguration7Spikes.MapTo<CategoryPageRibbon, CategoryPageRibbonModel>(entity);
        }

        public static CategoryPageRibbon ToEntity(this CategoryPageRibbonModel model)
        {
            return AutoMapperConfiguration7Spikes.MapTo<CategoryPageRibbonModel, CategoryPageRibbon>(model);
        }

        /// <summary>
        /// Same update-in-place pattern as the general-information overload, here for the
        /// category-page text record.
        /// </summary>
        public static CategoryPageRibbon ToEntity(this CategoryPageRibbonModel model, CategoryPageRibbon destination)
        {
            return AutoMapperConfiguration7Spikes.MapTo(model, destination);
        }

        public static ProductPageRibbonModel ToModel(this ProductPageRibbon entity)
        {
            return AutoMapperConfiguration7Spikes.MapTo<ProductPageRibbon, ProductPageRibbonModel>(entity);
        }

        public static ProductPageRibbon ToEntity(this ProductPageRibbonModel model)
        {
            return AutoMapperConfiguration7Spikes.MapTo<ProductPageRibbonModel, ProductPageRibbon>(model);
        }

        /// <summary>
        /// Same update-in-place pattern, here for the product-page text record.
        /// </summary>
        public static ProductPageRibbon ToEntity(this ProductPageRibbonModel model, ProductPageRibbon destination)
        {
            return AutoMapperConfiguration7Spikes.MapTo(model, destination);
        }

        /// <summary>
        /// Default settings convert into the same form models as stored ribbons, so both have one
        /// shape; this file has no conversion back to the settings types.
        /// </summary>
        public static ProductRibbonGeneralInformationModel ToModel(this ProductRibbonDefaultSettings entity)
        {
            return AutoMapperConfiguration7Spikes.MapTo<ProductRibbonDefaultSettings, ProductRibbonGeneralInformationModel>(entity);
        }

        public static ProductPageRibbonModel ToModel(this ProductPageRibbonDefaultSettings entity)
        {
            return AutoMapperConfiguration7Spikes.MapTo<ProductPageRibbonDefaultSettings, ProductPageRibbonModel>(entity);
        }

        public static CategoryPageRibbonModel ToModel(this CategoryPageRibbonDefaultSettings entity)
        {
            return AutoMapperConfiguration7Spikes.MapTo<CategoryPageRibbonDefaultSettings, CategoryPageRibbonModel>(entity);
        }
    }
}
