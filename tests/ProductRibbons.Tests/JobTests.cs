/*
 * Runs checks against one shared example host, with tests in the "host" collection running one
 * after another. Results are read three ways: through HTTP calls on the fixture's client, through
 * services resolved in a fresh scope, and through raw SQLite queries on the fixture's data file.
 * Tests that change shared state undo it in finally blocks: uninstalling the plug-in and moving
 * the pictures folder. Tests that depend on exact ribbon contents first call ResetRibbonsAsync, so
 * ribbons left by earlier tests do not affect them.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using ExampleHost;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Caching;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Cms;
using Nop.Core.Events;
using Nop.Data;
using Nop.Services.Configuration;
using ObneRia.Nop.Conditions.Domain;
using ObneRia.Nop.Plugins.ProductRibbons.Domain;
using ObneRia.Nop.Plugins.ProductRibbons.Infrastructure.Constants;
using ObneRia.Nop.Plugins.ProductRibbons.Models;
using ObneRia.Nop.Plugins.ProductRibbons.Services;
using ObneRia.Nop.Plugins.ProductRibbons.TokenManager;
using ObneRia.Nop.Plugins.ProductRibbons.Extensions;

namespace ProductRibbons.Tests;

/// <summary>One test for each job, run against the example host the way its user runs it.</summary>
[Collection("host")]
public class JobTests(HostFixture host)
{
    /// <summary>
    /// The picture table comes first on purpose: the delete test skips it with Skip(1), because the
    /// pictures seeded at install stay after all ribbons are gone.
    /// </summary>
    private static readonly string[] Tables = ["SS_PR_RibbonPicture", "SS_PR_ProductRibbon", "SS_PR_ProductPageRibbon", "SS_PR_CategoryPageRibbon"];

    /// <summary>
    /// The folder under the test output that install imports ribbon pictures from. The install test
    /// expects one picture row per file here, and the warnings test moves it away.
    /// </summary>
    private static readonly string PicturesFolder = Path.Combine(AppContext.BaseDirectory, "Plugins", "ObneRia.Nop.Plugins.ProductRibbons", "RibbonPictures");

    /// <summary>
    /// Opens its own SQLite connection on the fixture's file for each call, so it sees only what
    /// the host has written to the database. Convert.ToInt64 of the null that ExecuteScalar gives
    /// for no row is 0, so an Id lookup that finds nothing yields 0 instead of throwing.
    /// </summary>
    private long Scalar(string sql)
    {
        using var connection = new SqliteConnection($"Data Source={host.DataFile}");
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        return Convert.ToInt64(command.ExecuteScalar());
    }

    /// <summary>
    /// sqlite_master holds one row per table, so this gives 1 when the table exists and 0 after it
    /// is dropped.
    /// </summary>
    private long TableCount(string table) => Scalar($"select count(*) from sqlite_master where type = 'table' and name = '{table}'");

    /// <summary>
    /// The status is asserted before parsing, so an error page fails as a wrong status and not as a
    /// JSON parse error.
    /// </summary>
    private async Task<JsonElement> JsonAsync(HttpResponseMessage response)
    {
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
    }

    /// <summary>
    /// True when an InstalledEntityType row exists for the plug-in's entity type and the given
    /// feature. The install test expects it for "Conditions" and "Mappings", and the uninstall test
    /// expects it gone.
    /// </summary>
    private Task<bool> InstalledAsync(string feature) => host.WithAsync(sp => Task.FromResult(sp.GetRequiredService<IRepository<InstalledEntityType>>()
        .Table.Any(i => i.EntityType == Plugin.EntityType && i.Feature == feature)));

    [Fact]
    public async Task Install_creates_tables_settings_widget_conditions_and_pictures()
    {
        // There is no install step here; this relies on the fixture having installed the plug-in
        // when the host started.
        Assert.All(Tables, table => Assert.Equal(1, TableCount(table)));
        // SQLite's LIKE ignores ASCII case, so this matches the settings rows whatever casing
        // their names were stored with.
        Assert.True(Scalar("select count(*) from Setting where Name like 'productribbonssettings.%'") > 0);
        var widgets = await host.WithAsync(sp => sp.GetRequiredService<ISettingService>().LoadSettingAsync<WidgetSettings>());
        // This xUnit overload requires exactly one active widget name equal to the plug-in's;
        // other widgets may also be active.
        Assert.Single(widgets.ActiveWidgetSystemNames, "ObneRia.Nop.Plugins.ProductRibbons");
        Assert.True(await InstalledAsync("Conditions"));
        Assert.True(await InstalledAsync("Mappings"));
        // The join counts only ribbon pictures whose Picture row exists, so each file in the
        // folder must have produced a picture that is still stored.
        Assert.Equal(Directory.GetFiles(PicturesFolder).Length,
            Scalar("select count(*) from SS_PR_RibbonPicture r join Picture p on p.Id = r.PictureId"));
    }

    [Fact]
    public async Task Uninstall_removes_conditions_mappings_and_tables()
    {
        // The reinstall in finally runs even when an assertion fails, so later tests in the shared
        // host still find the tables, settings and pictures.
        await host.WithAsync(HostSetup.UninstallPluginsAsync);
        try
        {
            Assert.False(await InstalledAsync("Conditions"));
            Assert.False(await InstalledAsync("Mappings"));
            Assert.All(Tables, table => Assert.Equal(0, TableCount(table)));
        }
        finally
        {
            await host.WithAsync(HostSetup.InstallPluginsAsync);
        }
    }

    [Fact]
    public async Task Warnings_report_a_missing_pictures_folder()
    {
        // A baseline with the folder in place, so the warning checked below can only come from the
        // move.
        Assert.Empty((await JsonAsync(await host.Client.GetAsync("/Admin/Plugin/Warnings"))).EnumerateArray());
        // Renamed rather than deleted, so finally can put it back for the install and picture
        // tests.
        Directory.Move(PicturesFolder, PicturesFolder + ".moved");
        try
        {
            var warnings = (await JsonAsync(await host.Client.GetAsync("/Admin/Plugin/Warnings"))).EnumerateArray().Select(w => w.GetString());
            Assert.Contains(warnings, w => w.Contains("RibbonPictures"));
        }
        finally
        {
            Directory.Move(PicturesFolder + ".moved", PicturesFolder);
        }
    }

    [Fact]
    public async Task Settings_are_shown_saved_and_an_invalid_post_shows_errors()
    {
        var page = await host.Client.GetStringAsync("/Admin/ProductRibbonsAdmin/Settings");
        Assert.Contains("name=\"ProductBoxSelector\"", page);
        Assert.Contains(">Product box selector</label>", page);

        // A valid post answers with a redirect back to the settings page rather than a rendered
        // page.
        var response = await host.PostFormAsync("/Admin/ProductRibbonsAdmin/Settings", ("Enabled", "true"), ("ProductBoxSelector", ".box-test"),
            ("ProductBoxPictureContainerSelector", ".picture-test"), ("ActiveStoreScopeConfiguration", "0"));
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        Assert.EndsWith("/Admin/ProductRibbonsAdmin/Settings", response.Headers.Location.ToString());
        var settings = await host.WithAsync(sp => sp.GetRequiredService<ISettingService>().LoadSettingAsync<ProductRibbonsSettings>());
        Assert.True(settings.Enabled);
        Assert.Equal(".box-test", settings.ProductBoxSelector);
        Assert.Equal(".picture-test", settings.ProductBoxPictureContainerSelector);

        // The invalid scope value makes the post fail validation: the page comes back with 200 and
        // a validation summary. The unchanged ".box-test" below shows that ".not-saved" was not
        // stored.
        response = await host.PostFormAsync("/Admin/ProductRibbonsAdmin/Settings", ("ProductBoxSelector", ".not-saved"), ("ActiveStoreScopeConfiguration", "abc"));
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Contains("validation-summary-errors", await response.Content.ReadAsStringAsync());
        settings = await host.WithAsync(sp => sp.GetRequiredService<ISettingService>().LoadSettingAsync<ProductRibbonsSettings>());
        Assert.Equal(".box-test", settings.ProductBoxSelector);
    }

    [Fact]
    public async Task List_returns_the_stored_ribbons_paged()
    {
        // Three ribbons with priorities 1, 2 and 3. With Start 2 and Length 2, the page holds only
        // the item at offset 2, so one row comes back while RecordsTotal still counts all three.
        // Draw is echoed back as the string "5".
        await host.ResetRibbonsAsync();
        for (var i = 1; i <= 3; i++)
            await host.AddRibbonAsync($"Listed {i}", i);
        Assert.Equal(HttpStatusCode.OK, (await host.Client.GetAsync("/Admin/ProductRibbonsAdmin/List")).StatusCode);

        var grid = await JsonAsync(await host.PostFormAsync("/Admin/ProductRibbonsAdmin/ListCommand", ("Start", "2"), ("Length", "2"), ("Draw", "5")));
        Assert.Equal(3, grid.GetProperty("RecordsTotal").GetInt32());
        Assert.Equal("5", grid.GetProperty("Draw").GetString());
        Assert.Equal("Listed 3", Assert.Single(grid.GetProperty("Data").EnumerateArray()).GetProperty("RibbonName").GetString());
    }

    /// <summary>
    /// Field names use the dotted form that model binding maps onto the three parts of the ribbon
    /// model. Extra pairs such as Ids or a "save-continue" key are appended after the fixed fields
    /// through the spread.
    /// </summary>
    private static (string, string)[] RibbonForm(string name, params (string, string)[] more) =>
    [
        ("RibbonGeneralInformation.Name", name), ("RibbonGeneralInformation.Enabled", "true"), ("RibbonGeneralInformation.Priority", "4"),
        ("CategoryPageRibbon.Enabled", "true"), ("CategoryPageRibbon.Text", "Category text"), ("CategoryPageRibbon.Position", "top-left"),
        ("ProductPageRibbon.Enabled", "true"), ("ProductPageRibbon.Text", "Product text"), ("ProductPageRibbon.Position", "center"),
        .. more
    ];

    [Fact]
    public async Task Create_stores_all_three_parts_rejects_an_empty_name_and_continues_to_edit()
    {
        await host.ResetRibbonsAsync();
        Assert.Contains("RibbonGeneralInformation.Name", await host.Client.GetStringAsync("/Admin/ProductRibbonsAdmin/Create"));

        // An empty name must be rejected with the page re-rendered (200) and no ribbon row
        // written.
        var response = await host.PostFormAsync("/Admin/ProductRibbonsAdmin/Create", RibbonForm(""));
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Contains("Please enter a name.", await response.Content.ReadAsStringAsync());
        Assert.Equal(0, Scalar("select count(*) from SS_PR_ProductRibbon"));

        // The presence of the "save-continue" key makes the redirect go to the new ribbon's edit
        // page. Without it, as in the third post, the redirect goes to the list.
        response = await host.PostFormAsync("/Admin/ProductRibbonsAdmin/Create", RibbonForm("Created", ("save-continue", "")));
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        // Finds the ribbon only if the posted name, priority 4 and enabled flag were all stored;
        // otherwise the Id is 0 and the Location check fails.
        var id = Scalar("select Id from SS_PR_ProductRibbon where Name = 'Created' and Priority = 4 and Enabled = 1");
        Assert.EndsWith($"/Admin/ProductRibbonsAdmin/Edit/{id}", response.Headers.Location.ToString());
        Assert.Equal(1, Scalar($"select count(*) from SS_PR_CategoryPageRibbon where ProductRibbonId = {id} and Text = 'Category text' and Position = 'top-left'"));
        Assert.Equal(1, Scalar($"select count(*) from SS_PR_ProductPageRibbon where ProductRibbonId = {id} and Text = 'Product text' and Position = 'center'"));

        response = await host.PostFormAsync("/Admin/ProductRibbonsAdmin/Create", RibbonForm("Created again"));
        Assert.EndsWith("/Admin/ProductRibbonsAdmin/List", response.Headers.Location.ToString());
    }

    [Fact]
    public async Task Edit_shows_and_updates_the_stored_values()
    {
        await host.ResetRibbonsAsync();
        var ribbon = await host.AddRibbonAsync("Before edit", text: "Old text");
        var page = await host.Client.GetStringAsync($"/Admin/ProductRibbonsAdmin/Edit/{ribbon.Id}");
        Assert.Contains("value=\"Before edit\"", page);
        Assert.Contains("Old text", page);

        // The part Ids are posted back, so the edit updates the existing part rows. The checks
        // below look the rows up by these same Ids with the new texts.
        var categoryId = Scalar($"select Id from SS_PR_CategoryPageRibbon where ProductRibbonId = {ribbon.Id}");
        var productId = Scalar($"select Id from SS_PR_ProductPageRibbon where ProductRibbonId = {ribbon.Id}");
        var response = await host.PostFormAsync("/Admin/ProductRibbonsAdmin/Edit", RibbonForm("After edit", ("Id", $"{ribbon.Id}"),
            ("CategoryPageRibbon.Id", $"{categoryId}"), ("CategoryPageRibbon.ProductRibbonId", $"{ribbon.Id}"),
            ("ProductPageRibbon.Id", $"{productId}"), ("ProductPageRibbon.ProductRibbonId", $"{ribbon.Id}")));
        Assert.EndsWith("/Admin/ProductRibbonsAdmin/List", response.Headers.Location.ToString());
        Assert.Equal(1, Scalar($"select count(*) from SS_PR_ProductRibbon where Id = {ribbon.Id} and Name = 'After edit' and Priority = 4"));
        Assert.Equal(1, Scalar($"select count(*) from SS_PR_CategoryPageRibbon where Id = {categoryId} and Text = 'Category text'"));
        Assert.Equal(1, Scalar($"select count(*) from SS_PR_ProductPageRibbon where Id = {productId} and Text = 'Product text' and Position = 'center'"));
    }

    [Fact]
    public async Task Delete_removes_the_ribbon_and_its_page_parts()
    {
        await host.ResetRibbonsAsync();
        var first = await host.AddRibbonAsync("Delete me");
        var second = await host.AddRibbonAsync("Delete me too");

        // Two delete routes are exercised: the form post redirects to the list, and the grid
        // action returns JSON with the remaining count, 0 once both ribbons are gone.
        var response = await host.PostFormAsync($"/Admin/ProductRibbonsAdmin/Delete/{first.Id}");
        Assert.EndsWith("/Admin/ProductRibbonsAdmin/List", response.Headers.Location.ToString());
        var grid = await JsonAsync(await host.PostFormAsync("/Admin/ProductRibbonsAdmin/DeleteRibbon", ("id", $"{second.Id}")));
        Assert.Equal(0, grid.GetProperty("RecordsTotal").GetInt32());

        // Only the ribbon, product page and category page tables must be empty; the picture table
        // keeps its seeded rows.
        foreach (var table in Tables.Skip(1))
            Assert.Equal(0, Scalar($"select count(*) from {table}"));
    }

    [Fact]
    public async Task Ribbon_pictures_are_uploaded_listed_picked_and_deleted()
    {
        await host.ResetRibbonsAsync();
        Assert.Equal(HttpStatusCode.OK, (await host.Client.GetAsync("/Admin/ProductRibbonsAdmin/AddDeleteProductRibbonPicture")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await host.Client.GetAsync("/Admin/ProductRibbonsAdmin/GetRibbonPicturesGrid")).StatusCode);

        // Reuses the bytes of a seeded picture file under a new file name and uploads them through
        // the admin picture upload, which answers with the new picture id.
        using var upload = new MultipartFormDataContent { { new ByteArrayContent(File.ReadAllBytes(Directory.GetFiles(PicturesFolder)[0])), "file", "uploaded.png" } };
        var pictureId = (await JsonAsync(await host.Client.PostAsync("/Admin/Picture/AsyncUpload", upload))).GetProperty("pictureId").GetInt32();
        Assert.True((await JsonAsync(await host.PostFormAsync("/Admin/ProductRibbonsAdmin/RibbonPictureAdd", ("pictureId", $"{pictureId}")))).GetBoolean());

        // Length 100 fetches the list in one page, so the new row can be found by its picture id.
        var listed = (await JsonAsync(await host.PostFormAsync("/Admin/ProductRibbonsAdmin/RibbonPicturesList", ("Length", "100"))))
            .GetProperty("Data").EnumerateArray().Single(p => p.GetProperty("PictureId").GetInt32() == pictureId);
        var ribbonPictureId = listed.GetProperty("Id").GetInt32();
        Assert.Contains(JsonDocument.Parse(await host.Client.GetStringAsync("/Admin/ProductRibbonsAdmin/SelectRibbonPicture?Length=100")).RootElement
            .GetProperty("Data").EnumerateArray(), p => p.GetProperty("Id").GetInt32() == ribbonPictureId);

        var ribbon = await host.AddRibbonAsync("With picture");
        // Links the uploaded ribbon picture to the category page part of a fresh ribbon, passing
        // null for the product page part.
        await host.WithAsync(async sp =>
        {
            var service = sp.GetRequiredService<IProductRibbonService>();
            var category = await service.GetCategoryPageRibbonByProductRibbonIdAsync(ribbon.Id);
            category.PictureId = ribbonPictureId;
            await service.UpdateProductRibbonAsync(ribbon, category, null);
        });
        // Only a category page id is posted, so the rendered markup must carry the picture URL
        // from the category part.
        var html = await (await host.Client.PostAsync("/RetrieveProductRibbons", JsonContent.Create(new { CategoryPageIds = new[] { 1 } }))).Content.ReadAsStringAsync();
        Assert.Contains($"/images/picture/{pictureId}", html);

        // Deleting the ribbon picture removes its row but keeps the ribbon; the category part's
        // PictureId is cleared to null.
        await host.PostFormAsync("/Admin/ProductRibbonsAdmin/RibbonPictureDelete", ("id", $"{ribbonPictureId}"));
        Assert.Equal(0, Scalar($"select count(*) from SS_PR_RibbonPicture where Id = {ribbonPictureId}"));
        Assert.Equal(1, Scalar($"select count(*) from SS_PR_CategoryPageRibbon where ProductRibbonId = {ribbon.Id} and PictureId is null"));
    }

    [Fact]
    public async Task Product_tokens_are_listed_in_admin_and_replaced_in_ribbon_text()
    {
        Assert.Contains(Tokens.TokenProductQuantity, await host.Client.GetStringAsync("/Admin/ProductRibbonsAdmin/Create"));
        // Product 1 was seeded with 7 in stock, so "Only ${product-quantity} left" becomes "Only 7
        // left".
        var text = await host.WithAsync(async sp => await sp.GetRequiredService<IProductRibbonsTokenManager>()
            .GetRibbonTextDataStringAsync(await sp.GetRequiredService<Nop.Services.Catalog.IProductService>().GetProductByIdAsync(1), "Only ${product-quantity} left"));
        Assert.Equal("Only 7 left", text);
    }

    [Fact]
    public async Task Storefront_widget_renders_and_calls_the_retrieve_route()
    {
        // Enabled is set to true and saved before the home page is requested; the page must then
        // contain the retrieve route and product 1's box marker.
        await host.WithAsync(async sp =>
        {
            var settingService = sp.GetRequiredService<ISettingService>();
            var settings = await settingService.LoadSettingAsync<ProductRibbonsSettings>();
            settings.Enabled = true;
            await settingService.SaveSettingAsync(settings);
        });
        var page = await host.Client.GetStringAsync("/");
        Assert.Contains("/RetrieveProductRibbons", page);
        Assert.Contains("data-productid=\"1\"", page);
    }

    [Fact]
    public async Task Retrieve_returns_the_ribbons_of_the_posted_products()
    {
        await host.ResetRibbonsAsync();
        await host.AddRibbonAsync("Few left", text: "Only ${product-quantity} left");

        // The posted category page ids are 1 and 3, and the product page id is 1. With one ribbon
        // enabled on both pages, the expected order is the category entries in posted order, then
        // the product page entry. Each text carries its product's own quantity: 7 for product 1
        // and 40 for product 3.
        var shown = await host.RetrieveAsync([1, 3], 1);
        Assert.Equal(new[] { (1, "category", "Few left", "Only 7 left"), (3, "category", "Few left", "Only 40 left"), (1, "product", "Few left", "Only 7 left") }, shown);
    }

    [Fact]
    public async Task Cache_is_cleared_by_ribbon_changes_and_product_updates_only()
    {
        // The events that must clear the ribbon cache. The loop appends a product insert, which is
        // not in this array, so for it events.Contains is false and the key must survive.
        var events = new Func<IEventPublisher, Task>[]
        {
            p => p.PublishAsync(new EntityInsertedEvent<ProductRibbon>(new ProductRibbon())),
            p => p.PublishAsync(new EntityUpdatedEvent<ProductRibbon>(new ProductRibbon())),
            p => p.PublishAsync(new EntityDeletedEvent<ProductRibbon>(new ProductRibbon())),
            p => p.PublishAsync(new EntityUpdatedEvent<Product>(new Product()))
        };
        foreach (var publish in events.Append(p => p.PublishAsync(new EntityInsertedEvent<Product>(new Product()))))
        {
            var cleared = await host.WithAsync(async sp =>
            {
                var cache = sp.GetRequiredService<IStaticCacheManager>();
                var key = cache.PrepareKeyForDefaultCache(CacheKeys.ProductRibbonsRibbonsModelCacheKey, 1, 2, 3, 4, 5, 6, 7, 8);
                // Clears the prefix first, so the next GetAsync stores "cached" instead of
                // returning a value left by an earlier loop pass.
                await cache.RemoveByPrefixAsync(CacheKeys.ProductRibbonsBaseCacheKey);
                await cache.GetAsync(key, () => Task.FromResult("cached"));
                await publish(sp.GetRequiredService<IEventPublisher>());
                // The factory runs only when the key is missing, so "fresh" means the published
                // event removed the entry.
                return await cache.GetAsync(key, () => Task.FromResult("fresh")) == "fresh";
            });
            Assert.Equal(events.Contains(publish), cleared);
        }
    }

    [Fact]
    public async Task Registration_resolves_services_and_maps_and_the_route_answers()
    {
        await host.WithAsync(sp =>
        {
            Assert.IsType<ProductRibbonService>(sp.GetRequiredService<IProductRibbonService>());
            Assert.IsType<ProductRibbonsTokenManager>(sp.GetRequiredService<IProductRibbonsTokenManager>());
            // Checks that the mapping copies text, position and picture id from the entity onto a
            // CategoryPageRibbonModel.
            var model = new CategoryPageRibbon { Text = "mapped", Position = "center", PictureId = 5 }.ToModel();
            Assert.IsType<CategoryPageRibbonModel>(model);
            Assert.Equal(("mapped", "center", 5), (model.Text, model.Position, model.PictureId));
            return Task.CompletedTask;
        });
        // A GET with no posted ids must still answer 200, with an empty body.
        var response = await host.Client.GetAsync("/RetrieveProductRibbons");
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("", await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Admin_page_shows_the_plugin_menu_and_configure_link_and_each_opens_its_screen()
    {
        // Collects (text, relative URL) pairs from absolute localhost links on the admin page. The
        // expected order is the three plug-in menu entries followed by the Configure link, which
        // points to the same settings page as the first entry.
        var links = System.Text.RegularExpressions.Regex.Matches(await host.Client.GetStringAsync("/Admin"), "<a href=\"http://localhost/([^\"]*)\">([^<]*)</a>")
            .Select(m => (m.Groups[2].Value, m.Groups[1].Value)).ToList();
        Assert.Equal([("Settings", "Admin/ProductRibbonsAdmin/Settings"), ("Ribbons", "Admin/ProductRibbonsAdmin/List"),
            ("Ribbon images", "Admin/ProductRibbonsAdmin/AddDeleteProductRibbonPicture"), ("Configure", "Admin/ProductRibbonsAdmin/Settings")], links);
        // Each URL is relative to the client's base address, and every screen must open with 200.
        foreach (var (_, url) in links)
            Assert.Equal(HttpStatusCode.OK, (await host.Client.GetAsync(url)).StatusCode);
    }
}
