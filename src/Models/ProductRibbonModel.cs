/*
 * Pairs one ribbon's category-listing and product-page settings; the constructor creates both, so
 * neither is null on a new model.
 */
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Plugins.ProductRibbons.Models;

public record ProductRibbonModel : BaseNopEntityModel
{
    public ProductRibbonModel()
    {
        CategoryPageRibbon = new CategoryPageRibbonModel();
        ProductPageRibbon = new ProductPageRibbonModel();
    }

    public CategoryPageRibbonModel CategoryPageRibbon { get; set; }

    public ProductPageRibbonModel ProductPageRibbon { get; set; }
}
