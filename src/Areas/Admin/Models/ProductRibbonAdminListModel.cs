/*
 * Paged grid result for the admin ribbon list, holding ProductRibbonAdminModel rows.
 */
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models;

public record ProductRibbonAdminListModel : BasePagedListModel<ProductRibbonAdminModel>
{
}
