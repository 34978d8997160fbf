/*
 * Names of the views the plugin renders. The short names are storefront views, and the admin names
 * are full dotted paths under the plugin's Views.ProductRibbonsAdmin namespace, except
 * _CreateOrUpdate, which is a plain partial name.
 */
namespace ObneRia.Nop.Plugins.ProductRibbons.Infrastructure.Constants
{
    public class Views
    {
        /// <summary>
        /// ProductRibbonsPlugin returns this as the widget view component for every widget zone.
        /// </summary>
        public const string NopProductRibbons = "NopProductRibbons";
        public const string ViewBasePageRibbonHtml = "BasePageRibbonHtml";
        public const string ViewCategoryPageRibbonHtml = "CategoryPageRibbonHtml";
        public const string ViewProductPageRibbonHtml = "ProductPageRibbonHtml";
        public const string ViewProductRibbonsHtml = "ProductRibbonsHtml";

        /// <summary>
        /// The only admin name without the dotted namespace prefix.
        /// </summary>
        public const string ViewAdminProductRibbonCreateOrUpdate = "_CreateOrUpdate";
        public const string ViewAdminProductRibbonGeneralInformation = "ObneRia.Nop.Plugins.ProductRibbons.Views.ProductRibbonsAdmin.ProductRibbonGeneralInformation";
        public const string ViewAdminBasePageRibbon = "ObneRia.Nop.Plugins.ProductRibbons.Views.ProductRibbonsAdmin.BasePageRibbon";
        public const string ViewAdminCategoryPageRibbon = "ObneRia.Nop.Plugins.ProductRibbons.Views.ProductRibbonsAdmin.CategoryPageRibbon";
        public const string ViewAdminProductPageRibbon = "ObneRia.Nop.Plugins.ProductRibbons.Views.ProductRibbonsAdmin.ProductPageRibbon";
        public const string ViewAdminAddDeleteProductRibbonPicture = "ObneRia.Nop.Plugins.ProductRibbons.Views.ProductRibbonsAdmin.AddDeleteProductRibbonPicture";
        public const string ViewAdminSelectProductRibbonPicture = "ObneRia.Nop.Plugins.ProductRibbons.Views.ProductRibbonsAdmin.SelectProductRibbonPicture";
        public const string ViewAdminProductTokens = "ObneRia.Nop.Plugins.ProductRibbons.Views.ProductRibbonsAdmin._ProductTokens";
    }
}
