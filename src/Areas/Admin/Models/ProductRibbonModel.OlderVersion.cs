/*
 * Edit model for one ribbon, holding its general information, its category page and product page
 * display parts, and its store mapping.
 */
using Nop.Web.Framework.Models;
using ObneRia.Nop.Framework.Areas.Admin.Models;

namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models
{
    public class ProductRibbonModel : BaseNopEntityModel
    {
        /// <summary>
        /// Creates every sub-model up front, so a new, empty ribbon form has no null sections to
        /// bind.
        /// </summary>
        public ProductRibbonModel()
        {
            this.RibbonGeneralInformation = new ProductRibbonGeneralInformationModel();
            this.CategoryPageRibbon = new CategoryPageRibbonModel();
            this.ProductPageRibbon = new ProductPageRibbonModel();
            this.StoreMappingModel = new StoreMappingModel();
        }

        public bool IsTrialVersion { get; set; }

        public ProductRibbonGeneralInformationModel RibbonGeneralInformation { get; set; }

        public CategoryPageRibbonModel CategoryPageRibbon { get; set; }

        public ProductPageRibbonModel ProductPageRibbon { get; set; }

        public StoreMappingModel StoreMappingModel { get; set; }
    }
}
