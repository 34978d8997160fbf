/*
 * Builds the plugin's schema. Up creates or updates the four tables, and Down drops them. Up
 * handles RibbonPicture and ProductRibbon first because the two page-ribbon tables hold foreign
 * keys to both of them. Each page-ribbon table gets one key to ProductRibbon and one to
 * RibbonPicture, and each key lists the earlier constraint names it may exist under. The helpers
 * come from the framework's BasenorveRiaSchemaMigration base class.
 */
namespace ObneRia.Nop.Plugins.ProductRibbons.Data.Migrations
{
    using global::Nop.Data.Migrations;
    using ObneRia.Nop.Framework.Migrations;
    using ObneRia.Nop.Plugins.ProductRibbons.Domain;
    using ObneRia.Nop.Plugins.ProductRibbons.Infrastructure.Constants;

    [NopMigration("2020/03/27 09:00:00:0000019", "Product ribbons base schema")]
    public class SchemaMigration : BasenorveRiaSchemaMigration
    {
        public SchemaMigration(IMigrationManager migrationManager)
            : base(migrationManager)
        {
        }

        /// <summary>
        /// The order matters: referenced tables come before the tables whose keys point at them.
        /// Reversing it would leave the page-ribbon keys with no target table when they are
        /// applied.
        /// </summary>
        public override void Up()
        {
            this.CreateOrUpdateTableIfExist<RibbonPicture>(Plugin.RibbonPictureTableName);
            this.CreateOrUpdateTableIfExist<ProductRibbon>(Plugin.ProductRibbonTableName);

            // Product-page ribbons get two keys: ProductRibbonId to ProductRibbon.Id, and
            // PictureId to RibbonPicture.Id. The picture key is marked CreateNew = false. Both
            // keys list the older constraint names, which the base helper receives alongside the
            // current definition.
            this.CreateOrUpdateTableIfExist<ProductPageRibbon>(
                Plugin.ProductPageRibbonTableName,
                new ForeignKeyInfo
                {
                    FromTable = Plugin.ProductPageRibbonTableName,
                    ForeignColumn = nameof(ProductPageRibbon.ProductRibbonId),
                    ToTable = Plugin.ProductRibbonTableName,
                    PrimaryColumn = nameof(ProductRibbon.Id),
                    OldForeignKeyNames = new[]{ "ProductPageRibbon_ProductRibbon", "FK_SS_PR_ProductPageRibbon_SS_PR_ProductRibbon_ProductRibbonId" }
                },
                new ForeignKeyInfo
                {
                    FromTable = Plugin.ProductPageRibbonTableName,
                    ForeignColumn = nameof(ProductPageRibbon.PictureId),
                    ToTable = Plugin.RibbonPictureTableName,
                    PrimaryColumn = nameof(RibbonPicture.Id),
                    CreateNew = false,
                    OldForeignKeyNames = new[]{ "ProductPageRibbon_RibbonPicture", "FK_SS_PR_ProductPageRibbon_SS_PR_RibbonPicture_PictureId" }
                });

            // Same two keys as the product-page table, built from the category-page table and
            // column names, also with CreateNew = false on the picture key.
            this.CreateOrUpdateTableIfExist<CategoryPageRibbon>(
                Plugin.CategoryPageRibbonTableName,
                new ForeignKeyInfo
                {
                    FromTable = Plugin.CategoryPageRibbonTableName,
                    ForeignColumn = nameof(CategoryPageRibbon.ProductRibbonId),
                    ToTable = Plugin.ProductRibbonTableName,
                    PrimaryColumn = nameof(ProductRibbon.Id),
                    OldForeignKeyNames = new[]{ "CategoryPageRibbon_ProductRibbon", "FK_SS_PR_CategoryPageRibbon_SS_PR_ProductRibbon_ProductRibbonId" }
                },
                new ForeignKeyInfo
                {
                    FromTable = Plugin.CategoryPageRibbonTableName,
                    ForeignColumn = nameof(CategoryPageRibbon.PictureId),
                    ToTable = Plugin.RibbonPictureTableName,
                    PrimaryColumn = nameof(RibbonPicture.Id),
                    CreateNew = false,
                    OldForeignKeyNames = new[]{ "CategoryPageRibbon_RibbonPicture", "FK_SS_PR_CategoryPageRibbon_SS_PR_RibbonPicture_PictureId" }
                });
        }
        /// <summary>
        /// Tables are dropped children first, which is the reverse of Up. The page-ribbon tables,
        /// which hold foreign keys, go before ProductRibbon and RibbonPicture, which they
        /// reference.
        /// </summary>
        public override void Down()
        {
            DeleteTablesIfExist(
                Plugin.CategoryPageRibbonTableName,
                Plugin.ProductPageRibbonTableName,
                Plugin.ProductRibbonTableName,
                Plugin.RibbonPictureTableName);
        }
    }
}
