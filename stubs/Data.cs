/*
 * Stands in for ABP's Volo.Abp.Data package, which is not served here: the attribute that names a
 * context's connection string, and the data filter that a block of code can switch off.
 */
using System.Collections.Concurrent;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Data;

public class ConnectionStringNameAttribute : Attribute
{
    public string Name { get; }

    public ConnectionStringNameAttribute(string name)
    {
        Name = name;
    }
}

public interface IDataFilter
{
    IDisposable Disable<TFilter>() where TFilter : class;

    bool IsEnabled<TFilter>() where TFilter : class;
}

// Each filter is enabled unless the current async flow has disabled it.
public class DataFilter : IDataFilter, ISingletonDependency
{
    private readonly ConcurrentDictionary<Type, AsyncLocal<bool>> _disabled = new();

    public IDisposable Disable<TFilter>() where TFilter : class
    {
        var disabled = _disabled.GetOrAdd(typeof(TFilter), _ => new AsyncLocal<bool>());
        var previous = disabled.Value;
        disabled.Value = true;
        return new DisposeAction(() => disabled.Value = previous);
    }

    public bool IsEnabled<TFilter>() where TFilter : class
    {
        return !_disabled.TryGetValue(typeof(TFilter), out var disabled) || !disabled.Value;
    }
}
