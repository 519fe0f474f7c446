/*
 * A site area of one tenant within an area group, and its repository interface with the lookup of
 * a group's area.
 */
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace Zalvotia.Ics.ComponentTrack.Areas;

public class ComponentTrackArea : Entity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual Guid GroupId { get; set; }
}

public interface IComponentTrackAreaRepository : IRepository<ComponentTrackArea, Guid>
{
    Task<ComponentTrackArea> GetAsync(Guid groupId, double lng, double lat);
}
