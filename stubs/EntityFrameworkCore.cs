/*
 * Stands in for ABP's Volo.Abp.EntityFrameworkCore package, which is not served here: the module,
 * the context base with the tenant filter, the context provider, and AddAbpDbContext with the
 * options through which a host gives EF Core its provider and connection string.
 */
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;

namespace Volo.Abp.EntityFrameworkCore;

public class AbpEntityFrameworkCoreModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddTransient(typeof(IDbContextProvider<>), typeof(DbContextProvider<>));
    }
}

public interface IEfCoreDbContext
{
    DbSet<TEntity> Set<TEntity>() where TEntity : class;

    Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
}

// While the IMultiTenant data filter is enabled, IMultiTenant entities are seen by their tenant alone.
public abstract class AbpDbContext<TDbContext> : DbContext, IEfCoreDbContext
    where TDbContext : DbContext
{
    private readonly IServiceProvider _serviceProvider;

    protected bool IsMultiTenantFilterEnabled => _serviceProvider.GetRequiredService<IDataFilter>().IsEnabled<IMultiTenant>();

    protected Guid? CurrentTenantId => _serviceProvider.GetRequiredService<ICurrentTenant>().Id;

    protected AbpDbContext(DbContextOptions<TDbContext> options)
        : base(options)
    {
        // AddDbContext hands the host's services to EF Core through the options.
        _serviceProvider = options.FindExtension<CoreOptionsExtension>()?.ApplicationServiceProvider;
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);

        var configureFilter = typeof(AbpDbContext<TDbContext>)
            .GetMethod(nameof(ConfigureMultiTenantFilter), BindingFlags.Instance | BindingFlags.NonPublic);
        foreach (var entityType in modelBuilder.Model.GetEntityTypes()
                     .Where(t => typeof(IMultiTenant).IsAssignableFrom(t.ClrType)).ToList())
        {
            configureFilter.MakeGenericMethod(entityType.ClrType).Invoke(this, new object[] { modelBuilder });
        }
    }

    private void ConfigureMultiTenantFilter<TEntity>(ModelBuilder modelBuilder)
        where TEntity : class, IMultiTenant
    {
        modelBuilder.Entity<TEntity>()
            .HasQueryFilter(e => !IsMultiTenantFilterEnabled || e.TenantId == CurrentTenantId);
    }
}

public interface IDbContextProvider<TDbContext> : IServiceProviderAccessor
    where TDbContext : IEfCoreDbContext
{
    Task<TDbContext> GetDbContextAsync();
}

// Hands out the context of the current scope; there is no unit of work in this stand-in.
public class DbContextProvider<TDbContext> : IDbContextProvider<TDbContext>
    where TDbContext : IEfCoreDbContext
{
    public IServiceProvider ServiceProvider { get; }

    public DbContextProvider(IServiceProvider serviceProvider)
    {
        ServiceProvider = serviceProvider;
    }

    public Task<TDbContext> GetDbContextAsync()
    {
        return Task.FromResult(ServiceProvider.GetRequiredService<TDbContext>());
    }
}

public class AbpDbContextOptions
{
    internal Action<AbpDbContextConfigurationContext> Configurer { get; private set; }

    public void Configure(Action<AbpDbContextConfigurationContext> action)
    {
        Configurer = action;
    }
}

public class AbpDbContextConfigurationContext
{
    public string ConnectionString { get; init; }

    public DbContextOptionsBuilder DbContextOptions { get; init; }
}

public class AbpDbContextRegistrationOptions
{
    private readonly IServiceCollection _services;

    public AbpDbContextRegistrationOptions(IServiceCollection services)
    {
        _services = services;
    }

    // The entity's IRepository types and the repository's own interfaces resolve to TRepository.
    public void AddRepository<TEntity, TRepository>()
        where TRepository : class
    {
        foreach (var serviceType in typeof(TRepository).GetInterfaces().Append(typeof(TRepository)))
        {
            _services.AddTransient(serviceType, typeof(TRepository));
        }
    }
}

public static class AbpEfCoreServiceCollectionExtensions
{
    public static IServiceCollection AddAbpDbContext<TDbContext>(
        this IServiceCollection services,
        Action<AbpDbContextRegistrationOptions> optionsBuilder)
        where TDbContext : AbpDbContext<TDbContext>
    {
        optionsBuilder(new AbpDbContextRegistrationOptions(services));

        services.AddDbContext<TDbContext>((serviceProvider, builder) =>
        {
            // The connection string that [ConnectionStringName] names, else "Default".
            var configuration = serviceProvider.GetRequiredService<IConfiguration>();
            var name = typeof(TDbContext).GetCustomAttribute<ConnectionStringNameAttribute>()?.Name ?? "Default";
            var connectionString = configuration.GetConnectionString(name) ?? configuration.GetConnectionString("Default");
            serviceProvider.GetRequiredService<IOptions<AbpDbContextOptions>>().Value.Configurer?
                .Invoke(new AbpDbContextConfigurationContext { ConnectionString = connectionString, DbContextOptions = builder });
        });

        // The context's own interfaces, such as IComponentTrackDbContext, resolve to it.
        foreach (var contextType in typeof(TDbContext).GetInterfaces()
                     .Where(i => typeof(IEfCoreDbContext).IsAssignableFrom(i)))
        {
            services.AddTransient(contextType, serviceProvider => serviceProvider.GetRequiredService<TDbContext>());
        }

        return services;
    }
}
