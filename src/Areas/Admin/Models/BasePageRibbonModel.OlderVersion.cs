/*
 * Admin form model for one page-specific ribbon. It holds the product and ribbon it belongs to,
 * whether it is shown, its position, text, picture and style strings, and its translated text per
 * language. The category-page and product-page models derive from it and add nothing of their own.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models
{
    public class BasePageRibbonModel : BaseNopEntityModel, ILocalizedModel<BasePageRibbonLocalizedModel>
    {
        /// <summary>
        /// The constructor creates empty lists and an empty picture model, so views and model
        /// binding can fill them without null checks.
        /// </summary>
        public BasePageRibbonModel()
        {
            this.AvailablePositions = new List<SelectListItem>();
            this.RibbonPictureModel = new RibbonPictureModel();
            this.Locales = new List<BasePageRibbonLocalizedModel>();
        }

        public int ProductId { get; set; }

        public int ProductRibbonId { get; set; }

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
        /// Choices for the Position select list. It starts empty and is never filled here.
        /// </summary>
        public IList<SelectListItem> AvailablePositions { get; set; }

        [NopResourceDisplayName("ObneRia.ProductRibbons.Admin.Settings.ProductRibbon.PageRibbon.TextStyle")]
        [DataType(DataType.MultilineText)]
        public string TextStyle { get; set; }

        /// <summary>
        /// The three style fields are free multiline strings with no format checked by this model.
        /// </summary>
        [NopResourceDisplayName("ObneRia.ProductRibbons.Admin.Settings.ProductRibbon.PageRibbon.ImageStyle")]
        [DataType(DataType.MultilineText)]
        public string ImageStyle { get; set; }

        [NopResourceDisplayName("ObneRia.ProductRibbons.Admin.Settings.ProductRibbon.PageRibbon.ContainerStyle")]
        [DataType(DataType.MultilineText)]
        public string ContainerStyle { get; set; }

        /// <summary>
        /// One entry per language, each holding only a translated Text and the language it belongs
        /// to.
        /// </summary>
        public IList<BasePageRibbonLocalizedModel> Locales { get; set; }
    }

    public class BasePageRibbonLocalizedModel : ILocalizedLocaleModel
    {
        public int LanguageId { get; set; }

        [NopResourceDisplayName("ObneRia.ProductRibbons.Admin.Settings.ProductRibbon.PageRibbon.Text")]
        public string Text { get; set; }
    }
}
