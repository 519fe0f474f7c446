/*
 * Registers the component-tracking DbContext with ABP and replaces the default generic repository
 * of each tracked entity with its custom class from this layer. The DependsOn attributes make ABP
 * load the domain module, ABP's EF Core module and the prefabrication-yard EF Core module before
 * this one.
 */
using Zalvotia.Ics.ComponentTrack.Areas;
using Zalvotia.Ics.ComponentTrack.Clients;
using Zalvotia.Ics.ComponentTrack.EntityFrameworkCore;
using Zalvotia.Ics.ComponentTrack.Nodes;
using Zalvotia.Ics.ComponentTrack.Records;
using Zalvotia.Ics.ComponentTrack.Rfids;
using Zalvotia.Ics.PrefabricationYard.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Modularity;

namespace Zalvotia.Ics.ComponentTrack.EntityFrameworkCore;

[DependsOn(
    typeof(ComponentTrackDomainModule),
    typeof(AbpEntityFrameworkCoreModule)
)]
[DependsOn(typeof(PrefabricationYardEntityFrameworkCoreModule))]
public class ComponentTrackEntityFrameworkCoreModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // AddAbpDbContext registers ComponentTrackDbContext. Each AddRepository call then makes
        // requests for that entity's repository resolve to the custom class, with its
        // WithDetailsAsync and extra lookups.
        context.Services.AddAbpDbContext<ComponentTrackDbContext>(options =>
        {
            options.AddRepository<
                ComponentTrackAreaGroup,
                ComponentTrackAreaGroupRepository
            >();
            options.AddRepository<ComponentTrackArea, ComponentTrackAreaRepository>();

            options.AddRepository<ComponentTrackClient, ComponentTrackClientRepository>();

            options.AddRepository<ComponentTrackNode, ComponentTrackNodeRepository>();

            options.AddRepository<ComponentTrackRecord, ComponentTrackRecordRepository>();

            // ComponentTrackRfidCurrent is keyed by Code rather than a Guid, so its repository is
            // the generic variant that takes no key type.
            options.AddRepository<
                ComponentTrackRfidCurrent,
                ComponentTrackRfidCurrentRepository
            >();
        });
    }
}
