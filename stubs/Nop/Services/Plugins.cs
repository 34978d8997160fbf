// Stand-in for nopCommerce's plug-in base types (Nop.Services.Plugins, Nop.Services.Cms): what the
// host calls on a plug-in to configure, install, uninstall and place its widget.
namespace Nop.Services.Plugins
{
    public abstract class BasePlugin
    {
        public virtual string GetConfigurationPageUrl() => null;

        public virtual Task InstallAsync() => Task.CompletedTask;

        public virtual Task UninstallAsync() => Task.CompletedTask;
    }
}

namespace Nop.Services.Cms
{
    public interface IWidgetPlugin
    {
        string GetWidgetViewComponentName(string widgetZone);
    }
}
