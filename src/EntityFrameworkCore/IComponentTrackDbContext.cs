/*
 * The context type through which the repositories reach ComponentTrackDbContext.
 */
using Volo.Abp.EntityFrameworkCore;

namespace Zalvotia.Ics.ComponentTrack.EntityFrameworkCore;

public interface IComponentTrackDbContext : IEfCoreDbContext
{
}
