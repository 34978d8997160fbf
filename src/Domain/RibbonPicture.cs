/*
 * Entity recording a Nop picture's Id as an available ribbon image.
 */
namespace ObneRia.Nop.Plugins.ProductRibbons.Domain
{
    using global::Nop.Core;

    public class RibbonPicture : BaseEntity
    {
        public int PictureId { get; set; }
    }
}
