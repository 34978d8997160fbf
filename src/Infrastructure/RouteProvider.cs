/*
 * Registers one named storefront route for fetching ribbons, after the base provider's own routes.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using ObneRia.Nop.Framework.Routing;

namespace ObneRia.Nop.Plugins.ProductRibbons.Infrastructure;

public class RouteProvider : BaseRouteProvider
{

    protected override string PluginSystemName => Constants.Plugin.SystemName;

    public RouteProvider()
        : base(true)
    {
    }

    protected override async Task RegisterRoutesAccessibleByNameAsync(IEndpointRouteBuilder routes)
    {
        await base.RegisterRoutesAccessibleByNameAsync(routes);

        // The base language pattern is placed before the path, so this route carries the same
        // language segment as the others.
        string routeLanguagePattern = await GetRouteLanguagePatternAsync(routes);

        routes.MapControllerRoute(
            "RetrieveProductRibbons",
            $"{routeLanguagePattern}RetrieveProductRibbons/",
            new { controller = "ProductRibbons", action = "RetrieveProductRibbons" });
    }
}
