/*
 * Ribbon settings for the product page; adds nothing to the shared base model.
 */
namespace ObneRia.Nop.Plugins.ProductRibbons.Models;

public record ProductPageRibbonModel : BasePageRibbonModel
{
}
