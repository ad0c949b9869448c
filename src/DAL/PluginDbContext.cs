/*
 * Gives Entity Framework access to a SQL Server Compact file that holds orders, guests, services
 * and periods. The connection string is built on each construction from the host's data storage
 * directory, and the folder is created if it is missing. The constructor then runs pending
 * migrations and creates the database if it does not exist. DBContextConfig is attached by the
 * attribute, so the SQL CE 4.0 provider is registered before the context first connects.
 */
using Microsoft.Extensions.DependencyInjection;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.SqlServerCompact;
using System.IO;
using System.Reflection;

using static Resto.Front.Api.ServiceTimeManagerPlugin.DIContainer;

using Entities = Resto.Front.Api.ServiceTimeManagerPlugin.DAL.Entities;
using Migrations = Resto.Front.Api.ServiceTimeManagerPlugin.Migrations;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.DAL
{
	[DbConfigurationType(typeof(DBContextConfig))]
	internal class PluginDbContext : DbContext
	{
		/// <summary>
		/// The lock timeout is in milliseconds (300000 is five minutes), the size limit is in
		/// megabytes, and changes are flushed every second.
		/// </summary>
		private const string ConnectionStringFormat = "Persist Security Info = False; Data Source = {0}; File Mode = 'Read Write'; Max Database Size = 2048; SSCE:Default Lock Timeout=300000; Flush interval = 1";

		public DbSet<Entities.Order> Orders { get; set; }
		public DbSet<Entities.Service> Services { get; set; }
		public DbSet<Entities.Period> Periods { get; set; }
		public DbSet<Entities.Guest> Guests { get; set; }

		public PluginDbContext() : base(ConnectionString)
		{
			// The initializer must be set before CreateIfNotExists so that the database is created
			// and upgraded through the migration Configuration rather than by model-first
			// creation.
			Database.SetInitializer(new MigrateDatabaseToLatestVersion<PluginDbContext, Migrations.Configuration>());
			Database.CreateIfNotExists();
		}

		private static string _storageFolderPath;

		private static string ConnectionString => string.Format(ConnectionStringFormat, DatabaseFileFullPath);

		/// <summary>
		/// Both the subfolder and the file name come from this plugin's assembly name, so for an
		/// assembly named N the path is root\N\N.sdf.
		/// </summary>
		private static string DatabaseFileFullPath => Path.Combine(StorageFolderPath, DbFileName);

		private static string StorageFolderPath
		{
			get
			{
				if (string.IsNullOrEmpty(_storageFolderPath))
					_storageFolderPath = Path.Combine(RootFolderName, SubFolderName);
				// This runs on every access, and does nothing if the folder already exists.
				Directory.CreateDirectory(_storageFolderPath);
				return _storageFolderPath;
			}
		}

		private static string SubFolderName => typeof(PluginDbContext).Assembly.GetName().Name;

		private static string DbFileName => Assembly.GetExecutingAssembly().GetName().Name + ".sdf";

		private static string RootFolderName => PluginContext.Integration.GetDataStorageDirectoryPath();
	}

	internal class DBContextConfig : DbConfiguration
	{
		public DBContextConfig()
		{
			// Registers the SQL CE provider and makes it the default factory, so connection
			// strings need no provider name.
			SetProviderServices("System.Data.SqlServerCe.4.0", SqlCeProviderServices.Instance);
			SetDefaultConnectionFactory(new SqlCeConnectionFactory("System.Data.SqlServerCe.4.0"));
		}
	}
}
