/*
 * Declares asynchronous storage and lookup operations for product ribbons, their category-page and
 * product-page records, and ribbon pictures.
 */
namespace ObneRia.Nop.Plugins.ProductRibbons.Services
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using ObneRia.Nop.Plugins.ProductRibbons.Domain;

    public interface IProductRibbonService
    {
        /// <summary>
        /// Takes the ribbon together with its category-page and product-page records, so all three
        /// are passed in one call.
        /// </summary>
        Task InsertProductRibbonAsync(ProductRibbon productRibbon, CategoryPageRibbon categoryPageRibbon, ProductPageRibbon productPageRibbon);
        Task UpdateProductRibbonAsync(ProductRibbon productRibbon, CategoryPageRibbon categoryPageRibbon, ProductPageRibbon productPageRibbon);
        /// <summary>
        /// Overload that receives only the ribbon, without the two page records.
        /// </summary>
        Task UpdateProductRibbonAsync(ProductRibbon productRibbon);
        Task DeleteProductRibbonAsync(ProductRibbon productRibbon);
        Task<List<ProductRibbon>> GetAllProductRibbonsAsync();
        Task<List<ProductRibbon>> GetAllAvailableProductRibbonsAsync();
        Task<ProductRibbon> GetProductRibbonByIdAsync(int productRibbonId);
        /// <summary>
        /// Both page records are looked up by the owning ribbon's id, not by an id of their own.
        /// </summary>
        Task<CategoryPageRibbon> GetCategoryPageRibbonByProductRibbonIdAsync(int productRibbonId);
        Task<ProductPageRibbon> GetProductPageRibbonByProductRibbonIdAsync(int productRibbonId);

        Task InsertRibbonPictureAsync(RibbonPicture ribbonPicture);
        Task DeleteRibbonPictureAsync(RibbonPicture ribbonPicture);
        Task<List<RibbonPicture>> GetAllRibbonPicturesAsync();
        Task<RibbonPicture> GetRibbonPictureByIdAsync(int? ribbonPictureId);
    }
}
