/*
 * Maps the ProductPageRibbon entity to its database table through a FluentMigrator table builder.
 */
using FluentMigrator.Builders.Create.Table;
using Nop.Data;
using Nop.Data.Extensions;
using Nop.Data.Mapping.Builders;
using ObneRia.Nop.Plugins.ProductRibbons.Domain;
using System.Data;

namespace ObneRia.Nop.Plugins.ProductRibbons.Data.Mapping.Builders
{
    public class ProductPageRibbonBuilder : NopEntityBuilder<ProductPageRibbon>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // ProductRibbonId references ProductRibbon with cascade delete, so deleting a ribbon
            // removes its product-page rows. PictureId and every text and style column accept
            // null, and the string columns use int.MaxValue as their length. Enabled is the only
            // column here that does not allow null.
            table
                .WithColumn(nameof(ProductPageRibbon.ProductRibbonId)).AsInt32().ForeignKey<ProductRibbon>(onDelete: Rule.Cascade)
                .WithColumn(nameof(ProductPageRibbon.PictureId)).AsInt32().Nullable()
                .WithColumn(nameof(ProductPageRibbon.Enabled)).AsBoolean()
                .WithColumn(nameof(ProductPageRibbon.Text)).AsString(int.MaxValue).Nullable()
                .WithColumn(nameof(ProductPageRibbon.Position)).AsString(int.MaxValue).Nullable()
                .WithColumn(nameof(ProductPageRibbon.TextStyle)).AsString(int.MaxValue).Nullable()
                .WithColumn(nameof(ProductPageRibbon.ImageStyle)).AsString(int.MaxValue).Nullable()
                .WithColumn(nameof(ProductPageRibbon.ContainerStyle)).AsString(int.MaxValue).Nullable();
        }
    }
}
