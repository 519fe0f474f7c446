/*
 * Stands in for the EF Core repositories of ABP's Volo.Abp.EntityFrameworkCore package, which is
 * not served here. With no unit of work in this stand-in, each insert or update is saved at once.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Events;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.EventBus;

namespace Volo.Abp.Domain.Repositories.EntityFrameworkCore;

public class EfCoreAsyncQueryableExecuter : IAsyncQueryableExecuter, ISingletonDependency
{
    public Task<int> CountAsync<T>(IQueryable<T> queryable)
    {
        return queryable.CountAsync();
    }

    public Task<T> FirstOrDefaultAsync<T>(IQueryable<T> queryable)
    {
        return queryable.FirstOrDefaultAsync();
    }
}

public class EfCoreRepository<TDbContext, TEntity> : IRepository<TEntity>
    where TDbContext : IEfCoreDbContext
    where TEntity : class, IEntity
{
    private readonly IDbContextProvider<TDbContext> _dbContextProvider;

    protected IDataFilter DataFilter => _dbContextProvider.ServiceProvider.GetRequiredService<IDataFilter>();

    public IAsyncQueryableExecuter AsyncExecuter =>
        _dbContextProvider.ServiceProvider.GetRequiredService<IAsyncQueryableExecuter>();

    public EfCoreRepository(IDbContextProvider<TDbContext> dbContextProvider)
    {
        _dbContextProvider = dbContextProvider;
    }

    public async Task<IQueryable<TEntity>> GetQueryableAsync()
    {
        return (await _dbContextProvider.GetDbContextAsync()).Set<TEntity>();
    }

    /// <summary>
    /// This stub returns the plain set; ABP's WithDetailsAsync applies the entity's configured
    /// default details when one is set, so includeDetails changes nothing here.
    /// </summary>
    public virtual async Task<IQueryable<TEntity>> WithDetailsAsync()
    {
        return await GetQueryableAsync();
    }

    protected Task<IQueryable<TEntity>> GetQueryableAsync(bool includeDetails)
    {
        return includeDetails ? WithDetailsAsync() : GetQueryableAsync();
    }

    public async Task<TEntity> FindAsync(Expression<Func<TEntity, bool>> predicate, bool includeDetails = true)
    {
        return await (await GetQueryableAsync(includeDetails)).Where(predicate).SingleOrDefaultAsync();
    }

    public async Task<List<TEntity>> GetListAsync(bool includeDetails = false)
    {
        return await (await GetQueryableAsync(includeDetails)).ToListAsync();
    }

    public async Task<TEntity> InsertAsync(TEntity entity)
    {
        // A handler that throws stops the insert before the entity reaches the context.
        foreach (var handler in _dbContextProvider.ServiceProvider
                     .GetServices<ILocalEventHandler<EntityCreatingEventData<TEntity>>>())
        {
            await handler.HandleEventAsync(new EntityCreatingEventData<TEntity>(entity));
        }

        var dbContext = await _dbContextProvider.GetDbContextAsync();
        dbContext.Set<TEntity>().Add(entity);
        await dbContext.SaveChangesAsync();
        return entity;
    }

    public async Task<TEntity> UpdateAsync(TEntity entity)
    {
        var dbContext = await _dbContextProvider.GetDbContextAsync();
        dbContext.Set<TEntity>().Update(entity);
        await dbContext.SaveChangesAsync();
        return entity;
    }
}

public class EfCoreRepository<TDbContext, TEntity, TKey> : EfCoreRepository<TDbContext, TEntity>, IRepository<TEntity, TKey>
    where TDbContext : IEfCoreDbContext
    where TEntity : class, IEntity<TKey>
{
    public EfCoreRepository(IDbContextProvider<TDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    public async Task<TEntity> GetAsync(TKey id, bool includeDetails = true)
    {
        // A missing id throws a plain AbpException in this stub, where ABP throws its
        // EntityNotFoundException.
        return await (await GetQueryableAsync(includeDetails)).FirstOrDefaultAsync(e => e.Id.Equals(id))
               ?? throw new AbpException($"There is no {typeof(TEntity).Name} with id {id}.");
    }
}
