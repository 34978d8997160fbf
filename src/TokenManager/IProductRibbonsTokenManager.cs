namespace ObneRia.Nop.Plugins.ProductRibbons.TokenManager
{
    using global::Nop.Core.Domain.Catalog;

    /// <summary>
    /// Contract for filling a ribbon text template with one product's details.
    /// </summary>
    public interface IProductRibbonsTokenManager
    {
        string GetRibbonTextDataString(Product product, string ribbonTextTemplateString);
    }
}
