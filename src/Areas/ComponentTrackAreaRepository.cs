/*
 * Repository for site areas that inherits ABP's Guid-keyed EF Core operations and adds a lookup by
 * group. GetAsync starts from the tenant-filtered queryable and returns the first area whose
 * GroupId equals the given group. It returns null when the group has no areas.
 */
using System.Linq.Expressions;
using Zalvotia.Ics.ComponentTrack.EntityFrameworkCore;
using Zalvotia.Ics.PrefabricationYard.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace Zalvotia.Ics.ComponentTrack.Areas;


public static class ComponentTrackAreaEfCoreQueryableExtensions
{
    public static IQueryable<ComponentTrackArea> IncludeDetails(this IQueryable<ComponentTrackArea> queryable, bool include = true)
    {
        return queryable;
    }
}

public class ComponentTrackAreaRepository :
    EfCoreRepository<IComponentTrackDbContext, ComponentTrackArea, Guid>, IComponentTrackAreaRepository
{
    public ComponentTrackAreaRepository(IDbContextProvider<IComponentTrackDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    public override async Task<IQueryable<ComponentTrackArea>> WithDetailsAsync()
    {
        return (await GetQueryableAsync()).IncludeDetails();
    }

    public async Task<ComponentTrackArea> GetAsync(Guid groupId, double lng, double lat)
    {
        // The query has no ordering. For a group with several areas, the row returned is whichever
        // one the database yields first.
        var query = await GetQueryableAsync();
        
        return await query.Where(x=>x.GroupId==groupId).FirstOrDefaultAsync();
    }
}
