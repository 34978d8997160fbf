/*
 * Carries category and product ids; only ProductPageId is set, to 0, leaving CategoryPageIds null.
 */
namespace ObneRia.Nop.Plugins.ProductRibbons.Models;

public class ProductRibbonsInfoModel
{
    public ProductRibbonsInfoModel()
    {
        ProductPageId = 0;
    }

    public int[] CategoryPageIds { get; set; }

    public int ProductPageId { get; set; }
}
