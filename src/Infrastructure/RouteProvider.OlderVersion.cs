/*
 * Registers the plugin's named routes. The base routes are registered first, then
 * RetrieveProductRibbons, whose path is prefixed with the language pattern and sent to the
 * ProductRibbons controller's RetrieveProductRibbons action.
 */
namespace ObneRia.Nop.Plugins.ProductRibbons.Infrastructure
{
    using Microsoft.AspNetCore.Builder;
    using Microsoft.AspNetCore.Routing;
    using ObneRia.Nop.Framework.Routing;

    public class RouteProvider : BaseRouteProvider
    {
        protected override string PluginSystemName => Constants.Plugin.SystemName;

        public RouteProvider() : base(true)
        {
        }

        protected override void RegisterRoutesAccessibleByName(IEndpointRouteBuilder routes)
        {
            base.RegisterRoutesAccessibleByName(routes);

            // The language pattern is read from the route builder and placed in front of the route
            // path.
            var routeLanguagePattern = this.GetRouteLanguagePattern(routes);

            routes.MapControllerRoute(
                "RetrieveProductRibbons",
                routeLanguagePattern + "RetrieveProductRibbons/",
                new
                {
                    controller = "ProductRibbons",
                    action = "RetrieveProductRibbons"
                });
        }
    }
}
