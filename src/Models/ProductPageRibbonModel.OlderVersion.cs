/*
 * Product-page ribbon view model; it adds nothing to BasePageRibbonModel.
 */
namespace ObneRia.Nop.Plugins.ProductRibbons.Models
{
    public class ProductPageRibbonModel : BasePageRibbonModel
    {
    }
}
