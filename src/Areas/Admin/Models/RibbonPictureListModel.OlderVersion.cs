/*
 * Paged list of ribbon picture models; it adds nothing to its base class.
 */
using ObneRia.Nop.Plugins.ProductRibbons.Domain;
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models
{
    public class RibbonPictureListModel : BasePagedListModel<RibbonPictureModel>
    {
    }
}
