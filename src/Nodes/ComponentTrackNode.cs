/*
 * A tenant's tracked node, bound to one RFID tag by its code, and its repository interface.
 */
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace Zalvotia.Ics.ComponentTrack.Nodes;

public class ComponentTrackNode : Entity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual string Code { get; set; }
}

public interface IComponentTrackNodeRepository : IRepository<ComponentTrackNode, Guid>
{
    Task<ComponentTrackNode> GetAsync(string code);
}
