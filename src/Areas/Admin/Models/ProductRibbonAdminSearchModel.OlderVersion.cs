/*
 * Search criteria for the admin ribbon list. Only the base paging fields apply.
 */
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models
{
    public class ProductRibbonAdminSearchModel : BaseSearchModel
    {
    }
}
