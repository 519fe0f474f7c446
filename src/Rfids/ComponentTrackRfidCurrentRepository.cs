/*
 * Repository for the current state of each tag. The entity's primary key is its Code rather than a
 * Guid, so the repository derives from the generic EF Core repository without a key type. That
 * base offers querying, insert, update and delete by predicate, but no lookup by id.
 */
using System.Linq.Expressions;
using Zalvotia.Ics.ComponentTrack.EntityFrameworkCore;
using Zalvotia.Ics.PrefabricationYard.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace Zalvotia.Ics.ComponentTrack.Rfids;

public static class ComponentTrackRfidCurrentEfCoreQueryableExtensions
{
    public static IQueryable<ComponentTrackRfidCurrent> IncludeDetails(this IQueryable<ComponentTrackRfidCurrent> queryable, bool include = true)
    {
    
        
        return queryable;
    }
}

/// <summary>
/// To find one tag's state, query by Code: either filter GetQueryableAsync on Code or call
/// FindAsync with a predicate.
/// </summary>
public class ComponentTrackRfidCurrentRepository :
    EfCoreRepository<IComponentTrackDbContext, ComponentTrackRfidCurrent>, IComponentTrackRfidCurrentRepository
{
    public ComponentTrackRfidCurrentRepository(IDbContextProvider<IComponentTrackDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    public override async Task<IQueryable<ComponentTrackRfidCurrent>> WithDetailsAsync()
    {
        return (await GetQueryableAsync()).IncludeDetails();
    }
}
