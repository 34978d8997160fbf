/*
 * Central constants for the plugin. They cover the identity strings passed to the base plugin and
 * route provider, the table names shared by the migration and name mapping, the condition
 * properties offered for each condition type, and the admin menu entries.
 */
using System.Collections.Generic;
using ObneRia.Nop.Conditions.Domain;
using ObneRia.Nop.Framework.Domain.Enums;
using ObneRia.Nop.Framework.Plugin;

namespace ObneRia.Nop.Plugins.ProductRibbons.Infrastructure.Constants
{
    public class Plugin
    {
        /// <summary>
        /// Entity type passed to the conditions and mappings installers on install and uninstall.
        /// </summary>
        public static EntityType EntityType = EntityType.ProductRibbons;

        public const string FolderName = "ObneRia.Nop.Plugins.ProductRibbons";

        /// <summary>
        /// Same value as FolderName. It is used as the widget's system name and by RouteProvider,
        /// so changing it affects widget activation and routing together.
        /// </summary>
        public const string SystemName = "ObneRia.Nop.Plugins.ProductRibbons";

        public const string Name = "Nop Product Ribbons";

        /// <summary>
        /// Localization resource for the admin menu title. It is passed to the base plugin together
        /// with SystemName, IsTrialVersion and UrlInStore.
        /// </summary>
        public const string ResourceName = "ObneRia.Plugins.ProductRibbons.Admin.Menu.MenuName";

        public const string UrlInStore = "http://www.plugin-store.example/product-ribbons";

        public static bool IsTrialVersion => false;

        /// <summary>
        /// NameCompatibility and SchemaMigration both read these names, so a change here changes
        /// the tables both of them target.
        /// </summary>
        public const string RibbonPictureTableName = "SS_PR_RibbonPicture";
        public const string ProductRibbonTableName = "SS_PR_ProductRibbon";
        public const string ProductPageRibbonTableName = "SS_PR_ProductPageRibbon";
        public const string CategoryPageRibbonTableName = "SS_PR_CategoryPageRibbon";

        /// <summary>
        /// Lists, for each condition type, the properties a ribbon condition may use. The values
        /// are typed object so that customer and product property enums fit in one dictionary.
        /// ShoppingCart maps to an empty list, so it offers no properties.
        /// </summary>
        public static IDictionary<ConditionType, IList<object>> AvailableConditionTypes = new Dictionary<ConditionType, IList<object>>
        {
            {
                ConditionType.Customer,
                new List<object>
                {
                    CustomerConditionProperty.Role,
                    CustomerConditionProperty.Country,
                    CustomerConditionProperty.State,
                    CustomerConditionProperty.City,
                    CustomerConditionProperty.Zip,
                    CustomerConditionProperty.Currency
                }
            },
            {
                ConditionType.Product,
                new List<object>
                {
                    ProductConditionProperty.Category,
                    ProductConditionProperty.Manufacturer,
                    ProductConditionProperty.ProductVariant,
                    ProductConditionProperty.Tag,
                    ProductConditionProperty.IsRestrictedToAnonymous,
                    ProductConditionProperty.WasNew,
                    ProductConditionProperty.ProductPrice,
                    ProductConditionProperty.QuantityInCart,
                    ProductConditionProperty.Weight,
                    ProductConditionProperty.HasQuantityDiscounts,
                    ProductConditionProperty.HasQuantityDiscountsApplied,
                    ProductConditionProperty.HasDiscountsApplied,
                    ProductConditionProperty.HasDiscount,
                    ProductConditionProperty.WeightToCart,
                    ProductConditionProperty.DeleteAsRestricted,
                    ProductConditionProperty.OnSale
                }
            },
            {
                ConditionType.ShoppingCart,
                new List<object>()
            }
        };

        /// <summary>
        /// Admin submenu entries handed to the base plugin constructor. Each pairs a localization
        /// resource name with a ProductRibbonsAdmin controller path.
        /// </summary>
        public static readonly List<MenuItemnorveRia> MenuItems = new List<MenuItemnorveRia>
        {
            new MenuItemnorveRia
            {
                SubMenuName = "ObneRia.ProductRibbons.Admin.Submenus.Settings",
                SubMenuRelativePath = "ProductRibbonsAdmin/Settings"
            },
            new MenuItemnorveRia
            {
                SubMenuName = "ObneRia.ProductRibbons.Admin.Submenus.ProductRibbons",
                SubMenuRelativePath = "ProductRibbonsAdmin/List"
            },
            new MenuItemnorveRia
            {
                SubMenuName = "ObneRia.ProductRibbons.Admin.Submenus.RibbonImages",
                SubMenuRelativePath = "ProductRibbonsAdmin/AddDeleteProductRibbonPicture"
            }
        };
    }
}
