/*
 * Search parameters for the ribbon picture list; nothing beyond the base class.
 */
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models
{
    public class RibbonPictureSearchModel : BaseSearchModel
    {
    }
}
