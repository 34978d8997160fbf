/*
 * Paged grid result whose rows are ProductRibbonAdminModel entries, with paging taken from the
 * base.
 */
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models
{
    public class ProductRibbonAdminListModel : BasePagedListModel<ProductRibbonAdminModel>
    {
    }
}
