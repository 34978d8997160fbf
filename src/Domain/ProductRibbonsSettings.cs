/*
 * Plugin-wide settings: a master Enabled flag and the selector strings for the product box, its
 * picture container and the product-page picture containers.
 */
using Nop.Core.Configuration;

namespace ObneRia.Nop.Plugins.ProductRibbons.Domain
{
    public class ProductRibbonsSettings : ISettings
    {
        public bool Enabled { get; set; }

        public string ProductBoxSelector { get; set; }

        public string ProductBoxPictureContainerSelector { get; set; }

        public string ProductPagePicturesParentContainerSelector { get; set; }

        public string ProductPageBugPictureContainerSelector { get; set; }
    }
}
