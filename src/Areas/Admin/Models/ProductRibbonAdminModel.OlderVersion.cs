/*
 * Row shown for one ribbon in the admin list: its name, category-page and product-page texts,
 * priority and enabled flag.
 */
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models
{
    public class ProductRibbonAdminModel : BaseNopEntityModel
    {
        public string RibbonName { get; set; }

        public string CategoryRibbonText { get; set; }

        public string ProductRibbonText { get; set; }

        public int Priority { get; set; }

        public bool Enabled { get; set; }
    }
}
