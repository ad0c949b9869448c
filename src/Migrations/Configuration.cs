/*
 * Sets up migrations for PluginDbContext with automatic migrations off, so schema changes come
 * only from explicit migration classes. The fixed ContextKey ties migration history to this
 * context, and Seed adds no data.
 */
using System.Data.Entity.Migrations;

using Entities = Resto.Front.Api.ServiceTimeManagerPlugin.DAL;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.Migrations
{
	internal sealed class Configuration : DbMigrationsConfiguration<Entities.PluginDbContext>
	{
		public Configuration()
		{
			this.AutomaticMigrationsEnabled = false;
			this.ContextKey = "Resto.Front.Api.ServiceTimeManagerPlugin.DAL.PluginDbContext";
		}

		protected override void Seed(Entities.PluginDbContext context) { }
	}
}
