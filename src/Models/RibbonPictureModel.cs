/*
 * Picture entity model that exposes only the URL a view needs.
 */
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Plugins.ProductRibbons.Models;

public record RibbonPictureModel : BaseNopEntityModel
{
    public string PictureUrl { get; set; }
}
