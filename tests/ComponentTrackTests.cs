/*
 * One test for each thing the module offers, then the rules they rest on. Each test starts the
 * example's host over its own in-memory SQLite database, kept by one open connection.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities.Events;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.EventBus;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;
using Xunit;
using Zalvotia.Ics.ComponentTrack;
using Zalvotia.Ics.ComponentTrack.Areas;
using Zalvotia.Ics.ComponentTrack.Clients;
using Zalvotia.Ics.ComponentTrack.EntityFrameworkCore;
using Zalvotia.Ics.ComponentTrack.Nodes;
using Zalvotia.Ics.ComponentTrack.Records;
using Zalvotia.Ics.ComponentTrack.Rfids;
using Zalvotia.Ics.PrefabricationYard.EntityFrameworkCore;
using Zalvotia.Ics.SettlingTank.Application.LocalEventHandlers;

namespace Zalvotia.Ics.ComponentTrack.Tests;

/// <summary>
/// xUnit makes a new instance for each test and runs InitializeAsync before it and DisposeAsync
/// after, so each test gets fresh tenant ids and a database of its own.
/// </summary>
public class ComponentTrackTests : IAsyncLifetime
{
    /// <summary>
    /// A shared-cache memory database lives only while some connection to it is open; this
    /// connection holds it while the context opens its own connections by the same name, and the
    /// random name keeps tests apart.
    /// </summary>
    private readonly SqliteConnection _connection = new($"Data Source=ct{Guid.NewGuid():N};Mode=Memory;Cache=Shared");
    private readonly Guid _tenantA = Guid.NewGuid();
    private readonly Guid _tenantB = Guid.NewGuid();
    private IAbpApplicationWithInternalServiceProvider _application;
    private IServiceScope _scope;

    public async Task InitializeAsync()
    {
        _connection.Open();
        // The context gets only the connection string, not this open connection.
        _application = await StartAsync(("Default", _connection.ConnectionString));
        _scope = _application.ServiceProvider.CreateScope();
        await Get<ComponentTrackDbContext>().Database.EnsureCreatedAsync();
    }

    public async Task DisposeAsync()
    {
        _scope.Dispose();
        await _application.ShutdownAsync();
        // The connection is closed last; that drops the memory database once no other connection
        // to it is left open.
        _connection.Dispose();
    }

    private static async Task<IAbpApplicationWithInternalServiceProvider> StartAsync(params (string Name, string Value)[] connectionStrings)
    {
        // Each pair becomes a key such as ConnectionStrings:Default, the section that
        // GetConnectionString reads, and ReplaceConfiguration puts this configuration in place of
        // the host's settings files.
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(connectionStrings
            .Select(c => new KeyValuePair<string, string>("ConnectionStrings:" + c.Name, c.Value))).Build();
        var application = await AbpApplicationFactory.CreateAsync<ExampleHostModule>(
            options => options.Services.ReplaceConfiguration(configuration));
        await application.InitializeAsync();
        return application;
    }

    private T Get<T>() => _scope.ServiceProvider.GetRequiredService<T>();

    private IDisposable Tenant(Guid id) => Get<ICurrentTenant>().Change(id);

    [Fact]
    public async Task Start_loads_the_modules_and_resolves_each_repository_to_its_class()
    {
        // Assert.Subset takes the superset first: the three modules must be among those loaded,
        // and others may load too.
        Assert.Subset(_application.Modules.Select(m => m.Type).ToHashSet(), new HashSet<Type>
        {
            typeof(ComponentTrackDomainModule), typeof(AbpEntityFrameworkCoreModule), typeof(PrefabricationYardEntityFrameworkCoreModule)
        });

        // Some checks go through the generic IRepository types and some through the module's own
        // interfaces, so both kinds of registration are covered.
        Assert.IsType<ComponentTrackAreaGroupRepository>(Get<IRepository<ComponentTrackAreaGroup, Guid>>());
        Assert.IsType<ComponentTrackAreaRepository>(Get<IComponentTrackAreaRepository>());
        Assert.IsType<ComponentTrackClientRepository>(Get<IRepository<ComponentTrackClient>>());
        Assert.IsType<ComponentTrackNodeRepository>(Get<IComponentTrackNodeRepository>());
        Assert.IsType<ComponentTrackRecordRepository>(Get<IComponentTrackRecordRepository>());
        Assert.IsType<ComponentTrackRfidCurrentRepository>(Get<IRepository<ComponentTrackRfidCurrent>>());
        // InsertAsync calls every registered handler, so the single handler found here is the one
        // that refuses a used tag code in the later test.
        Assert.IsType<ComponentTrackNodeLocalEventHandler>(
            Assert.Single(_scope.ServiceProvider.GetServices<ILocalEventHandler<EntityCreatingEventData<ComponentTrackNode>>>()));

        // The fixture gives "Default" alone; a "ComponentTrack" connection string comes first.
        using var named = await StartAsync(("ComponentTrack", "Data Source=named.db"), ("Default", "Data Source=default.db"));
        using var scope = named.ServiceProvider.CreateScope();
        // Reading the connection string opens no connection, so neither file is created; "Default"
        // is also present, which shows the named string wins over it.
        Assert.Equal("Data Source=named.db",
            scope.ServiceProvider.GetRequiredService<ComponentTrackDbContext>().Database.GetConnectionString());
    }

    [Fact]
    public void Schema_maps_each_entity_to_its_prefixed_table()
    {
        var model = Get<ComponentTrackDbContext>().Model;
        // The model's names are sorted before comparing, so the expected list is in sorted order;
        // with the prefix "Ics" the first is IcsComponentTrackAreaGroups.
        Assert.Equal(new[] { "AreaGroups", "Areas", "Clients", "Nodes", "Records", "RfidCurrents" }
                .Select(t => ComponentTrackDbProperties.DbTablePrefix + "ComponentTrack" + t),
            model.GetEntityTypes().Select(e => e.GetTableName()).Order());
        // The tag state's key is the Code column alone, since its base type carries no Id.
        Assert.Equal("Code", Assert.Single(model.FindEntityType(typeof(ComponentTrackRfidCurrent))!.FindPrimaryKey()!.Properties).Name);
    }

    [Fact]
    public async Task Area_groups_insert_list_and_get_by_id()
    {
        var groups = Get<IComponentTrackAreaGroupRepository>();
        var group = await groups.InsertAsync(new ComponentTrackAreaGroup());

        // Area groups carry no tenant, so they are listed with no current tenant set.
        Assert.Equal(group.Id, Assert.Single(await groups.GetListAsync(includeDetails: true)).Id);
        Assert.Equal(group.Id, (await groups.GetAsync(group.Id)).Id);
    }

    [Fact]
    public async Task Area_of_a_group_comes_from_the_current_tenant_or_is_null()
    {
        var areas = Get<IComponentTrackAreaRepository>();
        var groupId = Guid.NewGuid();
        var area = await areas.InsertAsync(new ComponentTrackArea { TenantId = _tenantA, GroupId = groupId });
        // A second area of the same tenant in another group makes the lookup pick by group, not
        // just take the tenant's only row.
        await areas.InsertAsync(new ComponentTrackArea { TenantId = _tenantA, GroupId = Guid.NewGuid() });

        using (Tenant(_tenantA))
        {
            Assert.Equal(area.Id, (await areas.GetAsync(groupId, 121.5, 31.2)).Id);
            // An unknown group gives null rather than an exception.
            Assert.Null(await areas.GetAsync(Guid.NewGuid(), 121.5, 31.2));
        }
        using (Tenant(_tenantB))
        {
            // Tenant B sees no area of tenant A's group.
            Assert.Null(await areas.GetAsync(groupId, 121.5, 31.2));
        }
    }

    [Fact]
    public async Task Client_by_device_number_is_found_in_any_tenant()
    {
        var clients = Get<IComponentTrackClientRepository>();
        var device = await clients.InsertAsync(new ComponentTrackClient { TenantId = _tenantA, DeviceNo = "R-01" });
        await clients.InsertAsync(new ComponentTrackClient { TenantId = _tenantA, DeviceNo = "R-02" });
        await clients.InsertAsync(new ComponentTrackClient { TenantId = _tenantB, DeviceNo = "R-02" });

        using (Tenant(_tenantB))
        {
            Assert.Equal(device.Id, (await clients.GetAsync("R-01")).Id);
            // Both tenants hold R-02, so only the device number is checked: either row would pass.
            Assert.Equal("R-02", (await clients.GetAsync("R-02")).DeviceNo);
            Assert.Null(await clients.GetAsync("R-99"));
        }
    }

    [Fact]
    public async Task Node_by_code_is_found_in_its_own_tenant_only()
    {
        var nodes = Get<IComponentTrackNodeRepository>();
        var node = await nodes.InsertAsync(new ComponentTrackNode { TenantId = _tenantA, Code = "TAG-1" });

        using (Tenant(_tenantA))
        {
            Assert.Equal(node.Id, (await nodes.GetAsync("TAG-1")).Id);
            Assert.Null(await nodes.GetAsync("TAG-2"));
        }
        using (Tenant(_tenantB))
        {
            // Tenant B cannot see tenant A's node, unlike the device numbers in the test above.
            Assert.Null(await nodes.GetAsync("TAG-1"));
        }
    }

    [Fact]
    public async Task A_tag_code_held_by_a_node_of_any_tenant_is_refused()
    {
        var nodes = Get<IComponentTrackNodeRepository>();
        await nodes.InsertAsync(new ComponentTrackNode { TenantId = _tenantA, Code = "TAG-1" });

        // Tenant B is refused although only tenant A holds TAG-1, so the check crosses tenants.
        var refused = await Assert.ThrowsAsync<UserFriendlyException>(
            () => nodes.InsertAsync(new ComponentTrackNode { TenantId = _tenantB, Code = "TAG-1" }));
        Assert.Equal("该标签【TAG-1】已使用，无法再绑定！", refused.Message);

        await nodes.InsertAsync(new ComponentTrackNode { TenantId = _tenantB, Code = "TAG-2" });
        // With the tenant filter off, nodes of both tenants show; exactly TAG-1 and TAG-2 means
        // the refused insert wrote nothing.
        using (Get<IDataFilter>().Disable<IMultiTenant>())
        {
            Assert.Equal(new[] { "TAG-1", "TAG-2" }, (await nodes.GetListAsync()).Select(n => n.Code).Order());
        }
    }

    [Fact]
    public async Task Records_list_only_the_current_tenant_with_or_without_details()
    {
        var records = Get<IComponentTrackRecordRepository>();
        var record = await records.InsertAsync(new ComponentTrackRecord { TenantId = _tenantA });
        await records.InsertAsync(new ComponentTrackRecord { TenantId = _tenantB });

        using (Tenant(_tenantA))
        {
            Assert.Equal(record.Id, Assert.Single(await records.GetListAsync()).Id);
            // With details the list must still hold tenant A's record alone.
            Assert.Equal(record.Id, Assert.Single(await records.GetListAsync(includeDetails: true)).Id);
        }
    }

    [Fact]
    public async Task Tag_state_keeps_one_row_per_code_and_updates_it()
    {
        var rfids = Get<IComponentTrackRfidCurrentRepository>();
        await rfids.InsertAsync(new ComponentTrackRfidCurrent { Code = "TAG-1" });
        var current = await rfids.FindAsync(x => x.Code == "TAG-1");
        var areaId = Guid.NewGuid();
        current.AreaId = areaId;
        await rfids.UpdateAsync(current);

        // AsNoTracking reads the stored row; a tracked query would hand back the instance already
        // in the context, whose AreaId was set in memory.
        Assert.Equal(areaId, Assert.Single(await (await rfids.GetQueryableAsync()).AsNoTracking().ToListAsync()).AreaId);
        // A second scope gives a new context, so the duplicate key reaches the database and fails
        // there as a DbUpdateException instead of in the first context's change tracker.
        using var other = _application.ServiceProvider.CreateScope();
        await Assert.ThrowsAsync<DbUpdateException>(() => other.ServiceProvider
            .GetRequiredService<IComponentTrackRfidCurrentRepository>().InsertAsync(new ComponentTrackRfidCurrent { Code = "TAG-1" }));
    }
}
