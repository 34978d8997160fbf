// Stand-in for nopCommerce's Nop.Data.Migrations: the dated migration attribute and the migration
// manager that runs a plug-in's migrations through FluentMigrator against the SQLite database, and
// builds a table from an entity's properties and its NopEntityBuilder.
using System.Globalization;
using System.Reflection;
using FluentMigrator;
using FluentMigrator.Builders.Create.Table;
using FluentMigrator.Runner;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core;
using Nop.Data.Mapping;
using Nop.Data.Mapping.Builders;

namespace Nop.Data.Migrations;

/// <summary>
/// Only IMigrationManager can be injected into a migration run by this manager, because every other
/// service resolves to null. nopCommerce creates migrations from its full service container, so a
/// migration that asks for other services, such as ISettingService, works there.
/// </summary>
public class NopMigrationAttribute(string dateTime, string description)
    : MigrationAttribute(DateTime.ParseExact(dateTime, "yyyy/MM/dd HH:mm:ss:fffffff", CultureInfo.InvariantCulture).Ticks, description);

public interface IMigrationManager
{
    void ApplyUpMigrations(Assembly assembly);
    void ApplyDownMigrations(Assembly assembly);
    void BuildTable<TEntity>(CreateTableExpressionBuilder create) where TEntity : BaseEntity;
    void CreateTablesIfMissing(params Type[] entityTypes);
}

public class MigrationManager(DataSettings dataSettings) : IMigrationManager
{
    public void ApplyUpMigrations(Assembly assembly) => Run(assembly, (runner, migration) => runner.Up(migration), false);

    public void ApplyDownMigrations(Assembly assembly) => Run(assembly, (runner, migration) => runner.Down(migration), true);

    public void BuildTable<TEntity>(CreateTableExpressionBuilder create) where TEntity : BaseEntity => BuildTable(typeof(TEntity), create);

    public void CreateTablesIfMissing(params Type[] entityTypes) =>
        Execute(runner => runner.Up(new EntityTablesMigration(this, entityTypes)));

    private void BuildTable(Type entityType, CreateTableExpressionBuilder create)
    {
        create.WithColumn(nameof(BaseEntity.Id)).AsInt32().PrimaryKey().Identity();
        var builderType = entityType.Assembly.GetTypes().FirstOrDefault(t => !t.IsAbstract
            && t.BaseType == typeof(NopEntityBuilder<>).MakeGenericType(entityType));
        if (builderType is not null)
        {
            var builder = Activator.CreateInstance(builderType);
            builderType.GetMethod(nameof(NopEntityBuilder<BaseEntity>.MapEntity)).Invoke(builder, [create]);
        }

        var declared = create.Expression.Columns.Select(c => c.Name).ToHashSet(StringComparer.OrdinalIgnoreCase);
        foreach (var property in EntityColumns.MappedProperties(entityType))
        {
            if (declared.Contains(property.Name))
                continue;
            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            var column = create.WithColumn(property.Name);
            var typed = type == typeof(string) ? column.AsString(int.MaxValue)
                : type == typeof(bool) ? column.AsBoolean()
                : type == typeof(decimal) ? column.AsDecimal(18, 4)
                : type == typeof(DateTime) ? column.AsDateTime2()
                : type == typeof(byte[]) ? column.AsBinary(int.MaxValue)
                : type == typeof(long) ? column.AsInt64()
                : type == typeof(double) ? column.AsDouble()
                : column.AsInt32();
            if (type == typeof(string) || type == typeof(byte[]) || Nullable.GetUnderlyingType(property.PropertyType) is not null)
                typed.Nullable();
            else
                typed.NotNullable();
        }
    }

    private void Run(Assembly assembly, Action<IMigrationRunner, IMigration> apply, bool down)
    {
        var migrations = assembly.GetTypes()
            .Where(t => typeof(IMigration).IsAssignableFrom(t) && !t.IsAbstract && t.GetCustomAttribute<NopMigrationAttribute>() is not null)
            .OrderBy(t => t.GetCustomAttribute<NopMigrationAttribute>().Version)
            .ToList();
        if (down)
            migrations.Reverse();
        Execute(runner =>
        {
            foreach (var type in migrations)
                apply(runner, (IMigration)ActivatorUtilities.CreateInstance(new MigrationServices(this), type));
        });
    }

    private void Execute(Action<IMigrationRunner> action)
    {
        using var provider = new ServiceCollection()
            .AddFluentMigratorCore()
            .ConfigureRunner(rb => rb.AddSQLite().WithGlobalConnectionString(dataSettings.ConnectionString))
            .BuildServiceProvider(false);
        using var scope = provider.CreateScope();
        action(scope.ServiceProvider.GetRequiredService<IMigrationRunner>());
    }

    private sealed class MigrationServices(IMigrationManager migrationManager) : IServiceProvider
    {
        public object GetService(Type serviceType) => serviceType == typeof(IMigrationManager) ? migrationManager : null;
    }

    /// <summary>Creates the tables of host entities that are not there yet.</summary>
    private sealed class EntityTablesMigration(MigrationManager manager, Type[] entityTypes) : Migration
    {
        public override void Up()
        {
            foreach (var type in entityTypes)
            {
                var name = NameCompatibilityManager.GetTableName(type);
                if (!Schema.Table(name).Exists())
                    manager.BuildTable(type, (CreateTableExpressionBuilder)Create.Table(name));
            }
        }

        public override void Down()
        {
        }
    }
}
