// Example host: stands in for the shop host program that loads the plug-in. It registers the
// stand-in host services over a SQLite file, then the plug-in's own parts (its registrar, route
// provider, controllers, view component, views, validators, settings and event consumers), creates
// and seeds its own tables, installs the plug-in once, and serves a small storefront with the
// plug-in's widget. "--uninstall" uninstalls the plug-in and exits.
using System.Reflection;
using ExampleHost;
using FluentValidation;
using Microsoft.AspNetCore.StaticFiles;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Configuration;
using Nop.Core.Events;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Data.Migrations;
using Nop.Services.Catalog;
using Nop.Services.Configuration;
using Nop.Services.Customers;
using Nop.Services.Events;
using Nop.Services.Helpers;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Media;
using Nop.Services.Plugins;
using Nop.Services.Security;
using Nop.Services.Seo;
using Nop.Services.Stores;
using Nop.Web.Framework;
using Nop.Web.Framework.Mvc.Routing;
using Nop.Web.Framework.Validators;
using ObneRia.Nop.Conditions.Helpers;
using ObneRia.Nop.Conditions.Services;
using ObneRia.Nop.Framework.DependancyRegistrar;
using ObneRia.Nop.Framework.Infrastructure;
using ObneRia.Nop.Framework.Plugin;
using ObneRia.Nop.Mappings.Services;
using ObneRia.Nop.Scheduling.Helpers;

var builder = WebApplication.CreateBuilder(args);
var pluginAssembly = Assembly.Load("ObneRia.Nop.Plugins.ProductRibbons");
var dataFile = Path.GetFullPath(builder.Configuration["DataFile"] ?? Path.Combine("App_Data", "shop.db"));
Directory.CreateDirectory(Path.GetDirectoryName(dataFile));

var services = builder.Services;
services.AddHttpContextAccessor();
services.AddSingleton(new DataSettings($"Data Source={dataFile};Foreign Keys=True"));
services.AddSingleton(typeof(IRepository<>), typeof(EntityRepository<>));
services.AddSingleton<IMigrationManager, MigrationManager>();
services.AddSingleton<IStaticCacheManager, MemoryStaticCacheManager>();
services.AddSingleton<INopFileProvider>(new NopFileProvider(AppContext.BaseDirectory));
services.AddScoped<IWebHelper, WebHelper>();
services.AddScoped<IStoreContext, StoreContext>();
services.AddScoped<IWorkContext, WebWorkContext>();
services.AddScoped<IEventPublisher, EventPublisher>();
services.AddScoped<ISettingService, SettingService>();
services.AddScoped<LocalizationService>();
services.AddScoped<ILocalizationService>(sp => sp.GetRequiredService<LocalizationService>());
services.AddScoped<ILocalizedEntityService>(sp => sp.GetRequiredService<LocalizationService>());
services.AddScoped<ILanguageService, LanguageService>();
services.AddScoped<Nop.Services.Logging.ILogger, DefaultLogger>();
services.AddScoped<IPictureService, PictureService>();
services.AddScoped<IProductService, ProductService>();
services.AddScoped<IPriceFormatter, PriceFormatter>();
services.AddScoped<ICustomerService, CustomerService>();
services.AddScoped<IDateTimeHelper, DateTimeHelper>();
services.AddScoped<IPermissionService, PermissionService>();
services.AddScoped<IUrlRecordService, UrlRecordService>();
services.AddScoped<IStoreService, StoreService>();
services.AddScoped<IStoreMappingService, StoreMappingService>();
services.AddScoped<IConditionService, ConditionService>();
services.AddScoped<IConditionChecker, ConditionChecker>();
services.AddScoped<IConditionsInstallerService, ConditionsInstallerService>();
services.AddScoped<IMappingInstallerService, MappingInstallerService>();
services.AddScoped<IProductPriceService, ProductPriceService>();
services.AddScoped<ICurrentStoreDateTimeHelper, CurrentStoreDateTimeHelper>();

// Settings classes are loaded for the current store on each request, as the host does.
foreach (var type in new[] { typeof(BaseEntity).Assembly, typeof(HostPluginSettings).Assembly, pluginAssembly }.SelectMany(a => a.GetTypes())
             .Where(t => typeof(ISettings).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract))
    services.AddScoped(type, sp => sp.GetRequiredService<ISettingService>()
        .LoadSettingAsync(type, sp.GetRequiredService<IStoreContext>().GetCurrentStoreAsync().GetAwaiter().GetResult()?.Id ?? 0).GetAwaiter().GetResult());

foreach (var type in pluginAssembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract))
{
    foreach (var contract in type.GetInterfaces().Where(i => i.IsGenericType
                 && (i.GetGenericTypeDefinition() == typeof(IConsumer<>) || i.GetGenericTypeDefinition() == typeof(IValidator<>))))
        services.AddScoped(contract, type);
    if (typeof(BaseDependancyRegistrarnorveRia).IsAssignableFrom(type))
        ((BaseDependancyRegistrarnorveRia)Activator.CreateInstance(type)).Register(services);
    if (typeof(BasePlugin).IsAssignableFrom(type))
        services.AddScoped(typeof(BasePlugin), type);
}

services.AddControllersWithViews(options => options.Filters.Add<FluentValidationFilter>())
    .AddApplicationPart(pluginAssembly)
    .AddRazorOptions(options => options.ViewLocationExpanders.Add(new EmbeddedViewNameLocationExpander()))
    .AddJsonOptions(options => options.JsonSerializerOptions.PropertyNamingPolicy = null);

var app = builder.Build();
EngineContext.Current.ServiceProvider = app.Services;

using (var scope = app.Services.CreateScope())
{
    await HostSetup.CreateAndSeedAsync(scope.ServiceProvider);
    if (args.Contains("--uninstall"))
    {
        await HostSetup.UninstallPluginsAsync(scope.ServiceProvider);
        return;
    }
    await HostSetup.InstallPluginsAsync(scope.ServiceProvider);
}

app.MapGet("/images/picture/{id:int}", async (int id, IPictureService pictureService) =>
{
    var picture = await pictureService.GetPictureByIdAsync(id);
    return picture is null ? Results.NotFound() : Results.File(await pictureService.LoadPictureBinaryAsync(picture), picture.MimeType);
});
app.MapPost("/Admin/Picture/AsyncUpload", async (IFormFile file, IPictureService pictureService, IWebHelper webHelper) =>
{
    using var stream = new MemoryStream();
    await file.CopyToAsync(stream);
    new FileExtensionContentTypeProvider().TryGetContentType(file.FileName, out var mimeType);
    var picture = await pictureService.InsertPictureAsync(stream.ToArray(), mimeType ?? file.ContentType,
        await pictureService.GetPictureSeNameAsync(Path.GetFileNameWithoutExtension(file.FileName)));
    return Results.Json(new { success = true, pictureId = picture.Id, imageUrl = await pictureService.GetPictureUrlAsync(picture.Id) });
}).DisableAntiforgery();
app.MapGet("/Admin/Plugin/Warnings", async (IEnumerable<BasePlugin> plugins) =>
{
    var warnings = new List<string>();
    foreach (var plugin in plugins.OfType<BaseAdminWidgetPluginnorveRia>())
        warnings.AddRange((await plugin.WarningsAsync()).Warnings);
    return Results.Json(warnings);
});

// Route providers register in the order reflection lists their types; nopCommerce's route
// publisher first orders them by their Priority.
foreach (var type in pluginAssembly.GetTypes().Where(t => typeof(IRouteProvider).IsAssignableFrom(t) && !t.IsAbstract))
    ((IRouteProvider)Activator.CreateInstance(type)).RegisterRoutes(app);
app.MapControllerRoute("default", "{controller=Home}/{action=Index}/{id?}");

app.Run();

public partial class Program;
