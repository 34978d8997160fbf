/*
 * Declares one asynchronous method that returns a string built from a product and a ribbon text
 * template.
 */
namespace ObneRia.Nop.Plugins.ProductRibbons.TokenManager
{
    using global::Nop.Core.Domain.Catalog;

    public interface IProductRibbonsTokenManager
    {
        System.Threading.Tasks.Task<string> GetRibbonTextDataStringAsync(Product product, string ribbonTextTemplateString);
    }
}
