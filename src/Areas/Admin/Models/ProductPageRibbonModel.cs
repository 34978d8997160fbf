/*
 * Ribbon model for product pages, adding nothing to the shared page-ribbon fields.
 */
namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models;

public record ProductPageRibbonModel : BasePageRibbonModel
{
}
