// Stand-in for nopCommerce's Nop.Data: the repository over a SQLite database file, the table-name
// compatibility lookup and the entity builder base that the plug-in's table builders extend.
using System.Data;
using System.Globalization;
using System.Reflection;
using FluentMigrator.Builders.Create.Table;
using Microsoft.Data.Sqlite;
using Nop.Core;
using Nop.Data.Mapping;

namespace Nop.Data
{
    public interface IRepository<TEntity> where TEntity : BaseEntity
    {
        IQueryable<TEntity> Table { get; }
        Task<TEntity> GetByIdAsync(int? id);
        Task InsertAsync(TEntity entity);
        Task UpdateAsync(TEntity entity);
        Task DeleteAsync(TEntity entity);
    }

    /// <summary>Where the database lives.</summary>
    public class DataSettings(string connectionString)
    {
        public string ConnectionString { get; } = connectionString;

        public SqliteConnection OpenConnection()
        {
            var connection = new SqliteConnection(ConnectionString);
            connection.Open();
            return connection;
        }
    }

    public static class EntityColumns
    {
        /// <summary>The public read/write properties of a type that a column can hold.</summary>
        public static IEnumerable<PropertyInfo> MappedProperties(Type type) =>
            type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && IsColumnType(p.PropertyType));

        private static bool IsColumnType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(byte[]);
        }
    }

    /// <summary>Stores each mapped property of an entity in a column of the same name.</summary>
    public class EntityRepository<TEntity>(DataSettings dataSettings) : IRepository<TEntity> where TEntity : BaseEntity, new()
    {
        private static readonly PropertyInfo[] Columns = EntityColumns.MappedProperties(typeof(TEntity))
            .Where(p => p.Name != nameof(BaseEntity.Id)).ToArray();

        private static string TableName => NameCompatibilityManager.GetTableName(typeof(TEntity));

        /// <summary>
        /// Each access reads the whole table into memory, so Where and the other operators run in
        /// process; nopCommerce's Table is a LinqToDB query that runs in the database.
        /// </summary>
        public IQueryable<TEntity> Table => Query(string.Empty, null).AsQueryable();

        public Task<TEntity> GetByIdAsync(int? id) =>
            Task.FromResult(id is null or 0 ? null : Query("WHERE \"Id\" = @Id", id).FirstOrDefault());

        /// <summary>
        /// No entity event is published on insert, update or delete here, whereas nopCommerce's
        /// repository publishes them by default, so callers must publish them themselves.
        /// </summary>
        public Task InsertAsync(TEntity entity)
        {
            ArgumentNullException.ThrowIfNull(entity);
            var names = string.Join(", ", Columns.Select(p => $"\"{p.Name}\""));
            var values = string.Join(", ", Columns.Select(p => "@" + p.Name));
            using var connection = dataSettings.OpenConnection();
            using var command = Command(connection, $"INSERT INTO \"{TableName}\" ({names}) VALUES ({values}); SELECT last_insert_rowid();", entity);
            entity.Id = Convert.ToInt32(command.ExecuteScalar(), CultureInfo.InvariantCulture);
            return Task.CompletedTask;
        }

        public Task UpdateAsync(TEntity entity)
        {
            ArgumentNullException.ThrowIfNull(entity);
            var sets = string.Join(", ", Columns.Select(p => $"\"{p.Name}\" = @{p.Name}"));
            using var connection = dataSettings.OpenConnection();
            using var command = Command(connection, $"UPDATE \"{TableName}\" SET {sets} WHERE \"Id\" = @Id", entity);
            command.ExecuteNonQuery();
            return Task.CompletedTask;
        }

        public Task DeleteAsync(TEntity entity)
        {
            ArgumentNullException.ThrowIfNull(entity);
            using var connection = dataSettings.OpenConnection();
            using var command = connection.CreateCommand();
            command.CommandText = $"DELETE FROM \"{TableName}\" WHERE \"Id\" = @Id";
            command.Parameters.AddWithValue("@Id", entity.Id);
            command.ExecuteNonQuery();
            return Task.CompletedTask;
        }

        private List<TEntity> Query(string where, int? id)
        {
            using var connection = dataSettings.OpenConnection();
            using var command = connection.CreateCommand();
            command.CommandText = $"SELECT * FROM \"{TableName}\" {where}";
            if (id is not null)
                command.Parameters.AddWithValue("@Id", id.Value);
            using var reader = command.ExecuteReader();
            var rows = new List<TEntity>();
            while (reader.Read())
            {
                var entity = new TEntity { Id = reader.GetInt32(reader.GetOrdinal("Id")) };
                foreach (var property in Columns)
                {
                    var value = reader.GetValue(reader.GetOrdinal(property.Name));
                    property.SetValue(entity, FromColumn(value, property.PropertyType));
                }
                rows.Add(entity);
            }
            return rows;
        }

        private static SqliteCommand Command(SqliteConnection connection, string sql, TEntity entity)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            command.Parameters.AddWithValue("@Id", entity.Id);
            foreach (var property in Columns)
                command.Parameters.AddWithValue("@" + property.Name, ToColumn(property.GetValue(entity)));
            return command;
        }

        private static object ToColumn(object value) => value switch
        {
            null => DBNull.Value,
            Enum e => Convert.ToInt32(e, CultureInfo.InvariantCulture),
            DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture),
            _ => value
        };

        private static object FromColumn(object value, Type type)
        {
            if (value is DBNull)
                return null;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsEnum)
                return Enum.ToObject(target, Convert.ToInt32(value, CultureInfo.InvariantCulture));
            if (target == typeof(DateTime))
                return DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            if (target == typeof(byte[]))
                return value;
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}

namespace Nop.Data.Mapping
{
    public interface INameCompatibility
    {
        Dictionary<Type, string> TableNames { get; }
        /// <summary>
        /// Column names given here are never read in this stub; nopCommerce's name compatibility
        /// manager also renames columns through them.
        /// </summary>
        Dictionary<(Type, string), string> ColumnName { get; }
    }

    /// <summary>Table names: those given by any INameCompatibility in the loaded assemblies, else the type name.</summary>
    public static class NameCompatibilityManager
    {
        public static string GetTableName(Type type)
        {
            foreach (var compatibility in Compatibilities.Value)
                if (compatibility.TableNames.TryGetValue(type, out var name))
                    return name;
            return type.Name;
        }

        private static readonly Lazy<List<INameCompatibility>> Compatibilities = new(() =>
            AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t is not null); } })
                .Where(t => typeof(INameCompatibility).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract)
                .Select(t => (INameCompatibility)Activator.CreateInstance(t))
                .ToList());
    }
}

namespace Nop.Data.Mapping.Builders
{
    /// <summary>Declares the columns of an entity's table; the rest are added from its properties.</summary>
    public abstract class NopEntityBuilder<TEntity> where TEntity : BaseEntity
    {
        public abstract void MapEntity(CreateTableExpressionBuilder table);
    }
}

namespace Nop.Data.Extensions
{
    using FluentMigrator.Builders.Create.Table;

    public static class FluentMigratorExtensions
    {
        public static ICreateTableColumnOptionOrForeignKeyCascadeOrWithColumnSyntax ForeignKey<TPrimary>(
            this ICreateTableColumnOptionOrWithColumnSyntax column, string primaryTableName = null,
            string primaryColumnName = null, Rule onDelete = Rule.Cascade) where TPrimary : BaseEntity =>
            column.ForeignKey(primaryTableName ?? NameCompatibilityManager.GetTableName(typeof(TPrimary)),
                primaryColumnName ?? nameof(BaseEntity.Id)).OnDelete(onDelete);
    }
}
