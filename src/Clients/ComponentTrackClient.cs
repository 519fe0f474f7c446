/*
 * A tenant's RFID reader device, known by its device number, and its repository interface.
 */
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace Zalvotia.Ics.ComponentTrack.Clients;

public class ComponentTrackClient : Entity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual string DeviceNo { get; set; }
}

public interface IComponentTrackClientRepository : IRepository<ComponentTrackClient, Guid>
{
    Task<ComponentTrackClient> GetAsync(string deviceNo);
}
