/*
 * Repository for movement records with no lookups of its own. It inherits ABP's Guid-keyed EF Core
 * operations and routes detail loads through IncludeDetails, which returns the query as given.
 */
using System.Linq.Expressions;
using Zalvotia.Ics.ComponentTrack.EntityFrameworkCore;
using Zalvotia.Ics.PrefabricationYard.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace Zalvotia.Ics.ComponentTrack.Records;


public static class ComponentTrackRecordEfCoreQueryableExtensions
{
    public static IQueryable<ComponentTrackRecord> IncludeDetails(this IQueryable<ComponentTrackRecord> queryable, bool include = true)
    {
        return queryable;
    }
}

public class ComponentTrackRecordRepository :
    EfCoreRepository<IComponentTrackDbContext, ComponentTrackRecord, Guid>, IComponentTrackRecordRepository
{
    public ComponentTrackRecordRepository(IDbContextProvider<IComponentTrackDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    /// <summary>
    /// Building on GetQueryableAsync keeps ABP's global data filters, such as soft delete and
    /// tenant, applied to detail queries as well.
    /// </summary>
    public override async Task<IQueryable<ComponentTrackRecord>> WithDetailsAsync()
    {
        return (await GetQueryableAsync()).IncludeDetails();
    }
}
