/*
 * Repository for nodes that adds a lookup by tag code on top of ABP's Guid-keyed EF Core
 * operations. GetAsync filters on Code within the current tenant and returns the first match, or
 * null if there is none.
 */
using System.Linq.Expressions;
using Zalvotia.Ics.ComponentTrack.EntityFrameworkCore;
using Zalvotia.Ics.PrefabricationYard.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace Zalvotia.Ics.ComponentTrack.Nodes;

public static class ComponentTrackNodeEfCoreQueryableExtensions
{
    public static IQueryable<ComponentTrackNode> IncludeDetails(this IQueryable<ComponentTrackNode> queryable, bool include = true)
    {
        return queryable;
    }
}

public class ComponentTrackNodeRepository :
    EfCoreRepository<IComponentTrackDbContext, ComponentTrackNode, Guid>,
    IComponentTrackNodeRepository
{
    public ComponentTrackNodeRepository(IDbContextProvider<IComponentTrackDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    public override async Task<IQueryable<ComponentTrackNode>> WithDetailsAsync()
    {
        return (await GetQueryableAsync()).IncludeDetails();
    }

    /// <summary>
    /// Unlike the device lookup, this keeps the tenant filter on, so only nodes of the current
    /// tenant can match.
    /// </summary>
    public async Task<ComponentTrackNode> GetAsync(string code)
    {
        var query = await GetQueryableAsync();
        query = query
            .Where(x => x.Code == code);

        // ComponentTrackNodeLocalEventHandler rejects duplicate codes when a node is created, so
        // normally only one node matches. Otherwise the first node in database order is returned.
        return await AsyncExecuter.FirstOrDefaultAsync(query);
    }
}
