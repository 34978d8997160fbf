/*
 * Category-page ribbon entity. It adds nothing to BasePageRibbon.
 */
namespace ObneRia.Nop.Plugins.ProductRibbons.Domain
{
    public class CategoryPageRibbon : BasePageRibbon
    {
    }
}
