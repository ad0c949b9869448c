namespace Resto.Front.Api.ServiceTimeManagerPlugin.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.5.1")]
    public sealed class Add_front_data_to_entities : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Add_front_data_to_entities));
        
        string IMigrationMetadata.Id
        {
            get { return "202506241456228_Add_front_data_to_entities"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        public override void Up()
        {
            AddColumn("dbo.Orders", "FrontOrderId", c => c.Guid(nullable: false));
            AddColumn("dbo.Services", "FrontServiceId", c => c.Guid(nullable: false));
            AddColumn("dbo.Guests", "FrontGuestId", c => c.Guid(nullable: false));
            DropColumn("dbo.Orders", "OrderId");
        }
        
        public override void Down()
        {
            AddColumn("dbo.Orders", "OrderId", c => c.Guid(nullable: false));
            DropColumn("dbo.Guests", "FrontGuestId");
            DropColumn("dbo.Services", "FrontServiceId");
            DropColumn("dbo.Orders", "FrontOrderId");
        }
    }
}
