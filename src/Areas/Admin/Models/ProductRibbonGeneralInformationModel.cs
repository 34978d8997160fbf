/*
 * Holds the general part of one ribbon's admin form, bound to and from the editor view. It covers
 * the on/off state, name, priority, an optional date window, a store limit and whether no more
 * ribbons are added after this one. Each label comes from a localized resource key, and the Id
 * comes from BaseNopEntityModel.
 */
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;
using System;
using System.ComponentModel.DataAnnotations;

namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models {
    public record ProductRibbonGeneralInformationModel : BaseNopEntityModel
    {
        [NopResourceDisplayNameAttribute("ObneRia.ProductRibbons.Admin.Settings.ProductRibbon.ProductRibbonGeneralInformation.Enabled")]
        public bool Enabled { get; set; }


        [NopResourceDisplayNameAttribute("ObneRia.ProductRibbons.Admin.Settings.ProductRibbon.ProductRibbonGeneralInformation.Name")]
        public string Name { get; set; }

        [NopResourceDisplayNameAttribute("ObneRia.ProductRibbons.Admin.Settings.ProductRibbon.ProductRibbonGeneralInformation.StopAddingRibbonsAftherThisOneIsAdded")]
        public bool StopAddingRibbonsAftherThisOneIsAdded { get; set; }

        [NopResourceDisplayNameAttribute("ObneRia.ProductRibbons.Admin.Settings.ProductRibbon.ProductRibbonGeneralInformation.Priority")]
        public int Priority { get; set; }

        /// <summary>
        /// Nullable and shown with the DateNullable editor, so a blank field binds to null and
        /// leaves that end of the range open.
        /// </summary>
        [NopResourceDisplayNameAttribute("ObneRia.ProductRibbons.Admin.Settings.ProductRibbon.ProductRibbonGeneralInformation.FromDate")]
        [UIHint("DateNullable")]
        public DateTime? FromDate { get; set; }

        [NopResourceDisplayNameAttribute("ObneRia.ProductRibbons.Admin.Settings.ProductRibbon.ProductRibbonGeneralInformation.ToDate")]
        [UIHint("DateNullable")]
        public DateTime? ToDate { get; set; }

        /// <summary>
        /// Reuses the core product store-limit label key rather than a key of the plugin's own.
        /// </summary>
        [NopResourceDisplayNameAttribute("Admin.Catalog.Products.Fields.LimitedToStores")]
        public bool LimitedToStores { get; set; }
    }
}
