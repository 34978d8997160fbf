/*
 * Holds a set of category-page ids and a single product-page id, and ProductPageId starts at 0.
 */
namespace ObneRia.Nop.Plugins.ProductRibbons.Models
{
    public class ProductRibbonsInfoModel
    {
        public ProductRibbonsInfoModel()
        {
            this.ProductPageId = 0;
        }

        public int[] CategoryPageIds { get; set; }

        public int ProductPageId { get; set; }
    }
}
