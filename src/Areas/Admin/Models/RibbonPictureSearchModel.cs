/*
 * Search input for the ribbon picture list, carrying only the paging fields it inherits.
 */
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models {
    public record RibbonPictureSearchModel : BaseSearchModel
    {
    }
}
