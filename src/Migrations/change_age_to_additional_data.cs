namespace Resto.Front.Api.ServiceTimeManagerPlugin.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.5.1")]
    public sealed class change_age_to_additional_data : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(change_age_to_additional_data));
        
        string IMigrationMetadata.Id
        {
            get { return "202507031323535_change_age_to_additional_data"; }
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
            AddColumn("dbo.Guests", "AdditionalData", c => c.String(maxLength: 4000));
            DropColumn("dbo.Guests", "Age");
        }
        
        public override void Down()
        {
            AddColumn("dbo.Guests", "Age", c => c.Int());
            DropColumn("dbo.Guests", "AdditionalData");
        }
    }
}
