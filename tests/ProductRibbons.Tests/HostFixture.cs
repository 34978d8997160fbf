using System.Net.Http.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using ObneRia.Nop.Plugins.ProductRibbons.Domain;
using ObneRia.Nop.Plugins.ProductRibbons.Services;

namespace ProductRibbons.Tests;

/// <summary>
/// The example host started once over its own database file; it seeds products 1 (Watering can,
/// 7 in stock, 12 instead of 15), 2 (Spade, tier price for 3 days) and 3 (Seed box), and installs
/// the plug-in. The tests share it, one after another.
/// </summary>
public sealed class HostFixture : IDisposable
{
    public HostFixture()
    {
        DataFile = Path.Combine(Path.GetTempPath(), $"ribbons-tests-{Guid.NewGuid():N}.db");
        Environment.SetEnvironmentVariable("DataFile", DataFile);
        // Production, as the host's start command runs it.
        Factory = new WebApplicationFactory<Program>().WithWebHostBuilder(builder => builder.UseEnvironment("Production"));
        Client = Factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
    }

    public string DataFile { get; }

    public WebApplicationFactory<Program> Factory { get; }

    public HttpClient Client { get; }

    public async Task<T> WithAsync<T>(Func<IServiceProvider, Task<T>> action)
    {
        using var scope = Factory.Services.CreateScope();
        return await action(scope.ServiceProvider);
    }

    public Task WithAsync(Func<IServiceProvider, Task> action) => WithAsync(async sp => { await action(sp); return 0; });

    public Task<HttpResponseMessage> PostFormAsync(string url, params (string Key, string Value)[] fields) =>
        Client.PostAsync(url, new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Key, f.Value))));

    /// <summary>Removes every ribbon, so a test sees only its own.</summary>
    public Task ResetRibbonsAsync() => WithAsync(async sp =>
    {
        var service = sp.GetRequiredService<IProductRibbonService>();
        foreach (var ribbon in await service.GetAllProductRibbonsAsync())
            await service.DeleteProductRibbonAsync(ribbon);
    });

    public Task<ProductRibbon> AddRibbonAsync(string name, int priority = 0, string text = "text", Action<ProductRibbon> change = null) =>
        WithAsync(async sp =>
        {
            var ribbon = new ProductRibbon { Name = name, Enabled = true, Priority = priority };
            change?.Invoke(ribbon);
            await sp.GetRequiredService<IProductRibbonService>().InsertProductRibbonAsync(ribbon,
                new CategoryPageRibbon { Enabled = true, Text = text, Position = "top-left" },
                new ProductPageRibbon { Enabled = true, Text = text, Position = "top-right" });
            return ribbon;
        });

    /// <summary>Posts to RetrieveProductRibbons and reads back (product id, page, ribbon name, text) per ribbon shown.</summary>
    public async Task<List<(int ProductId, string Page, string Name, string Text)>> RetrieveAsync(int[] categoryPageIds, int productPageId = 0)
    {
        var response = await Client.PostAsJsonAsync("/RetrieveProductRibbons", new { CategoryPageIds = categoryPageIds, ProductPageId = productPageId });
        response.EnsureSuccessStatusCode();
        var html = await response.Content.ReadAsStringAsync();
        return Regex.Matches(html, "data-productid=\"(\\d+)\" data-page=\"(\\w+)\" title=\"([^\"]*)\"[\\s\\S]*?product-ribbon-text[^>]*>([^<]*)<")
            .Select(m => (int.Parse(m.Groups[1].Value), m.Groups[2].Value, m.Groups[3].Value, System.Net.WebUtility.HtmlDecode(m.Groups[4].Value)))
            .ToList();
    }

    public void Dispose()
    {
        Client.Dispose();
        Factory.Dispose();
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        File.Delete(DataFile);
    }
}

[CollectionDefinition("host")]
public class HostCollection : ICollectionFixture<HostFixture>;
