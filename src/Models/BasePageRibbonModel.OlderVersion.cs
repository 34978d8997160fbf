/*
 * Holds the fields shared by category-page and product-page ribbon views: display styles and
 * position, ribbon text, the owning product and ribbon ids, and an optional picture.
 */
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace ObneRia.Nop.Plugins.ProductRibbons.Models
{
    public class BasePageRibbonModel : BaseNopEntityModel
    {
        public BasePageRibbonModel()
        {
            // Creating the picture model here means RibbonPictureModel is never null on a freshly
            // built instance.
            this.RibbonPictureModel = new RibbonPictureModel();
        }

        public bool Enabled { get; set; }

        public string Name { get; set; }

        public string Position { get; set; }

        public string TextStyle { get; set; }

        public string ImageStyle { get; set; }

        public string ContainerStyle { get; set; }

        public int ProductId { get; set; }

        public int ProductRibbonId { get; set; }

        /// <summary>
        /// Nullable. When this value is passed to ProductRibbonService.GetRibbonPictureById, both
        /// null and 0 return null.
        /// </summary>
        public int? PictureId { get; set; }

        public string ProductSeName { get; set; }

        public string Text { get; set; }

        public RibbonPictureModel RibbonPictureModel { get; set; }
    }
}
