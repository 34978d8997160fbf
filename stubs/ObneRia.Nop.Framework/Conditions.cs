// Stand-in for the maker's ObneRia.Nop.Conditions, ObneRia.Nop.Mappings and ObneRia.Nop.Scheduling
// libraries: conditions stored per entity and checked against a customer and a product, their
// installer, the entity mapping installer, the product price figures used by ribbon tokens and the
// store clock.
using System.Globalization;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Data;
using Nop.Data.Migrations;
using Nop.Services.Catalog;
using Nop.Services.Customers;
using Nop.Services.Helpers;
using ObneRia.Nop.Conditions.Domain;
using ObneRia.Nop.Conditions.Domain.FakeEntity;
using ObneRia.Nop.Conditions.Services;
using ObneRia.Nop.Framework.Domain.Enums;

namespace ObneRia.Nop.Conditions.Domain
{
    public enum ConditionType
    {
        Customer = 0,
        Product = 10,
        ShoppingCart = 20
    }

    public enum CustomerConditionProperty
    {
        Role = 0, Country = 10, State = 20, City = 30, Zip = 40, Currency = 50
    }

    public enum ProductConditionProperty
    {
        Category = 0, Manufacturer = 10, ProductVariant = 20, Tag = 30, IsRestrictedToAnonymous = 40, WasNew = 50,
        ProductPrice = 60, QuantityInCart = 70, Weight = 80, HasQuantityDiscounts = 90, HasQuantityDiscountsApplied = 100,
        HasDiscountsApplied = 110, HasDiscount = 120, WeightToCart = 130, DeleteAsRestricted = 140, OnSale = 150
    }

    public enum OperatorType
    {
        EqualTo = 0, NotEqualTo = 10, GreaterThan = 20, LessThan = 30
    }

    /// <summary>The conditions of one entity: it passes when it is inactive or when all its statements hold.</summary>
    public class Condition : BaseEntity
    {
        public EntityType EntityType { get; set; }
        public int EntityId { get; set; }
        public bool Active { get; set; }
    }

    public class ConditionStatement : BaseEntity
    {
        public int ConditionId { get; set; }
        public ConditionType ConditionType { get; set; }
        public int ConditionProperty { get; set; }
        public OperatorType OperatorType { get; set; }
        public string Value { get; set; }
    }

    /// <summary>An entity type whose conditions (or mappings) are installed.</summary>
    public class InstalledEntityType : BaseEntity
    {
        public EntityType EntityType { get; set; }
        public string Feature { get; set; }
    }
}

namespace ObneRia.Nop.Conditions.Domain.FakeEntity
{
    /// <summary>Carries a product into the checker as the product-specific entity.</summary>
    public class ProductSpecification(Product product) : BaseEntity
    {
        public Product Product { get; } = product;
    }
}

namespace ObneRia.Nop.Conditions.Services
{
    public interface IConditionService
    {
        Task<Condition> GetConditionByEntityTypeAndEntityIdAsync(EntityType entityType, int entityId, bool createIfMissing);
    }

    public class ConditionService(IRepository<Condition> conditionRepository) : IConditionService
    {
        public async Task<Condition> GetConditionByEntityTypeAndEntityIdAsync(EntityType entityType, int entityId, bool createIfMissing)
        {
            var condition = conditionRepository.Table.FirstOrDefault(c => c.EntityType == entityType && c.EntityId == entityId);
            if (condition is null && createIfMissing)
            {
                condition = new Condition { EntityType = entityType, EntityId = entityId, Active = true };
                await conditionRepository.InsertAsync(condition);
            }
            return condition;
        }
    }

    public interface IConditionsInstallerService
    {
        Task InstallConditionsForEntityAsync(EntityType entityType);
        Task UnInstallConditionsForEntityAsync(EntityType entityType);
    }

    /// <summary>Creates the condition tables and records the entity type; uninstall removes its conditions and the record.</summary>
    public class ConditionsInstallerService(IMigrationManager migrationManager, IRepository<InstalledEntityType> installedRepository,
        IRepository<Condition> conditionRepository, IRepository<ConditionStatement> statementRepository) : IConditionsInstallerService
    {
        public async Task InstallConditionsForEntityAsync(EntityType entityType)
        {
            migrationManager.CreateTablesIfMissing(typeof(InstalledEntityType), typeof(Condition), typeof(ConditionStatement));
            if (!installedRepository.Table.Any(i => i.EntityType == entityType && i.Feature == "Conditions"))
                await installedRepository.InsertAsync(new InstalledEntityType { EntityType = entityType, Feature = "Conditions" });
        }

        public async Task UnInstallConditionsForEntityAsync(EntityType entityType)
        {
            foreach (var condition in conditionRepository.Table.Where(c => c.EntityType == entityType).ToList())
            {
                foreach (var statement in statementRepository.Table.Where(s => s.ConditionId == condition.Id).ToList())
                    await statementRepository.DeleteAsync(statement);
                await conditionRepository.DeleteAsync(condition);
            }
            foreach (var installed in installedRepository.Table.Where(i => i.EntityType == entityType && i.Feature == "Conditions").ToList())
                await installedRepository.DeleteAsync(installed);
        }
    }

    public interface IProductPriceService
    {
        Task<int> GetProductQuantityAsync(Product product);
        Task<decimal> GetMaxDiscountValueAsync(Product product);
        Task<decimal> GetMaxDiscountPercentageAsync(Product product);
        Task<decimal> GetOldPriceNewPriceDifferenceValueAsync(Product product);
        Task<decimal> GetOldPriceNewPriceDifferencePercentageAsync(Product product);
    }

    /// <summary>Price figures of a product: stock, the best quantity discount from its tier prices, and old price against price.</summary>
    public class ProductPriceService(IRepository<TierPrice> tierPriceRepository) : IProductPriceService
    {
        public Task<int> GetProductQuantityAsync(Product product) => Task.FromResult(product.StockQuantity);

        public Task<decimal> GetMaxDiscountValueAsync(Product product)
        {
            var now = DateTime.UtcNow;
            var lowest = tierPriceRepository.Table
                .Where(tp => tp.ProductId == product.Id && (tp.StartDateTimeUtc == null || tp.StartDateTimeUtc <= now)
                    && (tp.EndDateTimeUtc == null || tp.EndDateTimeUtc >= now))
                .Select(tp => (decimal?)tp.Price).Min();
            return Task.FromResult(lowest is null || lowest >= product.Price ? 0m : product.Price - lowest.Value);
        }

        public async Task<decimal> GetMaxDiscountPercentageAsync(Product product) =>
            product.Price <= 0 ? 0 : await GetMaxDiscountValueAsync(product) * 100 / product.Price;

        public Task<decimal> GetOldPriceNewPriceDifferenceValueAsync(Product product) =>
            Task.FromResult(product.OldPrice > product.Price ? product.OldPrice - product.Price : 0m);

        public async Task<decimal> GetOldPriceNewPriceDifferencePercentageAsync(Product product) =>
            product.OldPrice <= 0 ? 0 : await GetOldPriceNewPriceDifferenceValueAsync(product) * 100 / product.OldPrice;
    }
}

namespace ObneRia.Nop.Conditions.Helpers
{
    public interface IConditionChecker
    {
        Task<bool> CheckAsync(Condition condition, IList<BaseEntity> entities);
    }

    /// <summary>Checks each statement of a condition against the customer and product in the list.</summary>
    public class ConditionChecker(IRepository<ConditionStatement> statementRepository, IRepository<ProductCategory> productCategoryRepository,
        ICustomerService customerService, IProductPriceService productPriceService) : IConditionChecker
    {
        public async Task<bool> CheckAsync(Condition condition, IList<BaseEntity> entities)
        {
            if (!condition.Active)
                return true;
            var customer = entities.OfType<Customer>().FirstOrDefault();
            var product = entities.OfType<ProductSpecification>().FirstOrDefault()?.Product ?? entities.OfType<Product>().FirstOrDefault();
            foreach (var statement in statementRepository.Table.Where(s => s.ConditionId == condition.Id).ToList())
            {
                var values = await ValuesAsync(statement, customer, product);
                if (values is null || !Compare(values, statement.OperatorType, statement.Value))
                    return false;
            }
            return true;
        }

        private async Task<decimal[]> ValuesAsync(ConditionStatement statement, Customer customer, Product product)
        {
            switch (statement.ConditionType)
            {
                case ConditionType.Customer when customer is not null && statement.ConditionProperty == (int)CustomerConditionProperty.Role:
                    return (await customerService.GetCustomerRoleIdsAsync(customer)).Select(id => (decimal)id).ToArray();
                case ConditionType.Product when product is not null:
                    return (ProductConditionProperty)statement.ConditionProperty switch
                    {
                        ProductConditionProperty.Category => productCategoryRepository.Table.Where(pc => pc.ProductId == product.Id).Select(pc => (decimal)pc.CategoryId).ToArray(),
                        ProductConditionProperty.ProductVariant => [product.Id],
                        ProductConditionProperty.ProductPrice => [product.Price],
                        ProductConditionProperty.Weight => [product.Weight],
                        ProductConditionProperty.OnSale => [product.OldPrice > product.Price ? 1 : 0],
                        ProductConditionProperty.HasDiscount => [await productPriceService.GetMaxDiscountValueAsync(product) > 0 ? 1 : 0],
                        _ => null
                    };
                default:
                    return null;
            }
        }

        private static bool Compare(decimal[] values, OperatorType operatorType, string text)
        {
            var value = bool.TryParse(text, out var flag) ? (flag ? 1 : 0) : decimal.Parse(text, CultureInfo.InvariantCulture);
            return operatorType switch
            {
                OperatorType.EqualTo => values.Contains(value),
                OperatorType.NotEqualTo => !values.Contains(value),
                OperatorType.GreaterThan => values.Any(v => v > value),
                _ => values.Any(v => v < value)
            };
        }
    }
}

namespace ObneRia.Nop.Mappings.Services
{
    public interface IMappingInstallerService
    {
        Task InstallMappingsForEntityAsync(EntityType entityType);
        Task UnInstallMappingsForEntityAsync(EntityType entityType);
    }

    /// <summary>Records that an entity type's mappings are installed, and removes the record.</summary>
    public class MappingInstallerService(IMigrationManager migrationManager, IRepository<InstalledEntityType> installedRepository) : IMappingInstallerService
    {
        public async Task InstallMappingsForEntityAsync(EntityType entityType)
        {
            migrationManager.CreateTablesIfMissing(typeof(InstalledEntityType));
            if (!installedRepository.Table.Any(i => i.EntityType == entityType && i.Feature == "Mappings"))
                await installedRepository.InsertAsync(new InstalledEntityType { EntityType = entityType, Feature = "Mappings" });
        }

        public async Task UnInstallMappingsForEntityAsync(EntityType entityType)
        {
            foreach (var installed in installedRepository.Table.Where(i => i.EntityType == entityType && i.Feature == "Mappings").ToList())
                await installedRepository.DeleteAsync(installed);
        }
    }
}

namespace ObneRia.Nop.Scheduling.Helpers
{
    public interface ICurrentStoreDateTimeHelper
    {
        DateTime CurrentStoreTimeNow();
    }

    public class CurrentStoreDateTimeHelper(IDateTimeHelper dateTimeHelper) : ICurrentStoreDateTimeHelper
    {
        public DateTime CurrentStoreTimeNow() => TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, dateTimeHelper.DefaultStoreTimeZone);
    }
}
