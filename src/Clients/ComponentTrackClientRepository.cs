/*
 * Looks up reader devices by their device number across all tenants. GetAsync turns off the
 * multi-tenant filter for the whole lookup and tries FindAsync with a predicate. On any exception
 * it repeats the same filter as a plain FirstOrDefaultAsync query. Both paths return null when no
 * device matches.
 */
using System.Linq.Expressions;
using Zalvotia.Ics.ComponentTrack.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Data;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.MultiTenancy;

namespace Zalvotia.Ics.ComponentTrack.Clients;

public static class ComponentTrackClientEfCoreQueryableExtensions
{
    public static IQueryable<ComponentTrackClient> IncludeDetails(this IQueryable<ComponentTrackClient> queryable, bool include = true)
    {
        return queryable;
    }
}

public class ComponentTrackClientRepository :
    EfCoreRepository<IComponentTrackDbContext, ComponentTrackClient, Guid>,
    IComponentTrackClientRepository
{
    public ComponentTrackClientRepository(IDbContextProvider<IComponentTrackDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    public override async Task<IQueryable<ComponentTrackClient>> WithDetailsAsync()
    {
        return (await GetQueryableAsync()).IncludeDetails();
    }

    public async Task<ComponentTrackClient> GetAsync(string deviceNo)
    {
        // Disabling IMultiTenant lets a device registered under any tenant be found. The filter is
        // restored when the using block ends, including when an exception leaves it.
        using (DataFilter.Disable<IMultiTenant>())
        {
            try
            {
                // ABP's predicate FindAsync expects a single match and throws if several devices
                // share the number. The fallback below then returns the first of them.
                return await FindAsync(x => x.DeviceNo == deviceNo);
            }
            catch (Exception)
            {
               return await (await GetQueryableAsync())
                    .Where(x => x.DeviceNo == deviceNo).FirstOrDefaultAsync();
            }
           
        }
    }
}
