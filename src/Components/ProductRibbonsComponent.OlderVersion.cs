/*
 * View component that renders the ribbons view only while the plugin settings are enabled.
 */
using ObneRia.Nop.Plugins.ProductRibbons.Domain;
using Microsoft.AspNetCore.Mvc;

namespace ObneRia.Nop.Plugins.ProductRibbons.Components
{
    [ViewComponent(Name = "NopProductRibbons")]
    public class ProductRibbonsComponent : ViewComponent
    {
        private readonly ProductRibbonsSettings _productRibbonsSettings;

        public ProductRibbonsComponent(ProductRibbonsSettings productRibbonsSettings)
        {
            this._productRibbonsSettings = productRibbonsSettings;
        }

        public IViewComponentResult Invoke()
        {
            // With the plugin disabled it returns empty content, so a page embedding the component
            // outputs nothing from it.
            if (!this._productRibbonsSettings.Enabled)
            {
                return Content(string.Empty);
            }

            return View("NopProductRibbons");
        }
    }
}
