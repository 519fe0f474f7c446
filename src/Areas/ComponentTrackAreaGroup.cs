/*
 * A group of site areas, shared by all tenants, and its repository interface.
 */
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.ComponentTrack.Areas;

public class ComponentTrackAreaGroup : Entity<Guid>
{
}

public interface IComponentTrackAreaGroupRepository : IRepository<ComponentTrackAreaGroup, Guid>
{
}
