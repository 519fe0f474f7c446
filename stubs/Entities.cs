/*
 * Stands in for the entity base types of ABP's Volo.Abp.Ddd.Domain package, which is not served
 * here.
 */
namespace Volo.Abp.Domain.Entities;

public interface IEntity
{
}

public interface IEntity<out TKey> : IEntity
{
    TKey Id { get; }
}

// An entity whose key the model configures, such as a code.
public abstract class Entity : IEntity
{
}

public abstract class Entity<TKey> : Entity, IEntity<TKey>
{
    public virtual TKey Id { get; protected set; }
}
