/*
 * Renders the storefront ribbon view named NopProductRibbons, but only while the injected settings
 * have Enabled set. When the feature is off, Invoke returns empty content, so the hosting page
 * gets no markup from this component.
 */
using Microsoft.AspNetCore.Mvc;
using ObneRia.Nop.Plugins.ProductRibbons.Domain;
using ObneRia.Nop.Plugins.ProductRibbons.Infrastructure.Constants;

namespace ObneRia.Nop.Plugins.ProductRibbons.Components;

/// <summary>
/// Represents the product ribbons view component
/// </summary>
[ViewComponent(Name = "NopProductRibbons")]
public class ProductRibbonsComponent : ViewComponent
{
    private readonly ProductRibbonsSettings _productRibbonsSettings;

    public ProductRibbonsComponent(ProductRibbonsSettings productRibbonsSettings)
    {
        _productRibbonsSettings = productRibbonsSettings;
    }

    /// <summary>
    /// Invoke view component
    /// </summary>
    /// <returns>View component result</returns>
    public IViewComponentResult Invoke()
    {
        if (!_productRibbonsSettings.Enabled)
        {
            return Content(string.Empty);
        }

        return View(Views.NopProductRibbons);
    }
}
