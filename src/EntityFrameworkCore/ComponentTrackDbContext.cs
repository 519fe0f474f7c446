/*
 * Defines the EF Core context with one table set for each tracked entity: area groups, areas,
 * reader clients, nodes, movement records and current tag states. OnModelCreating runs ABP's base
 * configuration first and then hands the table mappings to ConfigureComponentTrack.
 */
using System.Linq.Expressions;
using Zalvotia.Ics.ComponentTrack.Areas;
using Zalvotia.Ics.ComponentTrack.Clients;
using Zalvotia.Ics.ComponentTrack.Nodes;
using Zalvotia.Ics.ComponentTrack.Records;
using Zalvotia.Ics.ComponentTrack.Rfids;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Data;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore.Modeling;

namespace Zalvotia.Ics.ComponentTrack.EntityFrameworkCore;

/// <summary>
/// ABP looks up the connection string named ComponentTrack for this context. If none is configured,
/// it falls back to the default connection string.
/// </summary>
[ConnectionStringName("ComponentTrack")]
public class ComponentTrackDbContext
    : AbpDbContext<ComponentTrackDbContext>,
        IComponentTrackDbContext
{

    public DbSet<ComponentTrackAreaGroup> ComponentTrackAreaGroups { get; set; }
    public DbSet<ComponentTrackArea> ComponentTrackAreas { get; set; }

    public DbSet<ComponentTrackClient> ComponentTrackClients { get; set; }

    public DbSet<ComponentTrackNode> ComponentTrackNodes { get; set; }

    public DbSet<ComponentTrackRecord> ComponentTrackRecords { get; set; }

    public DbSet<ComponentTrackRfidCurrent> ComponentTrackRfidCurrents { get; set; }

    public ComponentTrackDbContext(DbContextOptions<ComponentTrackDbContext> options)
        : base(options) { }

    protected override void OnModelCreating(ModelBuilder builder)
    {
        // The base call sets up ABP's own model configuration. The module's table names and keys
        // are then applied on top of it.
        base.OnModelCreating(builder);

        builder.ConfigureComponentTrack();
    }
}
