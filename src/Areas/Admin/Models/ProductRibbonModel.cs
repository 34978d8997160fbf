/*
 * Gathers what the ribbon edit page needs into one model: the general details, the category-page
 * and product-page ribbon parts, the store mapping and a trial flag. The constructor gives each
 * part a new instance, so the view and model binding start from non-null objects. The setters add
 * no checks, so a caller can still replace a part with null.
 */
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;
using ObneRia.Nop.Framework.Areas.Admin.Models;

namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models {
    public record ProductRibbonModel : BaseNopEntityModel
    {
        /// <summary>
        /// Backing fields for the properties below; the accessors only read and write them, with no
        /// other logic.
        /// </summary>
        private bool isTrialVersion;
        private ProductRibbonGeneralInformationModel ribbonGeneralInformation;
        private CategoryPageRibbonModel categoryPageRibbon;
        private ProductPageRibbonModel productPageRibbon;
        private StoreMappingModel storeMappingModel;

        /// <summary>
        /// Without these assignments each part would start as null, and any access through it would
        /// throw a NullReferenceException.
        /// </summary>
        public ProductRibbonModel()
        {
            RibbonGeneralInformation = new ProductRibbonGeneralInformationModel();
            CategoryPageRibbon = new CategoryPageRibbonModel();
            ProductPageRibbon = new ProductPageRibbonModel();
            StoreMappingModel = new StoreMappingModel();
        }

        /// <summary>
        /// Carried only as data here; nothing in this model changes with its value.
        /// </summary>
        public bool IsTrialVersion
        {
            get
            {
                return this.isTrialVersion;
            }
            set {
                this.isTrialVersion = value;
            }
        }

        public ProductRibbonGeneralInformationModel RibbonGeneralInformation
        {
            get
            {
                return this.ribbonGeneralInformation;
            }
            set {
                this.ribbonGeneralInformation = value;
            }
        }

        public CategoryPageRibbonModel CategoryPageRibbon
        {
            get
            {
                return this.categoryPageRibbon;
            }
            set {
                this.categoryPageRibbon = value;
            }
        }

        public ProductPageRibbonModel ProductPageRibbon
        {
            get
            {
                return this.productPageRibbon;
            }
            set {
                this.productPageRibbon = value;
            }
        }

        public StoreMappingModel StoreMappingModel
        {
            get
            {
                return this.storeMappingModel;
            }
            set {
                this.storeMappingModel = value;
            }
        }
    }
}
