/*
 * Admin model for one ribbon picture, with its picture id, URL and pixel size.
 */
using System.ComponentModel.DataAnnotations;

using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models
{
    public class RibbonPictureModel : BaseNopEntityModel
    {
        [NopResourceDisplayName("ObneRia.ProductRibbons.Admin.RibbonPicture.Picture")]
        [UIHint("Picture")]
        public int PictureId { get; set; }

        [NopResourceDisplayName("ObneRia.ProductRibbons.Admin.RibbonPicture.PictureUrl")]
        public string PictureUrl { get; set; }

        /// <summary>
        /// Stored as text with a unit, such as "40px", as filled in by the model factory.
        /// </summary>
        [NopResourceDisplayName("ObneRia.ProductRibbons.Admin.RibbonPicture.PictureHeight")]
        public string PictureHeight { get; set; }

        [NopResourceDisplayName("ObneRia.ProductRibbons.Admin.RibbonPicture.PictureWidth")]
        public string PictureWidth { get; set; }

        public bool IsTrialVersion { get; set; }
    }
}
