/*
 * Repository for area groups that adds no queries of its own. It inherits ABP's Guid-keyed EF Core
 * operations. WithDetailsAsync goes through IncludeDetails, which returns the query as given, so
 * detail loads and plain loads yield the same rows.
 */
using System.Linq.Expressions;
using Zalvotia.Ics.ComponentTrack.EntityFrameworkCore;
using Zalvotia.Ics.PrefabricationYard.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace Zalvotia.Ics.ComponentTrack.Areas;

public static class ComponentTrackAreaGroupEfCoreQueryableExtensions
{
    
    public static IQueryable<ComponentTrackAreaGroup> IncludeDetails(this IQueryable<ComponentTrackAreaGroup> queryable, bool include = true)
    {
      
        
        return queryable;
    }
}

public class ComponentTrackAreaGroupRepository :
    EfCoreRepository<IComponentTrackDbContext, ComponentTrackAreaGroup, Guid>, IComponentTrackAreaGroupRepository
{
    public ComponentTrackAreaGroupRepository(IDbContextProvider<IComponentTrackDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    /// <summary>
    /// ABP's GetAsync and GetListAsync build on this queryable when includeDetails is true. Any
    /// eager loading added to IncludeDetails therefore takes effect there.
    /// </summary>
    public override async Task<IQueryable<ComponentTrackAreaGroup>> WithDetailsAsync()
    {
        return (await GetQueryableAsync()).IncludeDetails();
    }
}
