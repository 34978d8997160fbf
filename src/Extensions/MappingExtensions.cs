/*
 * Converts page-ribbon entities into their view models through the framework's MapTo helper. The
 * two overloads differ only in type, so field mapping depends on the mapper configuration
 * registered for each type pair.
 */
using ObneRia.Nop.Plugins.ProductRibbons.Domain;
using ObneRia.Nop.Plugins.ProductRibbons.Models;
using ObneRia.Nop.Framework.AutoMapper;

namespace ObneRia.Nop.Plugins.ProductRibbons.Extensions
{
    public static class MappingExtensions
    {
        public static CategoryPageRibbonModel ToModel(this CategoryPageRibbon entity)
        {
            return entity.MapTo<CategoryPageRibbon, CategoryPageRibbonModel>();
        }

        public static ProductPageRibbonModel ToModel(this ProductPageRibbon entity)
        {
            return entity.MapTo<ProductPageRibbon, ProductPageRibbonModel>();
        }
    }
}
