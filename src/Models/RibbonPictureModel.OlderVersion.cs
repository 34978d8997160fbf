/*
 * Entity-backed view model whose only extra member is the picture's URL.
 */
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace ObneRia.Nop.Plugins.ProductRibbons.Models
{
    public class RibbonPictureModel : BaseNopEntityModel
    {
        public string PictureUrl { get; set; }
    }
}
