/*
 * Category-page ribbon view model; it adds nothing to BasePageRibbonModel.
 */
namespace ObneRia.Nop.Plugins.ProductRibbons.Models
{
    public class CategoryPageRibbonModel : BasePageRibbonModel
    {
    }
}
