/*
 * Search request for the admin ribbon list, carrying only the paging fields inherited from
 * BaseSearchModel.
 */
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models;

public record ProductRibbonAdminSearchModel : BaseSearchModel
{
}
