// Example host: the storefront pages (a category page with product boxes and a product page), each
// placing the active widget plug-ins' view components; and a product price update that publishes
// the product-updated event, as the host's catalog admin does; and the admin page with each installed
// plug-in's admin menu and Configure link.
using Microsoft.AspNetCore.Mvc;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Cms;
using Nop.Core.Events;
using Nop.Data;
using Nop.Services.Cms;
using Nop.Services.Plugins;
using Nop.Web.Framework.Menu;
using ObneRia.Nop.Framework.Plugin;

namespace ExampleHost;

public class HomeController(IRepository<Product> productRepository, WidgetSettings widgetSettings, IEnumerable<BasePlugin> plugins,
    IEventPublisher eventPublisher) : Controller
{
    public IActionResult Index()
    {
        ViewBag.Widgets = Widgets();
        return View(productRepository.Table.Where(p => p.Published).ToList());
    }

    [Route("product/{id:int}")]
    public async Task<IActionResult> Product(int id)
    {
        var product = await productRepository.GetByIdAsync(id);
        if (product is null)
            return NotFound();
        ViewBag.Widgets = Widgets();
        return View(product);
    }

    [HttpPost("Admin/Product/Update/{id:int}")]
    public async Task<IActionResult> UpdateProduct(int id, decimal price, decimal oldPrice, int stockQuantity)
    {
        var product = await productRepository.GetByIdAsync(id);
        if (product is null)
            return NotFound();
        (product.Price, product.OldPrice, product.StockQuantity) = (price, oldPrice, stockQuantity);
        await productRepository.UpdateAsync(product);
        await eventPublisher.EntityUpdatedAsync(product);
        return Ok();
    }

    [HttpGet("Admin")]
    public async Task<IActionResult> Admin([FromServices] HostPluginSettings hostPluginSettings)
    {
        var menus = new List<(SiteMapNode Menu, string ConfigurationUrl)>();
        foreach (var plugin in plugins.Where(p => p is BaseAdminWidgetPluginnorveRia widget && hostPluginSettings.InstalledPlugins.Contains(widget.SystemName)))
        {
            var root = new SiteMapNode();
            if (plugin is IAdminMenuPlugin menuPlugin)
                await menuPlugin.ManageSiteMapAsync(root);
            menus.Add((root, plugin.GetConfigurationPageUrl()));
        }
        return View(menus);
    }

    private List<string> Widgets() => plugins.OfType<BaseAdminWidgetPluginnorveRia>()
        .Where(p => widgetSettings.ActiveWidgetSystemNames.Contains(p.SystemName))
        .Select(p => ((IWidgetPlugin)p).GetWidgetViewComponentName("body_end_html_tag_before")).ToList();
}
