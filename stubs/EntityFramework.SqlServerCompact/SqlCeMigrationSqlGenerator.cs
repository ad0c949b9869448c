// Part of the SQL Server Compact stand-in: the SQL of the migration operations, for SQLite.
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Sql;
using System.Data.SqlServerCe;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Data.Entity.SqlServerCompact
{
    /// <summary>
    /// Writes SQLite statements rather than the SQL Server Compact SQL of the real EF generator,
    /// and the manifest token is ignored. Foreign keys of tables created in the same batch go
    /// inside CREATE TABLE, where the real generator adds them with ALTER TABLE. A foreign key on
    /// an existing table, and every other operation not handled below, such as dropping or renaming
    /// a table, throws NotSupportedException, while the real generator handles those operations.
    /// </summary>
    public sealed class SqlCeMigrationSqlGenerator : MigrationSqlGenerator
    {
        public override IEnumerable<MigrationStatement> Generate(IEnumerable<MigrationOperation> migrationOperations, string providerManifestToken)
        {
            var operations = migrationOperations.ToList();
            var createdTables = operations.OfType<CreateTableOperation>().Select(t => t.Name).ToList();
            foreach (var operation in operations)
            {
                switch (operation)
                {
                    case CreateTableOperation table:
                        yield return Statement(CreateTable(table, operations.OfType<AddForeignKeyOperation>().Where(f => f.DependentTable == table.Name)));
                        break;
                    case AddForeignKeyOperation foreignKey when createdTables.Contains(foreignKey.DependentTable):
                        // Written into the CREATE TABLE of its table: SQLite adds no constraint to a table later.
                        break;
                    case CreateIndexOperation index:
                        yield return Statement($"CREATE {(index.IsUnique ? "UNIQUE " : "")}INDEX {Quote(index.Name)} ON {Table(index.Table)} ({string.Join(", ", index.Columns.Select(Quote))})");
                        break;
                    case AddColumnOperation column:
                        yield return Statement($"ALTER TABLE {Table(column.Table)} ADD COLUMN {Column(column.Column, true)}");
                        break;
                    case DropColumnOperation column:
                        yield return Statement($"ALTER TABLE {Table(column.Table)} DROP COLUMN {Quote(column.Name)}");
                        break;
                    case HistoryOperation history:
                        foreach (var tree in history.CommandTrees)
                            yield return Statement(WithValues(SqlCeProviderServices.Instance.CreateCommandDefinition(tree).CreateCommand()));
                        break;
                    default:
                        throw new NotSupportedException($"{operation.GetType().Name} is not supported");
                }
            }
        }

        private static MigrationStatement Statement(string sql) => new MigrationStatement { Sql = sql };

        private static string CreateTable(CreateTableOperation table, IEnumerable<AddForeignKeyOperation> foreignKeys)
        {
            var keyColumns = table.PrimaryKey?.Columns ?? new List<string>();
            var identityKey = keyColumns.Count == 1 && table.Columns.Any(c => c.Name == keyColumns[0] && c.IsIdentity);
            var lines = table.Columns.Select(c => identityKey && c.Name == keyColumns[0]
                ? $"{Quote(c.Name)} INTEGER PRIMARY KEY AUTOINCREMENT"
                : Column(c, false)).ToList();
            if (keyColumns.Count > 0 && !identityKey)
                lines.Add($"CONSTRAINT {Quote(table.PrimaryKey.Name)} PRIMARY KEY ({string.Join(", ", keyColumns.Select(Quote))})");
            lines.AddRange(foreignKeys.Select(f =>
                $"CONSTRAINT {Quote(f.Name)} FOREIGN KEY ({string.Join(", ", f.DependentColumns.Select(Quote))}) " +
                $"REFERENCES {Table(f.PrincipalTable)} ({string.Join(", ", f.PrincipalColumns.Select(Quote))})" +
                (f.CascadeDelete ? " ON DELETE CASCADE" : "")));
            return $"CREATE TABLE {Table(table.Name)} (\n    {string.Join(",\n    ", lines)}\n)";
        }

        /// <summary>
        /// A column added to a table that has rows needs a default when it may not be null.
        /// </summary>
        private static string Column(ColumnModel column, bool added)
        {
            var sql = $"{Quote(column.Name)} {StoreType(column)}";
            if (column.IsNullable == false)
                sql += " NOT NULL";
            if (column.DefaultValueSql != null)
                sql += " DEFAULT " + column.DefaultValueSql;
            else if (column.DefaultValue != null || (added && column.IsNullable == false))
                sql += " DEFAULT " + Literal(column.DefaultValue ?? column.ClrDefaultValue);
            return sql;
        }

        private static string StoreType(ColumnModel column)
        {
            switch (column.Type)
            {
                case PrimitiveTypeKind.Boolean: return "bit";
                case PrimitiveTypeKind.Int32: return "int";
                case PrimitiveTypeKind.Int64: return "bigint";
                case PrimitiveTypeKind.Decimal: return $"decimal({column.Precision ?? 18},{column.Scale ?? 2})";
                case PrimitiveTypeKind.DateTime: return "datetime";
                case PrimitiveTypeKind.Guid: return "uniqueidentifier";
                case PrimitiveTypeKind.String: return column.MaxLength == null ? "ntext" : $"nvarchar({column.MaxLength})";
                case PrimitiveTypeKind.Binary: return "blob";
                default: throw new NotSupportedException($"Column type {column.Type} is not supported");
            }
        }

        /// <summary>
        /// Migration statements are text alone, so the rows that EF writes into its history table
        /// carry their values as literals, as EF's own SQL Server generator writes them.
        /// </summary>
        private static string WithValues(DbCommand command)
        {
            var values = command.Parameters.Cast<DbParameter>().ToDictionary(p => p.ParameterName.TrimStart('@'), p => p.Value);
            return Regex.Replace(SqlCeCommand.ToSqlite(command.CommandText), @"@(\w+)", m => Literal(values[m.Groups[1].Value]));
        }

        private static string Literal(object value)
        {
            switch (value)
            {
                case null:
                case DBNull _:
                    return "NULL";
                case string text:
                    return "'" + text.Replace("'", "''") + "'";
                case byte[] bytes:
                    return "X'" + BitConverter.ToString(bytes).Replace("-", "") + "'";
                case Guid guid:
                    return Literal(guid.ToByteArray());
                case bool flag:
                    return flag ? "1" : "0";
                case DateTime date:
                    return Literal(date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        private static string Table(string name) => Quote(name.Substring(name.IndexOf('.') + 1));

        private static string Quote(string name) => "[" + name + "]";
    }
}
