/*
 * Admin form model for the plugin settings, with the CSS selectors that locate product boxes and
 * picture containers on store pages.
 */
using System.ComponentModel.DataAnnotations;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models
{
    public class ProductRibbonsSettingsModel
    {
        public bool IsTrialVersion { get; set; }

        [NopResourceDisplayName("ObneRia.ProductRibbons.Admin.Settings.Enabled")]
        public bool Enabled { get; set; }
        /// <summary>
        /// Each setting has a matching _OverrideForStore flag, following the nopCommerce
        /// multi-store settings pattern, which records whether the value applies to the selected
        /// store.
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
        /// The store scope the form was loaded for; it is what the _OverrideForStore flags refer
        /// to.
        /// </summary>
        public int ActiveStoreScopeConfiguration { get; set; }
    }
}
