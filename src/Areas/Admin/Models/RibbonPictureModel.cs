/*
 * One ribbon picture entry for the admin list and editor. It holds the picture Id, chosen with the
 * Picture editor, and the picture's URL, height and width for display.
 */
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;
using System.ComponentModel.DataAnnotations;

namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models {
    public record RibbonPictureModel : BaseNopEntityModel
    {
        [NopResourceDisplayNameAttribute("ObneRia.ProductRibbons.Admin.RibbonPicture.Picture")]
        [UIHint("Picture")]
        public int PictureId { get; set; }

        [NopResourceDisplayNameAttribute("ObneRia.ProductRibbons.Admin.RibbonPicture.PictureUrl")]
        public string PictureUrl { get; set; }

        /// <summary>
        /// Height and width are kept as text, not numbers, so whatever fills them decides their
        /// format.
        /// </summary>
        [NopResourceDisplayNameAttribute("ObneRia.ProductRibbons.Admin.RibbonPicture.PictureHeight")]
        public string PictureHeight { get; set; }

        [NopResourceDisplayNameAttribute("ObneRia.ProductRibbons.Admin.RibbonPicture.PictureWidth")]
        public string PictureWidth { get; set; }

        public bool IsTrialVersion { get; set; }
    }
}
