// Stand-in for nopCommerce's Nop.Core: the entity base, the store/work/web contexts the plug-in
// reads, paged lists and the engine context that resolves services.
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Stores;

namespace Nop.Core
{
    public abstract partial class BaseEntity
    {
        public int Id { get; set; }
    }

    public interface IStoreContext
    {
        Task<Store> GetCurrentStoreAsync();
        Task<int> GetActiveStoreScopeConfigurationAsync();
    }

    public interface IWorkContext
    {
        Task<Customer> GetCurrentCustomerAsync();
        Task<Language> GetWorkingLanguageAsync();
        Task<Currency> GetWorkingCurrencyAsync();
    }

    public interface IWebHelper
    {
        bool IsCurrentConnectionSecured();
        string GetStoreLocation(bool? useSsl = null);
    }

    public interface IPagedList<T> : IList<T>
    {
        int PageIndex { get; }
        int PageSize { get; }
        int TotalCount { get; }
        int TotalPages { get; }
    }

    /// <summary>One page of a list that is already in memory.</summary>
    public class PagedList<T> : List<T>, IPagedList<T>
    {
        public PagedList(IList<T> source, int pageIndex, int pageSize)
        {
            pageSize = Math.Max(pageSize, 1);
            pageIndex = Math.Max(pageIndex, 0);
            TotalCount = source.Count;
            PageSize = pageSize;
            PageIndex = pageIndex;
            TotalPages = (TotalCount + pageSize - 1) / pageSize;
            AddRange(source.Skip(pageIndex * pageSize).Take(pageSize));
        }

        public int PageIndex { get; }
        public int PageSize { get; }
        public int TotalCount { get; }
        public int TotalPages { get; }
    }

    /// <summary>Web helper over the current request.</summary>
    public class WebHelper(IHttpContextAccessor httpContextAccessor) : IWebHelper
    {
        public bool IsCurrentConnectionSecured() => httpContextAccessor.HttpContext?.Request.IsHttps ?? false;

        public string GetStoreLocation(bool? useSsl = null)
        {
            var request = httpContextAccessor.HttpContext?.Request;
            if (request is null)
                return "/";
            var scheme = (useSsl ?? request.IsHttps) ? "https" : "http";
            return $"{scheme}://{request.Host}{request.PathBase}/";
        }
    }
}

namespace Nop.Core.Infrastructure
{
    public interface INopFileProvider
    {
        string MapPath(string path);
    }

    /// <summary>Maps "~/" paths onto the host's content root.</summary>
    public class NopFileProvider(string root) : INopFileProvider
    {
        public string MapPath(string path) =>
            Path.Combine(root, path.TrimStart('~', '/').Replace('/', Path.DirectorySeparatorChar));
    }

    /// <summary>Resolves services for code that is not built by dependency injection.</summary>
    public class EngineContext
    {
        public static EngineContext Current { get; } = new();

        public IServiceProvider ServiceProvider { get; set; }

        public T Resolve<T>() where T : class
        {
            var accessor = ServiceProvider?.GetService<IHttpContextAccessor>();
            var provider = accessor?.HttpContext?.RequestServices ?? ServiceProvider;
            return provider.GetRequiredService<T>();
        }
    }
}

namespace Nop.Core.Configuration
{
    /// <summary>Marks a class whose properties are stored as settings.</summary>
    public interface ISettings
    {
    }
}
