/*
 * Holds the admin edit data for one ribbon on a page: its product and ribbon ids, an optional
 * picture, an enabled flag, a position picked from a select list, the display text, three
 * free-form style strings, and per-language text. The category-page and product-page models derive
 * from it and add nothing. The constructor creates the lists and the picture model, so a view can
 * bind to them before anything else is filled in.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models;

public record BasePageRibbonModel : BaseNopEntityModel, ILocalizedModel<BasePageRibbonLocalizedModel>
{
    public BasePageRibbonModel()
    {
        AvailablePositions = new List<SelectListItem>();
        RibbonPictureModel = new RibbonPictureModel();
        Locales = new List<BasePageRibbonLocalizedModel>();
    }

    public int ProductId { get; set; }

    public int ProductRibbonId { get; set; }

    /// <summary>
    /// Null when no picture id is given, unlike ProductId and ProductRibbonId, which default to
    /// zero.
    /// </summary>
    public int? PictureId { get; set; }

    public RibbonPictureModel RibbonPictureModel { get; set; }

    public string ProductSeName { get; set; }

    [NopResourceDisplayName("ObneRia.ProductRibbons.Admin.Settings.ProductRibbon.PageRibbon.Enabled")]
    public bool Enabled { get; set; }

    [NopResourceDisplayName("ObneRia.ProductRibbons.Admin.Settings.ProductRibbon.PageRibbon.Position")]
    public string Position { get; set; }

    [NopResourceDisplayName("ObneRia.ProductRibbons.Admin.Settings.ProductRibbon.PageRibbon.Text")]
    public string Text { get; set; }

    /// <summary>
    /// Options offered for Position, which itself is kept as a plain string.
    /// </summary>
    public IList<SelectListItem> AvailablePositions { get; set; }

    [NopResourceDisplayName("ObneRia.ProductRibbons.Admin.Settings.ProductRibbon.PageRibbon.TextStyle")]
    [DataType(DataType.MultilineText)]
    public string TextStyle { get; set; }

    [NopResourceDisplayName("ObneRia.ProductRibbons.Admin.Settings.ProductRibbon.PageRibbon.ImageStyle")]
    [DataType(DataType.MultilineText)]
    public string ImageStyle { get; set; }

    [NopResourceDisplayName("ObneRia.ProductRibbons.Admin.Settings.ProductRibbon.PageRibbon.ContainerStyle")]
    [DataType(DataType.MultilineText)]
    public string ContainerStyle { get; set; }

    /// <summary>
    /// One entry per language, each pairing a LanguageId with that language's ribbon text.
    /// </summary>
    public IList<BasePageRibbonLocalizedModel> Locales { get; set; }
}

public class BasePageRibbonLocalizedModel : ILocalizedLocaleModel
{
    public int LanguageId { get; set; }

    [NopResourceDisplayName("ObneRia.ProductRibbons.Admin.Settings.ProductRibbon.PageRibbon.Text")]
    public string Text { get; set; }
}
