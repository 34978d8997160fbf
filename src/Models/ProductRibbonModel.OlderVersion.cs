/*
 * Groups one ribbon's category-page and product-page view models under a single entity model. The
 * constructor creates both, so neither property is null on a new instance.
 */
using Nop.Core.Domain.Discounts;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace ObneRia.Nop.Plugins.ProductRibbons.Models
{
    public class ProductRibbonModel : BaseNopEntityModel
    {
        public ProductRibbonModel()
        {
            this.CategoryPageRibbon = new CategoryPageRibbonModel();
            this.ProductPageRibbon = new ProductPageRibbonModel();
        }

        public CategoryPageRibbonModel CategoryPageRibbon { get; set; }

        public ProductPageRibbonModel ProductPageRibbon { get; set; }
    }
}
