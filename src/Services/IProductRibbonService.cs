namespace ObneRia.Nop.Plugins.ProductRibbons.Services
{
    using System.Collections.Generic;
    using ObneRia.Nop.Plugins.ProductRibbons.Domain;

    public interface IProductRibbonService
    {
        /// <summary>
        /// Saves a ribbon together with its category-page and product-page settings as one call.
        /// </summary>
        void InsertProductRibbon(ProductRibbon productRibbon, CategoryPageRibbon categoryPageRibbon, ProductPageRibbon productPageRibbon);
        void UpdateProductRibbon(ProductRibbon productRibbon, CategoryPageRibbon categoryPageRibbon, ProductPageRibbon productPageRibbon);
        /// <summary>
        /// Overload that updates only the ribbon itself, leaving both page settings untouched.
        /// </summary>
        void UpdateProductRibbon(ProductRibbon productRibbon);
        void DeleteProductRibbon(ProductRibbon productRibbon);
        List<ProductRibbon> GetAllProductRibbons();
        List<ProductRibbon> GetAllAvailableProductRibbons();
        ProductRibbon GetProductRibbonById(int productRibbonId);
        CategoryPageRibbon GetCategoryPageRibbonByProductRibbonId(int productRibbonId);
        ProductPageRibbon GetProductPageRibbonByProductRibbonId(int productRibbonId);

        void InsertRibbonPicture(RibbonPicture ribbonPicture);
        void DeleteRibbonPicture(RibbonPicture ribbonPicture);
        List<RibbonPicture> GetAllRibbonPictures();
        /// <summary>
        /// The id is nullable, so callers may pass null when a ribbon has no picture.
        /// </summary>
        RibbonPicture GetRibbonPictureById(int? ribbonPictureId);
    }
}
