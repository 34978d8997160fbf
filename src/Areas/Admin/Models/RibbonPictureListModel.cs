/*
 * Paged result of RibbonPictureModel rows; all paging fields come from BasePagedListModel.
 */
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models {
    public record RibbonPictureListModel : BasePagedListModel<RibbonPictureModel>
    {
    }
}
