/*
 * The current state of one RFID tag, keyed by the tag's Code, and its repository interface, which
 * has no key type.
 */
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.ComponentTrack.Rfids;

public class ComponentTrackRfidCurrent : Entity
{
    public virtual string Code { get; set; }

    /// <summary>
    /// The area where the tag was last read; it changes as the tag moves.
    /// </summary>
    public virtual Guid? AreaId { get; set; }
}

public interface IComponentTrackRfidCurrentRepository : IRepository<ComponentTrackRfidCurrent>
{
}
