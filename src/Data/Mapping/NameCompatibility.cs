/*
 * Tells Nop's data layer which table name each plugin entity uses, so the four entities map to the
 * SS_PR_ names held in Plugin rather than to their class names. No columns are renamed.
 */
using Nop.Data.Mapping;
using ObneRia.Nop.Plugins.ProductRibbons.Domain;
using ObneRia.Nop.Plugins.ProductRibbons.Infrastructure.Constants;
using System;
using System.Collections.Generic;

namespace ObneRia.Nop.Plugins.ProductRibbons.Data.Mapping
{
    public class NameCompatibility : INameCompatibility
    {
        /// <summary>
        /// Each get builds a new dictionary, so a caller that changes the returned map leaves later
        /// reads unaffected. The entries must match the names SchemaMigration creates.
        /// </summary>
        public Dictionary<Type, string> TableNames
        {
            get
            {
                return new Dictionary<Type, string>
                {
                    { typeof(RibbonPicture), Plugin.RibbonPictureTableName },
                    { typeof(ProductRibbon), Plugin.ProductRibbonTableName },
                    { typeof(ProductPageRibbon), Plugin.ProductPageRibbonTableName },
                    { typeof(CategoryPageRibbon), Plugin.CategoryPageRibbonTableName },
                };
            }
        }

        /// <summary>
        /// Returns an empty map, so every column keeps its property name.
        /// </summary>
        public Dictionary<(Type, string), string> ColumnName
        {
            get
            {
                return new Dictionary<(Type, string), string>();
            }
        }
    }
}
