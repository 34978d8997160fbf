// Stand-in for the maker's ObneRia.Nop.Framework library: the admin widget plug-in base with its
// install/uninstall flow (with the import of the plug-in's resource file), admin menu and warnings, and the menu item and warnings types it uses.
using Microsoft.Extensions.DependencyInjection;
using Nop.Core;
using System.Xml.Linq;
using Nop.Core.Configuration;
using Nop.Core.Domain.Localization;
using Nop.Data;
using Nop.Core.Infrastructure;
using Nop.Data.Migrations;
using Nop.Services.Cms;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Plugins;
using Nop.Web.Framework.Menu;
using ObneRia.Nop.Framework.Areas.Admin.Models;

namespace ObneRia.Nop.Framework.Areas.Admin.Models
{
    public class WarningsModel
    {
        public List<string> Warnings { get; } = new();
    }
}

namespace ObneRia.Nop.Framework.Plugin
{
    public class MenuItemnorveRia
    {
        public string SubMenuName { get; set; }
        public string SubMenuRelativePath { get; set; }
    }

    /// <summary>
    /// Installs a plug-in: runs its assembly's migrations up, stores its settings classes with
    /// their defaults, imports its folder's Resources.xml and then runs the plug-in's own steps; uninstall runs them in reverse.
    /// </summary>
    public abstract class BaseAdminWidgetPluginnorveRia(IList<MenuItemnorveRia> menuItems, string resourceName, string systemName,
        bool isTrialVersion, string urlInStore) : BasePlugin, IWidgetPlugin, IAdminMenuPlugin
    {
        public IList<MenuItemnorveRia> MenuItems { get; } = menuItems;
        public string ResourceName { get; } = resourceName;
        public string SystemName { get; } = systemName;
        public bool IsTrialVersion { get; } = isTrialVersion;
        public string UrlInStore { get; } = urlInStore;

        protected string StoreLocation => EngineContext.Current.Resolve<IWebHelper>().GetStoreLocation();

        public abstract string GetWidgetViewComponentName(string widgetZone);

        /// <summary>Adds one node titled by the ResourceName resource, with a child per menu item under Admin/.</summary>
        public async Task ManageSiteMapAsync(SiteMapNode rootNode)
        {
            var localizationService = EngineContext.Current.Resolve<ILocalizationService>();
            var node = new SiteMapNode { SystemName = SystemName, Title = await localizationService.GetResourceAsync(ResourceName) };
            foreach (var item in MenuItems)
                node.ChildNodes.Add(new SiteMapNode
                {
                    SystemName = $"{SystemName}.{item.SubMenuRelativePath}",
                    Title = await localizationService.GetResourceAsync(item.SubMenuName),
                    Url = $"{StoreLocation}Admin/{item.SubMenuRelativePath}"
                });
            rootNode.ChildNodes.Add(node);
        }

        public override async Task InstallAsync()
        {
            EngineContext.Current.Resolve<IMigrationManager>().ApplyUpMigrations(GetType().Assembly);
            var settingService = EngineContext.Current.Resolve<ISettingService>();
            foreach (var type in GetType().Assembly.GetTypes().Where(t => typeof(ISettings).IsAssignableFrom(t) && !t.IsAbstract))
            {
                var save = typeof(ISettingService).GetMethods().First(m => m.Name == nameof(ISettingService.SaveSettingAsync) && m.GetParameters().Length == 2);
                await (Task)save.MakeGenericMethod(type).Invoke(settingService, [Activator.CreateInstance(type), 0]);
            }
            await ImportResourcesAsync();
            await InstallAdditionalSettingsAsync();
        }

        /// <summary>Adds or updates each resource of Plugins/&lt;system name&gt;/Resources.xml for the store's language.</summary>
        private async Task ImportResourcesAsync()
        {
            var file = EngineContext.Current.Resolve<INopFileProvider>().MapPath($"~/Plugins/{SystemName}/Resources.xml");
            if (!File.Exists(file))
                return;
            var languageId = (await EngineContext.Current.Resolve<IWorkContext>().GetWorkingLanguageAsync()).Id;
            var repository = EngineContext.Current.Resolve<IRepository<LocaleStringResource>>();
            foreach (var element in XDocument.Load(file).Root.Elements("LocaleResource"))
            {
                var name = (string)element.Attribute("Name");
                var resource = repository.Table.FirstOrDefault(r => r.LanguageId == languageId && r.ResourceName == name);
                if (resource is null)
                    await repository.InsertAsync(new LocaleStringResource { LanguageId = languageId, ResourceName = name, ResourceValue = (string)element.Element("Value") });
                else
                {
                    resource.ResourceValue = (string)element.Element("Value");
                    await repository.UpdateAsync(resource);
                }
            }
        }

        public override async Task UninstallAsync()
        {
            await UninstallAdditionalSettingsAsync();
            EngineContext.Current.Resolve<IMigrationManager>().ApplyDownMigrations(GetType().Assembly);
        }

        public virtual Task<WarningsModel> WarningsAsync()
        {
            var model = new WarningsModel();
            if (IsTrialVersion)
                model.Warnings.Add($"{SystemName} is a trial version.");
            return Task.FromResult(model);
        }

        protected virtual Task InstallAdditionalSettingsAsync() => Task.CompletedTask;

        protected virtual Task UninstallAdditionalSettingsAsync() => Task.CompletedTask;

        /// <summary>Adds a warning when the folder is missing, or cannot be read or written as asked.</summary>
        protected void CheckIfDirectoryExistsAndHasCorrectPermissions(string path, WarningsModel model, bool checkRead, bool checkWrite)
        {
            if (!Directory.Exists(path))
            {
                model.Warnings.Add($"The directory {path} does not exist.");
                return;
            }
            try
            {
                if (checkRead)
                    _ = Directory.EnumerateFileSystemEntries(path).FirstOrDefault();
                if (checkWrite)
                {
                    var probe = Path.Combine(path, $".write-check-{Guid.NewGuid():N}");
                    File.WriteAllText(probe, string.Empty);
                    File.Delete(probe);
                }
            }
            catch (Exception exception) when (exception is UnauthorizedAccessException or IOException)
            {
                model.Warnings.Add($"The directory {path} needs {(checkWrite ? "read and write" : "read")} permissions.");
            }
        }
    }
}
