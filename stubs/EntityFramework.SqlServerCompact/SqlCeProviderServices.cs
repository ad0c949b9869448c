// Stand-in for the Entity Framework 6 provider of SQL Server Compact (not served here). Query and
// DML text is made by EF's own SQL Server provider and run by the SqlCeCommand stand-in; the
// database file is created on SQLite; migrations get SQLite statements.
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Migrations.Sql;
using System.Data.Entity.SqlServer;
using System.Data.SQLite;
using System.Data.SqlServerCe;
using System.IO;

namespace System.Data.Entity.SqlServerCompact
{
    public sealed class SqlCeProviderServices : DbProviderServices
    {
        public const string ProviderInvariantName = "System.Data.SqlServerCe.4.0";

        /// <summary>
        /// The manifest of EF's SQL Server provider, so that its SQL generation can be handed on.
        /// </summary>
        private const string ManifestToken = "2008";

        private SqlCeProviderServices()
        {
        }

        public static SqlCeProviderServices Instance { get; } = new SqlCeProviderServices();

        public override object GetService(Type type, object key)
        {
            if (type == typeof(DbProviderFactory) && ProviderInvariantName.Equals(key))
                return SqlCeProviderFactory.Instance;
            if (type == typeof(IProviderInvariantName) && key is SqlCeProviderFactory)
                return new InvariantName();
            if (type == typeof(Func<MigrationSqlGenerator>) && ProviderInvariantName.Equals(key))
                return (Func<MigrationSqlGenerator>)(() => new SqlCeMigrationSqlGenerator());
            return base.GetService(type, key);
        }

        protected override string GetDbProviderManifestToken(DbConnection connection) => ManifestToken;

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken) => SqlProviderServices.Instance.GetProviderManifest(manifestToken);

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree) =>
            new SqlCeCommandDefinition(SqlProviderServices.Instance.CreateCommandDefinition(providerManifest, commandTree).CreateCommand());

        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection) =>
            File.Exists(connection.DataSource);

        protected override void DbCreateDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(connection.DataSource)));
            SQLiteConnection.CreateFile(connection.DataSource);
        }

        private sealed class InvariantName : IProviderInvariantName
        {
            public string Name => ProviderInvariantName;
        }

        /// <summary>
        /// Makes a SqlCeCommand with the text and the parameter values of EF's SQL Server command.
        /// </summary>
        private sealed class SqlCeCommandDefinition : DbCommandDefinition
        {
            private readonly DbCommand _prototype;

            public SqlCeCommandDefinition(DbCommand prototype)
            {
                _prototype = prototype;
            }

            public override DbCommand CreateCommand()
            {
                var command = new SqlCeCommand { CommandText = _prototype.CommandText, CommandType = _prototype.CommandType };
                foreach (DbParameter parameter in _prototype.Parameters)
                {
                    // The value's own type decides how SQLite stores it.
                    command.Parameters.Add(new SQLiteParameter(parameter.ParameterName, parameter.Value) { Direction = parameter.Direction });
                }

                return command;
            }
        }
    }
}
