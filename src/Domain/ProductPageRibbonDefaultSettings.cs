/*
 * Settings object, stored through Nop's ISettings support. It holds an enable flag and style
 * strings for product-page ribbons, plus an inner-container style and CSS selectors that the
 * entity lacks.
 */
using Nop.Core.Configuration;

namespace ObneRia.Nop.Plugins.ProductRibbons.Domain
{
    public class ProductPageRibbonDefaultSettings : ISettings
    {
        public bool Enabled { get; set; }

        public string TextStyle { get; set; }

        public string ImageStyle { get; set; }

        public string ContainerStyle { get; set; }

        public string InnerContainerStyle { get; set; }

        public string CssSelectors { get; set; }
    }
}
