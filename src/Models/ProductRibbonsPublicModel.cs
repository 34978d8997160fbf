/*
 * Wraps the ribbons sent to the storefront; on a new instance the list is empty, not null.
 */
using System.Collections.Generic;

namespace ObneRia.Nop.Plugins.ProductRibbons.Models;

public class ProductRibbonsPublicModel
{
    public ProductRibbonsPublicModel()
    {
        ProductRibbonModels = new List<ProductRibbonModel>();
    }

    public IList<ProductRibbonModel> ProductRibbonModels { get; set; }
}
