/*
 * One row of the admin ribbon list: the ribbon name, its category-page and product-page texts, its
 * priority and its enabled flag.
 */
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models;

public record ProductRibbonAdminModel : BaseNopEntityModel
{
    public string RibbonName { get; set; }

    public string CategoryRibbonText { get; set; }

    public string ProductRibbonText { get; set; }

    public int Priority { get; set; }

    public bool Enabled { get; set; }
}
