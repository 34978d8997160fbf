// Stand-in for the maker's ObneRia.Nop.Framework library: admin and public controller bases, the
// plug-in admin authorization attribute, the store-scope settings helper, AutoMapper model maps
// and the dependency registrar, the route provider base, the schema migration base, the entity
// types enum and the view location expander that finds views named by their embedded names.
using System.Linq.Expressions;
using AutoMapper;
using FluentMigrator;
using FluentMigrator.Builders.Create.Table;
using FluentMigrator.Model;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Configuration;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Stores;
using Nop.Data.Migrations;
using Nop.Services.Configuration;
using Nop.Services.Customers;
using Nop.Services.Localization;
using Nop.Services.Security;
using Nop.Services.Seo;
using Nop.Services.Stores;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Models;
using ObneRia.Nop.Framework.Areas.Admin.Models;

namespace ObneRia.Nop.Framework.Areas.Admin.Models
{
    public class StoreMappingModel
    {
        public IList<int> SelectedStoreIds { get; set; } = new List<int>();
        public IList<SelectListItem> AvailableStores { get; set; } = new List<SelectListItem>();
    }
}

namespace ObneRia.Nop.Framework.Areas.Admin.ControllerAttributes
{
    /// <summary>Lets in only customers allowed to manage plug-ins.</summary>
    public class ManagePluginsAdminAuthorize(string pluginSystemName, bool allowInTrial = false) : Attribute, IAsyncAuthorizationFilter
    {
        public string PluginSystemName { get; } = pluginSystemName;
        public bool AllowInTrial { get; } = allowInTrial;

        public async Task OnAuthorizationAsync(AuthorizationFilterContext context)
        {
            var permissionService = context.HttpContext.RequestServices.GetRequiredService<IPermissionService>();
            if (!await permissionService.AuthorizeAsync("ManagePlugins"))
                context.Result = new ForbidResult();
        }
    }
}

namespace ObneRia.Nop.Framework.Areas.Admin.Controllers
{
    public abstract class BasenorveRiaAdminController : BaseController
    {
        protected IStoreContext StoreContext => HttpContext.RequestServices.GetRequiredService<IStoreContext>();

        protected JsonResult EmptyJson => Json(new { });

        /// <summary>Adds one locale model per language, letting <paramref name="configure"/> fill each.</summary>
        protected async Task AddLocalesAsync<TLocalizedModel>(ILanguageService languageService, IList<TLocalizedModel> locales,
            Func<TLocalizedModel, int, Task> configure = null) where TLocalizedModel : ILocalizedLocaleModel, new()
        {
            foreach (var language in await languageService.GetAllLanguagesAsync(true))
            {
                var locale = new TLocalizedModel { LanguageId = language.Id };
                if (configure is not null)
                    await configure(locale, language.Id);
                locales.Add(locale);
            }
        }

        protected async Task PrepareStoresMappingModelAsync<TEntity>(StoreMappingModel model, TEntity entity, bool excludeProperties)
            where TEntity : BaseEntity, IStoreMappingSupported
        {
            var services = HttpContext.RequestServices;
            if (!excludeProperties && entity is not null)
                model.SelectedStoreIds = (await services.GetRequiredService<IStoreMappingService>().GetStoresIdsWithAccessAsync(entity)).ToList();
            model.AvailableStores = (await services.GetRequiredService<IStoreService>().GetAllStoresAsync())
                .Select(s => new SelectListItem(s.Name, s.Id.ToString(), model.SelectedStoreIds.Contains(s.Id))).ToList();
        }

        /// <summary>Makes the entity's store mappings match the selected stores.</summary>
        protected async Task SaveStoreMappingsAsync<TEntity>(TEntity entity, StoreMappingModel model) where TEntity : BaseEntity, IStoreMappingSupported
        {
            var services = HttpContext.RequestServices;
            var storeMappingService = services.GetRequiredService<IStoreMappingService>();
            var existing = await storeMappingService.GetStoresIdsWithAccessAsync(entity);
            foreach (var store in await services.GetRequiredService<IStoreService>().GetAllStoresAsync())
            {
                var selected = model.SelectedStoreIds.Contains(store.Id);
                if (selected && !existing.Contains(store.Id))
                    await storeMappingService.InsertStoreMappingAsync(entity, store.Id);
                else if (!selected && existing.Contains(store.Id))
                    await storeMappingService.DeleteStoreMappingAsync(entity, store.Id);
            }
        }
    }
}

namespace ObneRia.Nop.Framework.Controllers
{
    public abstract class BasenorveRiaPublicController : Controller
    {
        protected IStaticCacheManager StaticCacheManager => HttpContext.RequestServices.GetRequiredService<IStaticCacheManager>();
        protected ICustomerService CustomerService => HttpContext.RequestServices.GetRequiredService<ICustomerService>();
        protected ILocalizationService LocalizationService => HttpContext.RequestServices.GetRequiredService<ILocalizationService>();
        protected IUrlRecordService UrlRecordService => HttpContext.RequestServices.GetRequiredService<IUrlRecordService>();
    }
}

namespace ObneRia.Nop.Framework.Areas.Admin.Helpers
{
    /// <summary>Saves a setting for the chosen store when it overrides the shared value, and removes the store's value otherwise.</summary>
    public class StoreScopeSettingsHelper<T>(T settings, int storeScope, ISettingService settingService) where T : ISettings, new()
    {
        public Task<bool> SettingExistsAsync<TPropType>(Expression<Func<T, TPropType>> keySelector) =>
            settingService.SettingExistsAsync(settings, keySelector, storeScope);

        public async Task SaveStoreSettingAsync<TPropType>(bool overrideForStore, Expression<Func<T, TPropType>> keySelector)
        {
            if (overrideForStore || storeScope == 0)
                await settingService.SaveSettingAsync(settings, keySelector, storeScope, false);
            else
                await settingService.DeleteSettingAsync(settings, keySelector, storeScope);
        }
    }
}

namespace ObneRia.Nop.Framework.AutoMapper
{
    /// <summary>Maps between models and entities with the maps the plug-ins' registrars declare.</summary>
    public static class AutoMapperConfiguration7Spikes
    {
        private static readonly List<Action<IMapperConfigurationExpression>> Maps = new();
        private static IMapper _mapper;

        public static void AddMap(Action<IMapperConfigurationExpression> map)
        {
            lock (Maps)
            {
                Maps.Add(map);
                _mapper = null;
            }
        }

        private static IMapper Mapper
        {
            get
            {
                lock (Maps)
                {
                    return _mapper ??= new MapperConfiguration(cfg => Maps.ForEach(map => map(cfg))).CreateMapper();
                }
            }
        }

        public static TDestination MapTo<TSource, TDestination>(this TSource source) => Mapper.Map<TSource, TDestination>(source);

        public static TDestination MapTo<TSource, TDestination>(this TSource source, TDestination destination) =>
            Mapper.Map(source, destination);
    }
}

namespace ObneRia.Nop.Framework.DependancyRegistrar
{
    using ObneRia.Nop.Framework.AutoMapper;

    /// <summary>What the host calls to register a plug-in's services and model maps.</summary>
    public abstract class BaseDependancyRegistrarnorveRia
    {
        public virtual void Register(IServiceCollection services)
        {
            RegisterPluginServices(services);
            CreateModelMappings();
        }

        protected abstract void RegisterPluginServices(IServiceCollection services);

        protected abstract void CreateModelMappings();

        /// <summary>Maps both ways; a model never overwrites an entity's Id.</summary>
        protected void CreateMvcModelMap<TModel, TEntity>()
        {
            AutoMapperConfiguration7Spikes.AddMap(cfg =>
            {
                cfg.CreateMap<TEntity, TModel>();
                var toEntity = cfg.CreateMap<TModel, TEntity>();
                if (typeof(TEntity).GetProperty(nameof(BaseEntity.Id)) is not null)
                    toEntity.ForMember(nameof(BaseEntity.Id), options => options.Ignore());
            });
        }
    }
}

namespace ObneRia.Nop.Framework.Routing
{
    using global::Nop.Web.Framework.Mvc.Routing;

    /// <summary>Registers a plug-in's routes; with <c>registerAdminRoute</c> also the Admin/{controller}/{action} route.</summary>
    public abstract class BaseRouteProvider(bool registerAdminRoute) : IRouteProvider
    {
        protected abstract string PluginSystemName { get; }

        public void RegisterRoutes(IEndpointRouteBuilder endpointRouteBuilder) =>
            RegisterRoutesAccessibleByNameAsync(endpointRouteBuilder).GetAwaiter().GetResult();

        protected virtual Task RegisterRoutesAccessibleByNameAsync(IEndpointRouteBuilder routes)
        {
            if (registerAdminRoute)
                routes.MapControllerRoute($"{PluginSystemName}.Admin", "Admin/{controller}/{action}/{id?}", null, new { controller = ".+Admin" });
            return Task.CompletedTask;
        }

        /// <summary>"{language}/" when URLs carry the language, else empty.</summary>
        protected async Task<string> GetRouteLanguagePatternAsync(IEndpointRouteBuilder routes)
        {
            var settingService = routes.ServiceProvider.GetRequiredService<ISettingService>();
            var localizationSettings = await settingService.LoadSettingAsync<LocalizationSettings>();
            return localizationSettings.SeoFriendlyUrlsForLanguagesEnabled ? "{language}/" : string.Empty;
        }
    }
}

namespace ObneRia.Nop.Framework.Domain.Enums
{
    public enum EntityType
    {
        ProductRibbons = 20
    }
}

namespace ObneRia.Nop.Framework.Migrations
{
    using global::Nop.Data.Mapping;

    public class ForeignKeyInfo
    {
        public string FromTable { get; set; }
        public string ForeignColumn { get; set; }
        public string ToTable { get; set; }
        public string PrimaryColumn { get; set; }
        public bool CreateNew { get; set; } = true;
        public string[] OldForeignKeyNames { get; set; }
    }

    public abstract class BasenorveRiaSchemaMigration(IMigrationManager migrationManager) : Migration
    {
        /// <summary>
        /// Creates the table from the entity when it is missing, with the foreign keys to create;
        /// on an existing table the old foreign keys are dropped and the new ones added.
        /// </summary>
        protected void CreateOrUpdateTableIfExist<TEntity>(string tableName, params ForeignKeyInfo[] foreignKeys) where TEntity : BaseEntity
        {
            if (!Schema.Table(tableName).Exists())
            {
                var create = (CreateTableExpressionBuilder)Create.Table(tableName);
                migrationManager.BuildTable<TEntity>(create);
                foreach (var key in foreignKeys.Where(k => k.CreateNew))
                {
                    var column = create.Expression.Columns.First(c => c.Name == key.ForeignColumn);
                    column.ForeignKey ??= NewForeignKey(key);
                }
                return;
            }
            foreach (var key in foreignKeys)
            {
                foreach (var oldName in key.OldForeignKeyNames ?? [])
                    if (Schema.Table(tableName).Constraint(oldName).Exists())
                        Delete.ForeignKey(oldName).OnTable(tableName);
                if (key.CreateNew)
                    Create.ForeignKey().FromTable(key.FromTable).ForeignColumn(key.ForeignColumn)
                        .ToTable(key.ToTable).PrimaryColumn(key.PrimaryColumn).OnDelete(System.Data.Rule.Cascade);
            }
        }

        protected void DeleteTablesIfExist(params string[] tableNames)
        {
            foreach (var tableName in tableNames)
                if (Schema.Table(tableName).Exists())
                    Delete.Table(tableName);
        }

        private static ForeignKeyDefinition NewForeignKey(ForeignKeyInfo key)
        {
            var definition = new ForeignKeyDefinition
            {
                Name = $"FK_{key.FromTable}_{key.ToTable}_{key.ForeignColumn}",
                ForeignTable = key.FromTable,
                PrimaryTable = key.ToTable,
                OnDelete = System.Data.Rule.Cascade
            };
            definition.ForeignColumns.Add(key.ForeignColumn);
            definition.PrimaryColumns.Add(key.PrimaryColumn);
            return definition;
        }
    }
}

namespace ObneRia.Nop.Framework.Infrastructure
{
    /// <summary>Finds a view named "Assembly.Views.Folder.Name" at /Views/Folder/Name.cshtml.</summary>
    public class EmbeddedViewNameLocationExpander : IViewLocationExpander
    {
        public void PopulateValues(ViewLocationExpanderContext context)
        {
        }

        public IEnumerable<string> ExpandViewLocations(ViewLocationExpanderContext context, IEnumerable<string> viewLocations)
        {
            var index = context.ViewName.IndexOf(".Views.", StringComparison.Ordinal);
            if (index < 0)
                return viewLocations;
            var path = context.ViewName[(index + ".Views.".Length)..].Replace('.', '/');
            return new[] { $"/Views/{path}.cshtml" }.Concat(viewLocations);
        }
    }
}
