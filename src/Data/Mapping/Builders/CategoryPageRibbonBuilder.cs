/*
 * Defines the database columns for category-page ribbons when the plugin's tables are created
 * through Nop's entity builder mechanism. MapEntity chains one column definition per ribbon
 * property onto the create-table expression, so the column set here has to stay in step with the
 * properties of BasePageRibbon.
 */
namespace ObneRia.Nop.Plugins.ProductRibbons.Data.Mapping.Builders
{
    using FluentMigrator.Builders.Create.Table;
    using global::Nop.Data.Extensions;
    using global::Nop.Data.Mapping.Builders;
    using ObneRia.Nop.Plugins.ProductRibbons.Domain;
    using static global::Nop.Data.Mapping.NameCompatibilityManager;

    /// <summary>
    /// Column layout for CategoryPageRibbon, picked up by the data layer because it derives from
    /// NopEntityBuilder for that entity.
    /// </summary>
    public class CategoryPageRibbonBuilder : NopEntityBuilder<CategoryPageRibbon>
    {
        #region Methods

        /// <summary>
        /// Apply entity configuration
        /// </summary>
        /// <param name="table">Create table expression builder</param>
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // ProductRibbonId is the only required column and gets a foreign key to ProductRibbon.
            // PictureId is nullable, so a ribbon can carry no image. The string columns are sized
            // int.MaxValue, which leaves text and style values unbounded.
            table
                .WithColumn(nameof(CategoryPageRibbon.ProductRibbonId)).AsInt32().ForeignKey<ProductRibbon>()
                .WithColumn(nameof(CategoryPageRibbon.PictureId)).AsInt32().Nullable()
                .WithColumn(nameof(CategoryPageRibbon.Enabled)).AsBoolean()
                .WithColumn(nameof(CategoryPageRibbon.Text)).AsString(int.MaxValue).Nullable()
                .WithColumn(nameof(CategoryPageRibbon.Position)).AsString(int.MaxValue).Nullable()
                .WithColumn(nameof(CategoryPageRibbon.TextStyle)).AsString(int.MaxValue).Nullable()
                .WithColumn(nameof(CategoryPageRibbon.ImageStyle)).AsString(int.MaxValue).Nullable()
                .WithColumn(nameof(CategoryPageRibbon.ContainerStyle)).AsString(int.MaxValue).Nullable();
        }

        #endregion
    }
}
