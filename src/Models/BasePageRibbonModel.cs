/*
 * Holds one ribbon's settings for one page type. The category-listing and product-page models
 * share these settings, and the picture is nested as its own model, which the constructor always
 * creates, so views can read its URL without a null check.
 */
using System.ComponentModel.DataAnnotations;
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Plugins.ProductRibbons.Models;

public record BasePageRibbonModel : BaseNopEntityModel
{
    public BasePageRibbonModel()
    {
        RibbonPictureModel = new RibbonPictureModel();
    }

    public bool Enabled { get; set; }

    public string Name { get; set; }

    public string Position { get; set; }

    /// <summary>
    /// MultilineText makes the editor templates render these style fields as text areas.
    /// </summary>
    [DataType(DataType.MultilineText)]
    public string TextStyle { get; set; }

    [DataType(DataType.MultilineText)]
    public string ImageStyle { get; set; }

    [DataType(DataType.MultilineText)]
    public string ContainerStyle { get; set; }

    public int ProductId { get; set; }

    public int ProductRibbonId { get; set; }

    public int? PictureId { get; set; }

    public string ProductSeName { get; set; }

    public string Text { get; set; }

    public RibbonPictureModel RibbonPictureModel { get; set; }
}
