/*
 * Wraps the ribbon models for a public view. The constructor starts the list empty rather than
 * null, so callers can add to it at once.
 */
using System.Collections.Generic;

namespace ObneRia.Nop.Plugins.ProductRibbons.Models
{
    public class ProductRibbonsPublicModel
    {
        public ProductRibbonsPublicModel()
        {
            this.ProductRibbonModels = new List<ProductRibbonModel>();
        }

        public IList<ProductRibbonModel> ProductRibbonModels { get; set; }
    }
}
