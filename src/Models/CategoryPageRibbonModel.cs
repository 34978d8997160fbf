/*
 * Ribbon settings for category listings; adds nothing to the shared base model.
 */
namespace ObneRia.Nop.Plugins.ProductRibbons.Models;

public record CategoryPageRibbonModel : BasePageRibbonModel
{
}
