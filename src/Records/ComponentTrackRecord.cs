/*
 * A tenant's movement record, and its repository interface.
 */
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace Zalvotia.Ics.ComponentTrack.Records;

public class ComponentTrackRecord : Entity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
}

public interface IComponentTrackRecordRepository : IRepository<ComponentTrackRecord, Guid>
{
}
