/*
 * Carries a ribbon's general settings for the admin edit form. These are whether it is on, its
 * name and priority, an optional date pair, the store limitation, and whether lower-priority
 * ribbons are suppressed once it applies.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models
{
    public class ProductRibbonGeneralInformationModel : BaseNopEntityModel
    {
        [NopResourceDisplayName("ObneRia.ProductRibbons.Admin.Settings.ProductRibbon.ProductRibbonGeneralInformation.Enabled")]
        public bool Enabled { get; set; }

        [NopResourceDisplayName("ObneRia.ProductRibbons.Admin.Settings.ProductRibbon.ProductRibbonGeneralInformation.Name")]
        public string Name { get; set; }

        /// <summary>
        /// The public controller reads a flag of the same name on the ribbon entity. Once a flagged
        /// ribbon matches, it stops testing lower-priority ribbons for that product.
        /// </summary>
        [NopResourceDisplayName("ObneRia.ProductRibbons.Admin.Settings.ProductRibbon.ProductRibbonGeneralInformation.StopAddingRibbonsAftherThisOneIsAdded")]
        public bool StopAddingRibbonsAftherThisOneIsAdded { get; set; }

        /// <summary>
        /// The public controller sorts ribbons by ascending Priority, so a smaller number is tested
        /// first.
        /// </summary>
        [NopResourceDisplayName("ObneRia.ProductRibbons.Admin.Settings.ProductRibbon.ProductRibbonGeneralInformation.Priority")]
        public int Priority { get; set; }

        /// <summary>
        /// Both dates are nullable and use the DateNullable editor, so either may be left empty.
        /// </summary>
        [UIHint("DateNullable")]
        [NopResourceDisplayName("ObneRia.ProductRibbons.Admin.Settings.ProductRibbon.ProductRibbonGeneralInformation.FromDate")]
        public DateTime? FromDate { get; set; }

        [UIHint("DateNullable")]
        [NopResourceDisplayName("ObneRia.ProductRibbons.Admin.Settings.ProductRibbon.ProductRibbonGeneralInformation.ToDate")]
        public DateTime? ToDate { get; set; }

        [NopResourceDisplayName("Admin.Catalog.Products.Fields.LimitedToStores")]
        public bool LimitedToStores { get; set; }
    }
}
