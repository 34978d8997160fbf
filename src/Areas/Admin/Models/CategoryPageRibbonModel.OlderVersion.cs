/*
 * Category-page variant of BasePageRibbonModel, with no members of its own.
 */
namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models
{
    public class CategoryPageRibbonModel : BasePageRibbonModel
    {
    }
}
