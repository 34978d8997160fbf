/*
 * Holds the add-on's settings for the admin configuration page: whether it is enabled, plus four
 * selector strings for product boxes and product-page pictures. Following the nopCommerce
 * multi-store pattern, each setting has a matching _OverrideForStore flag.
 * ActiveStoreScopeConfiguration carries the store scope being edited.
 */
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models
{
    public class ProductRibbonsSettingsModel
    {
        public ProductRibbonsSettingsModel()
        {
        }

        public bool IsTrialVersion { get; set; }

        [NopResourceDisplayName("ObneRia.ProductRibbons.Admin.Settings.Enabled")]
        public bool Enabled { get; set; }

        /// <summary>
        /// Pairs with Enabled; each _OverrideForStore flag below does the same for the setting just
        /// above it.
        /// </summary>
        public bool Enabled_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.ProductRibbons.Admin.Settings.ProductBoxSelector")]
        public string ProductBoxSelector { get; set; }

        public bool ProductBoxSelector_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.ProductRibbons.Admin.Settings.ProductBoxPictureContainerSelector")]
        public string ProductBoxPictureContainerSelector { get; set; }
        
        public bool ProductBoxPictureContainerSelector_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.ProductRibbons.Admin.Settings.ProductPagePicturesParentContainerSelector")]
        public string ProductPagePicturesParentContainerSelector { get; set; }

        public bool ProductPagePicturesParentContainerSelector_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.ProductRibbons.Admin.Settings.ProductPageBugPictureContainerSelector")]
        public string ProductPageBugPictureContainerSelector { get; set; }

        public bool ProductPageBugPictureContainerSelector_OverrideForStore { get; set; }

        /// <summary>
        /// Set by whatever builds the model; the override flags are read against this scope.
        /// </summary>
        public int ActiveStoreScopeConfiguration { get; set; }
    }
}
