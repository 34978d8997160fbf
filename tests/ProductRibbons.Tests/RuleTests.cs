/*
 * Tests exercise the product ribbon plugin through a shared host fixture. They cover which ribbons
 * are picked for a product and page, cache clearing, token replacement in ribbon text, admin form
 * handling and validation, and rejection of bad ids. A last test runs the schema migration up and
 * down against a temporary SQLite file. Most tests reset the ribbons first and then build only the
 * ribbons they need, because the fixture and its database are shared across the "host" collection.
 */
using FluentValidation;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Domain.Stores;
using Nop.Data;
using Nop.Data.Migrations;
using Nop.Services.Catalog;
using ObneRia.Nop.Conditions.Domain;
using ObneRia.Nop.Conditions.Services;
using ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models;
using ObneRia.Nop.Plugins.ProductRibbons.Domain;
using ObneRia.Nop.Plugins.ProductRibbons.Infrastructure.Constants;
using ObneRia.Nop.Plugins.ProductRibbons.Services;
using ObneRia.Nop.Plugins.ProductRibbons.TokenManager;

namespace ProductRibbons.Tests;

/// <summary>The rules that the jobs rest on: ribbon selection, tokens, validation, error paths and the schema.</summary>
[Collection("host")]
public class RuleTests(HostFixture host)
{
    /// <summary>
    /// Helper that looks up the condition tied to the ribbon by the plugin's entity type and the
    /// ribbon id. It then adds one product "equal to" statement to that condition. The insert goes
    /// straight through the repository rather than the ribbon service.
    /// </summary>
    private Task AddStatementAsync(ProductRibbon ribbon, ProductConditionProperty property, string value) => host.WithAsync(async sp =>
    {
        var condition = await sp.GetRequiredService<IConditionService>().GetConditionByEntityTypeAndEntityIdAsync(Plugin.EntityType, ribbon.Id, true);
        await sp.GetRequiredService<IRepository<ConditionStatement>>().InsertAsync(new ConditionStatement
        {
            ConditionId = condition.Id, ConditionType = ConditionType.Product, ConditionProperty = (int)property, OperatorType = OperatorType.EqualTo, Value = value
        });
    });

    [Fact]
    public async Task Retrieve_shows_only_enabled_in_date_and_store_allowed_ribbons()
    {
        // Reset first so ribbons left by other tests in the shared collection don't appear in the
        // results.
        await host.ResetRibbonsAsync();
        await host.AddRibbonAsync("plain");
        await host.AddRibbonAsync("disabled", change: r => r.Enabled = false);
        await host.AddRibbonAsync("not yet", change: r => r.FromDate = DateTime.UtcNow.AddDays(1));
        await host.AddRibbonAsync("expired", change: r => r.ToDate = DateTime.UtcNow.AddDays(-1));
        await host.AddRibbonAsync("in window", change: r => (r.FromDate, r.ToDate) = (DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddDays(1)));
        // Both ribbons are limited to stores but mapped to different store ids. Only "this store"
        // is expected in the results, so the request being served belongs to store 1.
        foreach (var (name, storeId) in new[] { ("this store", 1), ("other store", 99) })
        {
            var ribbon = await host.AddRibbonAsync(name, change: r => r.LimitedToStores = true);
            await host.WithAsync(sp => sp.GetRequiredService<IRepository<StoreMapping>>()
                .InsertAsync(new StoreMapping { EntityId = ribbon.Id, EntityName = nameof(ProductRibbon), StoreId = storeId }));
        }
        // This ribbon stays enabled, but its category page part is switched off. It should
        // therefore appear only on the product page.
        var withoutVariant = await host.AddRibbonAsync("category page off");
        await host.WithAsync(async sp =>
        {
            var service = sp.GetRequiredService<IProductRibbonService>();
            var category = await service.GetCategoryPageRibbonByProductRibbonIdAsync(withoutVariant.Id);
            category.Enabled = false;
            await service.UpdateProductRibbonAsync(withoutVariant, category, null);
        });

        // A product listed twice gets its ribbons once, and no product page id means no product-page ribbons.
        var shown = await host.RetrieveAsync([1, 1]);
        Assert.All(shown, s => Assert.Equal((1, "category"), (s.ProductId, s.Page)));
        // Disabled, not yet started, expired, other store and category-off ribbons are all missing
        // from the category results.
        Assert.Equal(["plain", "in window", "this store"], shown.Select(s => s.Name));
        // An empty product list with product page id 1 asks only for product page ribbons.
        Assert.Contains(("category page off", "product"), (await host.RetrieveAsync([], 1)).Select(s => (s.Name, s.Page)));
    }

    [Fact]
    public async Task Retrieve_orders_by_priority_checks_conditions_and_stops_after_a_stop_ribbon()
    {
        await host.ResetRibbonsAsync();
        await host.AddRibbonAsync("last", 9);
        await host.AddRibbonAsync("first", 1);
        // Priorities are first 1, stopper 5, "only product 3" 7 and last 9. The stopper also has a
        // condition matching only variant 1.
        var stopper = await host.AddRibbonAsync("stopper", 5, change: r => r.StopAddingRibbonsAftherThisOneIsAdded = true);
        var onlyGarden = await host.AddRibbonAsync("only product 3", 7);
        await AddStatementAsync(stopper, ProductConditionProperty.ProductVariant, "1");
        await AddStatementAsync(onlyGarden, ProductConditionProperty.ProductVariant, "3");

        var shown = await host.RetrieveAsync([1, 2, 3], 1);
        // Product 1 gets "first", then the stopper matches and ends the list. Priorities 7 and 9
        // are never added.
        Assert.Equal(["first", "stopper"], shown.Where(s => s.ProductId == 1 && s.Page == "category").Select(s => s.Name));
        // Product 2 fails both conditions, so only the two ribbons without conditions remain, in
        // priority order.
        Assert.Equal(["first", "last"], shown.Where(s => s.ProductId == 2).Select(s => s.Name));
        // Product 3 passes the priority 7 condition but not the stopper's, so it gets three
        // ribbons.
        Assert.Equal(["first", "only product 3", "last"], shown.Where(s => s.ProductId == 3).Select(s => s.Name));
        Assert.Equal(["first", "stopper"], shown.Where(s => s.Page == "product").Select(s => s.Name));
    }

    [Fact]
    public async Task Retrieve_answers_from_the_cache_until_a_ribbon_changes()
    {
        await host.ResetRibbonsAsync();
        var ribbon = await host.AddRibbonAsync("cached");
        Assert.Single(await host.RetrieveAsync([2]));

        // A new condition statement publishes no ribbon event, so the cached ribbons stay.
        await AddStatementAsync(ribbon, ProductConditionProperty.ProductVariant, "1");
        Assert.Single(await host.RetrieveAsync([2]));

        // Updating the ribbon through the service clears the cache. The new variant 1 condition
        // now applies and excludes product 2.
        await host.WithAsync(sp => sp.GetRequiredService<IProductRibbonService>().UpdateProductRibbonAsync(ribbon));
        Assert.Empty(await host.RetrieveAsync([2]));
    }

    [Fact]
    public async Task Tokens_are_replaced_with_the_products_values()
    {
        // A string variable set to null lets the last case pass a null template.
        string text = null;
        async Task<string> ReplaceAsync(int productId, string template) => await host.WithAsync(async sp =>
            await sp.GetRequiredService<IProductRibbonsTokenManager>().GetRibbonTextDataStringAsync(
                await sp.GetRequiredService<IProductService>().GetProductByIdAsync(productId), template));

        // The same token used twice is replaced at each place it occurs.
        Assert.Equal("7 / 7", await ReplaceAsync(1, $"{Tokens.TokenProductQuantity} / {Tokens.TokenProductQuantity}"));
        // Percentages are rendered as whole numbers with a percent sign, and amounts as currency.
        Assert.Equal("$3.00 20%", await ReplaceAsync(1, $"{Tokens.TokenOldPriceNewPriceDiffValue} {Tokens.TokenOldPriceNewPriceDiffPercentage}"));
        Assert.Equal("$5.00 17%", await ReplaceAsync(2, $"{Tokens.TokenMaxDiscountValue} {Tokens.TokenMaxDiscountPercentage}"));
        // A product with no discount renders zero for both the amount and the percentage.
        Assert.Equal("$0.00 0%", await ReplaceAsync(1, $"{Tokens.TokenMaxDiscountValue} {Tokens.TokenMaxDiscountPercentage}"));
        Assert.Equal("Ends in 2 days", await ReplaceAsync(2, $"Ends in {Tokens.TokenSpecialPriceExpiresIn}"));
        // For product 1 the expiry token becomes empty text, so the space before it stays.
        Assert.Equal("ends ", await ReplaceAsync(1, $"ends {Tokens.TokenSpecialPriceExpiresIn}"));
        // An unknown placeholder is left as written. The literal "${product-quantity}" resolves to
        // 7, the same as the quantity token above.
        Assert.Equal("${unknown} 7", await ReplaceAsync(1, "${unknown} ${product-quantity}"));
        Assert.Equal("", await ReplaceAsync(1, ""));
        // A null template comes back as null, not as empty text.
        Assert.Null(await ReplaceAsync(1, text));
    }

    [Fact]
    public async Task Expires_in_counts_from_utc_whatever_the_store_time_zone()
    {
        // Set TZ and clear the cached zone data so TimeZoneInfo.Local picks up Honolulu, which is
        // UTC-10. The local date can then differ from the UTC date.
        var zone = Environment.GetEnvironmentVariable("TZ");
        Environment.SetEnvironmentVariable("TZ", "Pacific/Honolulu");
        TimeZoneInfo.ClearCachedData();
        try
        {
            var text = await host.WithAsync(async sp => await sp.GetRequiredService<IProductRibbonsTokenManager>().GetRibbonTextDataStringAsync(
                await sp.GetRequiredService<IProductService>().GetProductByIdAsync(2), Tokens.TokenSpecialPriceExpiresIn));
            // A result of "2 " shows the remaining days are still counted from UTC under the
            // shifted local zone.
            Assert.StartsWith("2 ", text);
        }
        finally
        {
            // Restore the original zone and clear the cache again so later tests see the usual
            // local time.
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
        }
    }

    [Fact]
    public async Task Create_stores_no_picture_as_null()
    {
        await host.ResetRibbonsAsync();
        // Posting "0" as the picture id for both page parts means no picture is selected.
        await host.PostFormAsync("/Admin/ProductRibbonsAdmin/Create", ("RibbonGeneralInformation.Name", "No picture"),
            ("CategoryPageRibbon.PictureId", "0"), ("ProductPageRibbon.PictureId", "0"));
        await host.WithAsync(async sp =>
        {
            var service = sp.GetRequiredService<IProductRibbonService>();
            var id = Assert.Single(await service.GetAllProductRibbonsAsync()).Id;
            // The stored picture id is null rather than 0 for both page parts.
            Assert.Null((await service.GetCategoryPageRibbonByProductRibbonIdAsync(id)).PictureId);
            Assert.Null((await service.GetProductPageRibbonByProductRibbonIdAsync(id)).PictureId);
        });
    }

    [Fact]
    public async Task Create_with_an_empty_name_shows_the_positions_again()
    {
        // An empty name fails validation, so the create page is shown again instead of saving.
        var response = await host.PostFormAsync("/Admin/ProductRibbonsAdmin/Create", ("RibbonGeneralInformation.Name", ""));
        var html = await response.Content.ReadAsStringAsync();
        // Exactly two "center" options in the HTML show the position lists were filled again when
        // the page was re-rendered.
        Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(html, "<option[^>]*>center</option>").Count);
    }

    [Fact]
    public async Task Validator_requires_a_name()
    {
        var results = await host.WithAsync(async sp =>
        {
            var validator = sp.GetRequiredService<IValidator<ProductRibbonGeneralInformationModel>>();
            return (await validator.ValidateAsync(new ProductRibbonGeneralInformationModel()), await validator.ValidateAsync(new ProductRibbonGeneralInformationModel { Name = "x" }));
        });
        // A model with no name yields exactly one error, with this message. A model with any name
        // passes.
        Assert.Equal("Please enter a name.", Assert.Single(results.Item1.Errors).ErrorMessage);
        Assert.True(results.Item2.IsValid);
    }

    [Fact]
    public async Task Admin_actions_reject_unknown_or_empty_ids()
    {
        // Id 0 and an id with no row both raise ArgumentException, which reaches the test through
        // PostFormAsync.
        await Assert.ThrowsAsync<ArgumentException>(() => host.PostFormAsync("/Admin/ProductRibbonsAdmin/RibbonPictureAdd", ("pictureId", "0")));
        await Assert.ThrowsAsync<ArgumentException>(() => host.PostFormAsync("/Admin/ProductRibbonsAdmin/RibbonPictureDelete", ("id", "0")));
        await Assert.ThrowsAsync<ArgumentException>(() => host.PostFormAsync("/Admin/ProductRibbonsAdmin/DeleteRibbon", ("id", "999999")));
        await Assert.ThrowsAsync<ArgumentException>(() => host.PostFormAsync("/Admin/ProductRibbonsAdmin/Edit", ("Id", "999999")));
    }

    [Fact]
    public void Migration_up_creates_the_tables_with_their_foreign_keys_and_down_drops_them()
    {
        // A unique temp file keeps the migration run apart from the shared host database.
        var file = Path.Combine(Path.GetTempPath(), $"ribbons-migration-{Guid.NewGuid():N}.db");
        // The migration manager's connection string turns on SQLite foreign key enforcement.
        var migrations = new MigrationManager(new DataSettings($"Data Source={file};Foreign Keys=True"));
        using var connection = new SqliteConnection($"Data Source={file}");
        connection.Open();
        // Returns the first column of every row, sorted, so the assertions don't depend on the
        // order SQLite returns rows in.
        string[] Query(string sql)
        {
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            using var reader = command.ExecuteReader();
            var rows = new List<string>();
            while (reader.Read())
                rows.Add(reader.GetString(0));
            return rows.Order().ToArray();
        }
        try
        {
            migrations.ApplyUpMigrations(typeof(ProductRibbon).Assembly);
            // Going up creates exactly the four SS_PR_ tables.
            Assert.Equal(["SS_PR_CategoryPageRibbon", "SS_PR_ProductPageRibbon", "SS_PR_ProductRibbon", "SS_PR_RibbonPicture"],
                Query("select name from sqlite_master where type = 'table' and name like 'SS_PR_%'"));
            // Each page ribbon table must have a single foreign key, and it must point at the main
            // ribbon table.
            foreach (var child in new[] { "SS_PR_CategoryPageRibbon", "SS_PR_ProductPageRibbon" })
                Assert.Equal(["SS_PR_ProductRibbon"], Query($"select \"table\" from pragma_foreign_key_list('{child}')"));

            // Going down must remove every SS_PR_ table.
            migrations.ApplyDownMigrations(typeof(ProductRibbon).Assembly);
            Assert.Empty(Query("select name from sqlite_master where type = 'table' and name like 'SS_PR_%'"));
        }
        finally
        {
            connection.Close();
            // Pooled connections can keep the file open, so the pools are cleared before the file
            // is deleted.
            SqliteConnection.ClearAllPools();
            File.Delete(file);
        }
    }
}
