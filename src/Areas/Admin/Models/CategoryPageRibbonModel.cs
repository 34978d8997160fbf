/*
 * Ribbon model for category pages, adding nothing to the shared page-ribbon fields.
 */
namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models;

public record CategoryPageRibbonModel : BasePageRibbonModel
{
}
