/*
 * Stands in for the entity creating event of ABP's Volo.Abp.Ddd.Domain package, which is not
 * served here. EfCoreRepository.InsertAsync raises it before the entity is written.
 */
namespace Volo.Abp.Domain.Entities.Events;

public class EntityCreatingEventData<TEntity>
{
    public TEntity Entity { get; }

    public EntityCreatingEventData(TEntity entity)
    {
        Entity = entity;
    }
}
