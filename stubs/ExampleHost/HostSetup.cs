// Example host: the host's own tables, its seed data (store, language and its own resources, currency,
// an administrator, a category and products) and the plug-in install/uninstall bookkeeping.
using Nop.Core.Configuration;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Configuration;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Logging;
using Nop.Core.Domain.Media;
using Nop.Core.Domain.Seo;
using Nop.Core.Domain.Stores;
using Nop.Data;
using Nop.Data.Migrations;
using Nop.Services.Configuration;
using Nop.Services.Plugins;
using ObneRia.Nop.Framework.Plugin;

namespace ExampleHost;

/// <summary>System names of the installed plug-ins.</summary>
public class HostPluginSettings : ISettings
{
    /// <summary>
    /// Installed plug-ins are kept here as a setting, whereas nopCommerce lists their system names
    /// in a JSON file that its plugin service keeps.
    /// </summary>
    public List<string> InstalledPlugins { get; set; } = new();
}

public static class HostSetup
{
    public static async Task CreateAndSeedAsync(IServiceProvider services)
    {
        services.GetRequiredService<IMigrationManager>().CreateTablesIfMissing(typeof(Setting), typeof(Store), typeof(Language),
            typeof(Currency), typeof(Customer), typeof(CustomerRole), typeof(CustomerCustomerRoleMapping), typeof(Product),
            typeof(TierPrice), typeof(Category), typeof(ProductCategory), typeof(LocalizedProperty), typeof(LocaleStringResource),
            typeof(Log), typeof(Picture), typeof(PictureBinary), typeof(UrlRecord), typeof(StoreMapping));
        var stores = services.GetRequiredService<IRepository<Store>>();
        if (stores.Table.Any())
            return;
        await stores.InsertAsync(new Store { Name = "Example store", Url = "http://localhost:5000/" });
        var language = new Language { Name = "English", LanguageCulture = "en-US", UniqueSeoCode = "en" };
        await services.GetRequiredService<IRepository<Language>>().InsertAsync(language);
        foreach (var (name, value) in new[] { ("Admin.Configuration.Updated", "The settings have been saved."), ("Admin.Catalog.Products.Fields.LimitedToStores", "Limited to stores") })
            await services.GetRequiredService<IRepository<LocaleStringResource>>().InsertAsync(new LocaleStringResource { LanguageId = language.Id, ResourceName = name, ResourceValue = value });
        await services.GetRequiredService<IRepository<Currency>>().InsertAsync(new Currency { Name = "US Dollar", CurrencyCode = "USD", DisplayLocale = "en-US" });
        var admin = new Customer { Username = "admin", Email = "admin@example.com" };
        await services.GetRequiredService<IRepository<Customer>>().InsertAsync(admin);
        var role = new CustomerRole { Name = "Administrators", SystemName = "Administrators" };
        await services.GetRequiredService<IRepository<CustomerRole>>().InsertAsync(role);
        await services.GetRequiredService<IRepository<CustomerCustomerRoleMapping>>().InsertAsync(new CustomerCustomerRoleMapping { CustomerId = admin.Id, CustomerRoleId = role.Id });

        var category = new Category { Name = "Garden" };
        await services.GetRequiredService<IRepository<Category>>().InsertAsync(category);
        var products = new[]
        {
            new Product { Name = "Watering can", Price = 12m, OldPrice = 15m, StockQuantity = 7, Weight = 1 },
            new Product { Name = "Spade", Price = 30m, StockQuantity = 3, Weight = 2 },
            new Product { Name = "Seed box", Price = 8m, StockQuantity = 40, Weight = 0.5m }
        };
        foreach (var product in products)
        {
            await services.GetRequiredService<IRepository<Product>>().InsertAsync(product);
            await services.GetRequiredService<IRepository<ProductCategory>>().InsertAsync(new ProductCategory { ProductId = product.Id, CategoryId = category.Id });
            await services.GetRequiredService<IRepository<UrlRecord>>().InsertAsync(new UrlRecord
            {
                EntityId = product.Id, EntityName = nameof(Product), Slug = product.Name.ToLowerInvariant().Replace(' ', '-'), IsActive = true
            });
        }
        await services.GetRequiredService<IRepository<TierPrice>>().InsertAsync(new TierPrice
        {
            ProductId = products[1].Id, Quantity = 1, Price = 25m, EndDateTimeUtc = DateTime.UtcNow.AddDays(3)
        });
    }

    public static async Task InstallPluginsAsync(IServiceProvider services)
    {
        var settingService = services.GetRequiredService<ISettingService>();
        var installed = await settingService.LoadSettingAsync<HostPluginSettings>();
        // Every widget plug-in not yet recorded is installed at startup, whereas nopCommerce
        // installs a plug-in only when an administrator chooses to.
        foreach (var plugin in services.GetServices<BasePlugin>().OfType<BaseAdminWidgetPluginnorveRia>())
        {
            if (installed.InstalledPlugins.Contains(plugin.SystemName))
                continue;
            await plugin.InstallAsync();
            installed.InstalledPlugins.Add(plugin.SystemName);
            await settingService.SaveSettingAsync(installed);
        }
    }

    public static async Task UninstallPluginsAsync(IServiceProvider services)
    {
        var settingService = services.GetRequiredService<ISettingService>();
        var installed = await settingService.LoadSettingAsync<HostPluginSettings>();
        foreach (var plugin in services.GetServices<BasePlugin>().OfType<BaseAdminWidgetPluginnorveRia>())
        {
            if (!installed.InstalledPlugins.Remove(plugin.SystemName))
                continue;
            await plugin.UninstallAsync();
            await settingService.SaveSettingAsync(installed);
        }
    }
}
