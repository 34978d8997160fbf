// Stand-in for the nopCommerce services that the plug-in calls (Nop.Services.*), each working on
// the host's tables through the stand-in repositories.
using System.Globalization;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Logging;
using Nop.Core.Domain.Media;
using Nop.Core.Domain.Seo;
using Nop.Core.Domain.Stores;
using Nop.Data;
using Nop.Services.Customers;

namespace Nop.Services.Catalog
{
    public interface IProductService
    {
        Task<Product> GetProductByIdAsync(int productId);
        Task<IList<Product>> GetProductsByIdsAsync(int[] productIds);
        Task<TierPrice> GetPreferredTierPriceAsync(Product product, Customer customer, int storeId, int quantity);
        Task<IList<Product>> GetAssociatedProductsAsync(int parentGroupedProductId, int storeId = 0);
    }

    public class ProductService(IRepository<Product> productRepository, IRepository<TierPrice> tierPriceRepository,
        ICustomerService customerService) : IProductService
    {
        public Task<Product> GetProductByIdAsync(int productId) => productRepository.GetByIdAsync(productId);

        public Task<IList<Product>> GetProductsByIdsAsync(int[] productIds)
        {
            var products = productRepository.Table.Where(p => productIds.Contains(p.Id)).ToList();
            return Task.FromResult<IList<Product>>(productIds.Select(id => products.FirstOrDefault(p => p.Id == id)).Where(p => p is not null).ToList());
        }

        /// <summary>The tier price with the highest quantity not above <paramref name="quantity"/> that applies now.</summary>
        public async Task<TierPrice> GetPreferredTierPriceAsync(Product product, Customer customer, int storeId, int quantity)
        {
            var roleIds = await customerService.GetCustomerRoleIdsAsync(customer);
            var now = DateTime.UtcNow;
            return tierPriceRepository.Table
                .Where(tp => tp.ProductId == product.Id && (tp.StoreId == 0 || tp.StoreId == storeId)
                    && (tp.CustomerRoleId == null || roleIds.Contains(tp.CustomerRoleId.Value))
                    && (tp.StartDateTimeUtc == null || tp.StartDateTimeUtc <= now)
                    && (tp.EndDateTimeUtc == null || tp.EndDateTimeUtc >= now)
                    && tp.Quantity <= quantity)
                .OrderByDescending(tp => tp.Quantity)
                .FirstOrDefault();
        }

        public Task<IList<Product>> GetAssociatedProductsAsync(int parentGroupedProductId, int storeId = 0) =>
            Task.FromResult<IList<Product>>(productRepository.Table.Where(p => p.ParentGroupedProductId == parentGroupedProductId && p.Published).ToList());
    }

    public interface IPriceFormatter
    {
        Task<string> FormatPriceAsync(decimal price, bool showCurrency, bool showTax);
    }

    /// <summary>Formats in the working currency's display locale.</summary>
    public class PriceFormatter(IWorkContext workContext) : IPriceFormatter
    {
        /// <summary>
        /// showTax is ignored, so no tax suffix is ever added. nopCommerce may add one, depending
        /// on its tax settings.
        /// </summary>
        public async Task<string> FormatPriceAsync(decimal price, bool showCurrency, bool showTax)
        {
            var currency = await workContext.GetWorkingCurrencyAsync();
            var culture = string.IsNullOrEmpty(currency?.DisplayLocale) ? CultureInfo.InvariantCulture : new CultureInfo(currency.DisplayLocale);
            if (!showCurrency)
                return price.ToString("N2", culture);
            return string.IsNullOrEmpty(currency?.DisplayLocale)
                ? $"{price.ToString("N2", culture)} {currency?.CurrencyCode}".TrimEnd()
                : price.ToString("C", culture);
        }
    }
}

namespace Nop.Services.Customers
{
    public interface ICustomerService
    {
        Task<int[]> GetCustomerRoleIdsAsync(Customer customer, bool showHidden = false);
    }

    public class CustomerService(IRepository<CustomerCustomerRoleMapping> roleMappingRepository) : ICustomerService
    {
        /// <summary>
        /// A null customer gives an empty array, and roles come back whether active or not, since
        /// showHidden is ignored. nopCommerce throws on a null customer and skips inactive roles
        /// unless showHidden is set.
        /// </summary>
        public Task<int[]> GetCustomerRoleIdsAsync(Customer customer, bool showHidden = false) =>
            Task.FromResult(customer is null ? []
                : roleMappingRepository.Table.Where(m => m.CustomerId == customer.Id).Select(m => m.CustomerRoleId).ToArray());
    }
}

namespace Nop.Services.Helpers
{
    public interface IDateTimeHelper
    {
        TimeZoneInfo DefaultStoreTimeZone { get; }
    }

    public class DateTimeHelper : IDateTimeHelper
    {
        /// <summary>
        /// This is always the server's local zone. nopCommerce uses the store time zone set in its
        /// date and time settings.
        /// </summary>
        public TimeZoneInfo DefaultStoreTimeZone => TimeZoneInfo.Local;
    }
}

namespace Nop.Services.Localization
{
    public interface ILocalizationService
    {
        Task<string> GetResourceAsync(string resourceKey);
        Task<TPropType> GetLocalizedAsync<TEntity, TPropType>(TEntity entity, Expression<Func<TEntity, TPropType>> keySelector,
            int? languageId = null, bool returnDefaultValue = true, bool ensureTwoPublishedLanguages = true)
            where TEntity : BaseEntity, ILocalizedEntity;
    }

    public interface ILocalizedEntityService
    {
        Task SaveLocalizedValueAsync<T>(T entity, Expression<Func<T, string>> keySelector, string localeValue, int languageId)
            where T : BaseEntity, ILocalizedEntity;
    }

    public interface ILanguageService
    {
        Task<IList<Language>> GetAllLanguagesAsync(bool showHidden = false, int storeId = 0);
    }

    public class LanguageService(IRepository<Language> languageRepository) : ILanguageService
    {
        /// <summary>
        /// storeId is ignored and languages come in table order. nopCommerce filters by store
        /// mapping when storeId is above zero and sorts by display order.
        /// </summary>
        public Task<IList<Language>> GetAllLanguagesAsync(bool showHidden = false, int storeId = 0) =>
            Task.FromResult<IList<Language>>(languageRepository.Table.Where(l => showHidden || l.Published).ToList());
    }

    /// <summary>Resources per language, and localized entity values from the LocalizedProperty table.</summary>
    public class LocalizationService(IRepository<LocaleStringResource> resourceRepository,
        IRepository<LocalizedProperty> localizedPropertyRepository, IWorkContext workContext) : ILocalizationService, ILocalizedEntityService
    {
        public async Task<string> GetResourceAsync(string resourceKey)
        {
            var languageId = (await workContext.GetWorkingLanguageAsync())?.Id ?? 0;
            return resourceRepository.Table
                .FirstOrDefault(r => r.LanguageId == languageId && r.ResourceName.Equals(resourceKey, StringComparison.OrdinalIgnoreCase))
                ?.ResourceValue ?? resourceKey;
        }

        public async Task<TPropType> GetLocalizedAsync<TEntity, TPropType>(TEntity entity, Expression<Func<TEntity, TPropType>> keySelector,
            int? languageId = null, bool returnDefaultValue = true, bool ensureTwoPublishedLanguages = true)
            where TEntity : BaseEntity, ILocalizedEntity
        {
            // ensureTwoPublishedLanguages is ignored, so a stored value is used even when only one
            // language exists. nopCommerce falls back to the entity's own value unless at least
            // two languages are published.
            languageId ??= (await workContext.GetWorkingLanguageAsync())?.Id ?? 0;
            var value = Find(entity, ((MemberExpression)keySelector.Body).Member.Name, languageId.Value)?.LocaleValue;
            if (!string.IsNullOrEmpty(value))
                return (TPropType)Convert.ChangeType(value, typeof(TPropType), CultureInfo.InvariantCulture);
            return returnDefaultValue ? keySelector.Compile()(entity) : default;
        }

        public async Task SaveLocalizedValueAsync<T>(T entity, Expression<Func<T, string>> keySelector, string localeValue, int languageId)
            where T : BaseEntity, ILocalizedEntity
        {
            var key = ((MemberExpression)keySelector.Body).Member.Name;
            var property = Find(entity, key, languageId);
            if (property is null)
            {
                if (!string.IsNullOrEmpty(localeValue))
                    await localizedPropertyRepository.InsertAsync(new LocalizedProperty
                    {
                        EntityId = entity.Id, LanguageId = languageId, LocaleKeyGroup = GroupOf(entity), LocaleKey = key, LocaleValue = localeValue
                    });
            }
            else if (string.IsNullOrEmpty(localeValue))
                await localizedPropertyRepository.DeleteAsync(property);
            else
            {
                property.LocaleValue = localeValue;
                await localizedPropertyRepository.UpdateAsync(property);
            }
        }

        private LocalizedProperty Find<T>(T entity, string key, int languageId) where T : BaseEntity
        {
            var group = GroupOf(entity);
            return localizedPropertyRepository.Table.FirstOrDefault(lp => lp.EntityId == entity.Id && lp.LanguageId == languageId
                && lp.LocaleKeyGroup == group && lp.LocaleKey == key);
        }

        private static string GroupOf<T>(T entity) => entity.GetType().Name;
    }
}

namespace Nop.Services.Logging
{
    public interface ILogger
    {
        Task InsertLogAsync(LogLevel logLevel, string shortMessage, string fullMessage = "");
    }

    public class DefaultLogger(IRepository<Log> logRepository) : ILogger
    {
        /// <summary>
        /// Only the level, the messages and the time are stored. The nopCommerce logger also
        /// records the customer, the IP address and the page URLs.
        /// </summary>
        public Task InsertLogAsync(LogLevel logLevel, string shortMessage, string fullMessage = "") =>
            logRepository.InsertAsync(new Log { LogLevel = logLevel, ShortMessage = shortMessage, FullMessage = fullMessage, CreatedOnUtc = DateTime.UtcNow });
    }
}

namespace Nop.Services.Media
{
    public interface IPictureService
    {
        Task<Picture> InsertPictureAsync(byte[] pictureBinary, string mimeType, string seoFilename,
            string altAttribute = null, string titleAttribute = null, bool isNew = true, bool validateBinary = true);
        Task<string> GetPictureSeNameAsync(string name);
        Task<string> GetPictureUrlAsync(int pictureId, int targetSize = 0, bool showDefaultPicture = true,
            string storeLocation = null, PictureType defaultPictureType = PictureType.Entity);
        Task<Picture> GetPictureByIdAsync(int pictureId);
        Task<byte[]> LoadPictureBinaryAsync(Picture picture);
    }

    /// <summary>Pictures and their bytes in the database; the host serves them at images/picture/{id}.</summary>
    public class PictureService(IRepository<Picture> pictureRepository, IRepository<PictureBinary> binaryRepository, IWebHelper webHelper) : IPictureService
    {
        public async Task<Picture> InsertPictureAsync(byte[] pictureBinary, string mimeType, string seoFilename,
            string altAttribute = null, string titleAttribute = null, bool isNew = true, bool validateBinary = true)
        {
            // validateBinary is ignored and the bytes are stored as given. When it is true,
            // nopCommerce validates the bytes and may resize them first.
            var picture = new Picture { MimeType = mimeType, SeoFilename = seoFilename, AltAttribute = altAttribute, TitleAttribute = titleAttribute, IsNew = isNew };
            await pictureRepository.InsertAsync(picture);
            await binaryRepository.InsertAsync(new PictureBinary { PictureId = picture.Id, BinaryData = pictureBinary });
            return picture;
        }

        public Task<string> GetPictureSeNameAsync(string name) =>
            Task.FromResult(Regex.Replace((name ?? string.Empty).ToLowerInvariant(), "[^a-z0-9]+", "-").Trim('-'));

        public async Task<string> GetPictureUrlAsync(int pictureId, int targetSize = 0, bool showDefaultPicture = true,
            string storeLocation = null, PictureType defaultPictureType = PictureType.Entity)
        {
            // targetSize is ignored, so each picture has a single URL. nopCommerce returns the URL
            // of a thumbnail resized to the target size.
            var location = storeLocation ?? webHelper.GetStoreLocation();
            if (await GetPictureByIdAsync(pictureId) is not null)
                return $"{location}images/picture/{pictureId}";
            return showDefaultPicture ? $"{location}images/default-image.png" : string.Empty;
        }

        public Task<Picture> GetPictureByIdAsync(int pictureId) => pictureRepository.GetByIdAsync(pictureId);

        public Task<byte[]> LoadPictureBinaryAsync(Picture picture) =>
            Task.FromResult(binaryRepository.Table.FirstOrDefault(b => b.PictureId == picture.Id)?.BinaryData);
    }
}

namespace Nop.Services.Security
{
    public interface IPermissionService
    {
        Task<bool> AuthorizeAsync(string permissionSystemName);
    }

    /// <summary>Grants every permission to customers in the Administrators role.</summary>
    public class PermissionService(IWorkContext workContext, ICustomerService customerService, IRepository<CustomerRole> roleRepository) : IPermissionService
    {
        public async Task<bool> AuthorizeAsync(string permissionSystemName)
        {
            // permissionSystemName is ignored. nopCommerce checks whether any of the customer's
            // roles is mapped to that permission record.
            var roleIds = await customerService.GetCustomerRoleIdsAsync(await workContext.GetCurrentCustomerAsync());
            return roleRepository.Table.Any(r => roleIds.Contains(r.Id) && r.SystemName == "Administrators");
        }
    }
}

namespace Nop.Services.Seo
{
    public interface IUrlRecordService
    {
        Task<string> GetSeNameAsync<T>(T entity, int? languageId = null, bool returnDefaultValue = true, bool ensureTwoPublishedLanguages = true) where T : BaseEntity;
    }

    public class UrlRecordService(IRepository<UrlRecord> urlRecordRepository) : IUrlRecordService
    {
        public Task<string> GetSeNameAsync<T>(T entity, int? languageId = null, bool returnDefaultValue = true, bool ensureTwoPublishedLanguages = true) where T : BaseEntity
        {
            var name = entity.GetType().Name;
            var records = urlRecordRepository.Table.Where(r => r.EntityId == entity.Id && r.EntityName == name && r.IsActive).ToList();
            // A null languageId means language 0 here, and ensureTwoPublishedLanguages is ignored.
            // nopCommerce takes the working language when languageId is null.
            var record = records.FirstOrDefault(r => r.LanguageId == (languageId ?? 0))
                ?? (returnDefaultValue ? records.FirstOrDefault(r => r.LanguageId == 0) : null);
            return Task.FromResult(record?.Slug ?? string.Empty);
        }
    }
}

namespace Nop.Services.Stores
{
    public interface IStoreService
    {
        Task<IList<Store>> GetAllStoresAsync();
    }

    public interface IStoreMappingService
    {
        Task<bool> AuthorizeAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IStoreMappingSupported;
        Task<int[]> GetStoresIdsWithAccessAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IStoreMappingSupported;
        Task InsertStoreMappingAsync<TEntity>(TEntity entity, int storeId) where TEntity : BaseEntity, IStoreMappingSupported;
        Task DeleteStoreMappingAsync<TEntity>(TEntity entity, int storeId) where TEntity : BaseEntity, IStoreMappingSupported;
    }

    public class StoreService(IRepository<Store> storeRepository) : IStoreService
    {
        /// <summary>
        /// Stores are ordered by Id only. nopCommerce sorts them by display order, then by Id.
        /// </summary>
        public Task<IList<Store>> GetAllStoresAsync() => Task.FromResult<IList<Store>>(storeRepository.Table.OrderBy(s => s.Id).ToList());
    }

    /// <summary>An entity limited to stores is shown only in the stores it is mapped to.</summary>
    public class StoreMappingService(IRepository<StoreMapping> storeMappingRepository, IStoreContext storeContext) : IStoreMappingService
    {
        public async Task<bool> AuthorizeAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IStoreMappingSupported
        {
            if (entity is null)
                return false;
            if (!entity.LimitedToStores)
                return true;
            var storeId = (await storeContext.GetCurrentStoreAsync()).Id;
            return (await GetStoresIdsWithAccessAsync(entity)).Contains(storeId);
        }

        public Task<int[]> GetStoresIdsWithAccessAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IStoreMappingSupported =>
            Task.FromResult(Mappings(entity).Select(m => m.StoreId).ToArray());

        public Task InsertStoreMappingAsync<TEntity>(TEntity entity, int storeId) where TEntity : BaseEntity, IStoreMappingSupported =>
            storeMappingRepository.InsertAsync(new StoreMapping { EntityId = entity.Id, EntityName = typeof(TEntity).Name, StoreId = storeId });

        public async Task DeleteStoreMappingAsync<TEntity>(TEntity entity, int storeId) where TEntity : BaseEntity, IStoreMappingSupported
        {
            foreach (var mapping in Mappings(entity).Where(m => m.StoreId == storeId))
                await storeMappingRepository.DeleteAsync(mapping);
        }

        private List<StoreMapping> Mappings<TEntity>(TEntity entity) where TEntity : BaseEntity =>
            storeMappingRepository.Table.Where(m => m.EntityId == entity.Id && m.EntityName == typeof(TEntity).Name).ToList();
    }

    /// <summary>The current store is the one whose host matches the request, else the first; the admin scope comes from ?storeScope=.</summary>
    public class StoreContext(IStoreService storeService, IHttpContextAccessor httpContextAccessor) : IStoreContext
    {
        public async Task<Store> GetCurrentStoreAsync()
        {
            var stores = await storeService.GetAllStoresAsync();
            var host = httpContextAccessor.HttpContext?.Request.Host.Value;
            return stores.FirstOrDefault(s => host is not null && s.Url is not null && s.Url.Contains(host, StringComparison.OrdinalIgnoreCase))
                ?? stores.FirstOrDefault();
        }

        public async Task<int> GetActiveStoreScopeConfigurationAsync()
        {
            var stores = await storeService.GetAllStoresAsync();
            var request = httpContextAccessor.HttpContext?.Request;
            string text = request?.Query["storeScope"];
            if (string.IsNullOrEmpty(text) && request?.HasFormContentType == true)
                text = request.Form["storeScope"];
            return stores.Count > 1 && int.TryParse(text, out var id) && stores.Any(s => s.Id == id) ? id : 0;
        }
    }
}

namespace Nop.Web.Framework
{
    using Nop.Core.Domain.Directory;

    /// <summary>The first customer is the current one; the working language and currency are the first stored.</summary>
    public class WebWorkContext(IRepository<Customer> customerRepository, IRepository<Language> languageRepository,
        IRepository<Currency> currencyRepository) : IWorkContext
    {
        public Task<Customer> GetCurrentCustomerAsync() => Task.FromResult(customerRepository.Table.OrderBy(c => c.Id).FirstOrDefault());

        public Task<Language> GetWorkingLanguageAsync() => Task.FromResult(languageRepository.Table.OrderBy(l => l.Id).FirstOrDefault());

        public Task<Currency> GetWorkingCurrencyAsync() => Task.FromResult(currencyRepository.Table.OrderBy(c => c.Id).FirstOrDefault());
    }
}
