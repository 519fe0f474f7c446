/*
 * Stands in for the repository interfaces of ABP's Volo.Abp.Ddd.Domain package, which is not
 * served here, with the async query executer that they hand to callers.
 */
using System.Linq.Expressions;
using Volo.Abp.Domain.Entities;

namespace Volo.Abp.Domain.Repositories;

public interface IAsyncQueryableExecuter
{
    Task<int> CountAsync<T>(IQueryable<T> queryable);

    Task<T> FirstOrDefaultAsync<T>(IQueryable<T> queryable);
}

public interface IRepository<TEntity> where TEntity : class, IEntity
{
    IAsyncQueryableExecuter AsyncExecuter { get; }

    Task<IQueryable<TEntity>> GetQueryableAsync();

    Task<IQueryable<TEntity>> WithDetailsAsync();

    // Null when none matches; throws when several match.
    Task<TEntity> FindAsync(Expression<Func<TEntity, bool>> predicate, bool includeDetails = true);

    Task<List<TEntity>> GetListAsync(bool includeDetails = false);

    // Raises EntityCreatingEventData to the local handlers, then writes the entity.
    Task<TEntity> InsertAsync(TEntity entity);

    Task<TEntity> UpdateAsync(TEntity entity);
}

public interface IRepository<TEntity, TKey> : IRepository<TEntity> where TEntity : class, IEntity<TKey>
{
    Task<TEntity> GetAsync(TKey id, bool includeDetails = true);
}
