/*
 * Declares how admin view models are prepared asynchronously: one list for the ribbons and one for
 * their pictures.
 */
namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Factories
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models;

    public interface IProductRibbonModelFactory
    {
        Task<IList<ProductRibbonAdminModel>> PrepareListModelAsync();
        Task<IList<RibbonPictureModel>> PrepareRibbonPictureModelsAsync();
    }
}
