namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Factories
{
    using System.Collections.Generic;
    using ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models;

    /// <summary>
    /// Contract for building admin-side models for the ribbon list and picture choices.
    /// </summary>
    public interface IProductRibbonModelFactory
    {
        IList<ProductRibbonAdminModel> PrepareListModel();
        IList<RibbonPictureModel> PrepareRibbonPictureModels();
    }
}
