/*
 * Maps each component-tracking entity to its own table and applies ABP's convention configuration
 * to each one. Every table name is DbTablePrefix plus a fixed suffix, and every table is placed in
 * DbSchema. Only the current-tag-state entity overrides its key: it uses Code instead of an Id, so
 * there is at most one state row per tag code. The context's OnModelCreating calls this method
 * once.
 */
using Zalvotia.Ics.ComponentTrack.Areas;
using Zalvotia.Ics.ComponentTrack.Clients;
using Zalvotia.Ics.ComponentTrack.Nodes;
using Zalvotia.Ics.ComponentTrack.Records;
using Zalvotia.Ics.ComponentTrack.Rfids;
using Microsoft.EntityFrameworkCore;
using Volo.Abp;
using Volo.Abp.EntityFrameworkCore.Modeling;

namespace Zalvotia.Ics.ComponentTrack.EntityFrameworkCore;

public static class ComponentTrackDbContextModelCreatingExtensions
{
    public static void ConfigureComponentTrack(this ModelBuilder builder)
    {
        // A null builder raises ArgumentNullException here, before any entity is mapped.
        Check.NotNull(builder, nameof(builder));

        builder.Entity<ComponentTrackAreaGroup>(b =>
        {
            // With a prefix of "Abc", for example, the table becomes AbcComponentTrackAreaGroups.
            // A null DbSchema leaves the table in the provider's default schema.
            b.ToTable(ComponentTrackDbProperties.DbTablePrefix + "ComponentTrackAreaGroups",
                ComponentTrackDbProperties.DbSchema);
            // ConfigureByConvention maps the ABP base-class properties, such as audit fields,
            // concurrency stamp and extra properties, according to the interfaces the entity
            // implements.
            b.ConfigureByConvention();
        });
        
        
        
        builder.Entity<ComponentTrackArea>(b =>
        {
            b.ToTable(ComponentTrackDbProperties.DbTablePrefix + "ComponentTrackAreas",
                ComponentTrackDbProperties.DbSchema);
            b.ConfigureByConvention();
        });
        
        
        
        builder.Entity<ComponentTrackClient>(b =>
        {
            b.ToTable(ComponentTrackDbProperties.DbTablePrefix + "ComponentTrackClients",
                ComponentTrackDbProperties.DbSchema);
            b.ConfigureByConvention();
        });

        builder.Entity<ComponentTrackNode>(b =>
        {
            b.ToTable(ComponentTrackDbProperties.DbTablePrefix + "ComponentTrackNodes",
                ComponentTrackDbProperties.DbSchema);
            b.ConfigureByConvention();
        });

        builder.Entity<ComponentTrackRecord>(b =>
        {
            b.ToTable(ComponentTrackDbProperties.DbTablePrefix + "ComponentTrackRecords",
                ComponentTrackDbProperties.DbSchema);
            b.ConfigureByConvention();
        });

        builder.Entity<ComponentTrackRfidCurrent>(b =>
        {
            b.ToTable(ComponentTrackDbProperties.DbTablePrefix + "ComponentTrackRfidCurrents",
                ComponentTrackDbProperties.DbSchema);
            b.ConfigureByConvention();
            // Code alone is the primary key, so the database rejects a second row with the same
            // tag code. Changing a tag's state means updating its existing row rather than
            // inserting a new one.
            b.HasKey(e => new
            {
                e.Code
            });
        });
    }
}
