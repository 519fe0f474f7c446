/*
 * Stands in for ABP's Volo.Abp.MultiTenancy package, which is not served here: the tenant marker
 * of an entity, and the current tenant, which a host changes for a block of code.
 */
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.MultiTenancy;

public interface IMultiTenant
{
    Guid? TenantId { get; }
}

public interface ICurrentTenant
{
    Guid? Id { get; }

    IDisposable Change(Guid? id);
}

public class CurrentTenant : ICurrentTenant, ISingletonDependency
{
    private readonly AsyncLocal<Guid?> _id = new();

    public Guid? Id => _id.Value;

    public IDisposable Change(Guid? id)
    {
        var previous = _id.Value;
        _id.Value = id;
        return new DisposeAction(() => _id.Value = previous);
    }
}
