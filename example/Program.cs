/*
 * Example host: an ABP application whose startup module depends on
 * ComponentTrackEntityFrameworkCoreModule and gives EF Core the SQLite provider. It creates the
 * schema in a new database file, then calls each repository's operations once through the
 * repositories that the application resolves, with tenants A and B, and prints a line for each.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;
using Zalvotia.Ics.ComponentTrack.Areas;
using Zalvotia.Ics.ComponentTrack.Clients;
using Zalvotia.Ics.ComponentTrack.EntityFrameworkCore;
using Zalvotia.Ics.ComponentTrack.Nodes;
using Zalvotia.Ics.ComponentTrack.Records;
using Zalvotia.Ics.ComponentTrack.Rfids;

// Pointing the configuration's base path at the output folder makes ABP read the settings files
// found there, and AddAbpDbContext looks up the context's connection string in them.
using var application = await AbpApplicationFactory.CreateAsync<ExampleHostModule>(
    options => options.Configuration.BasePath = AppContext.BaseDirectory);
await application.InitializeAsync();
// Every service below comes from this one scope, so the repositories share a single scoped
// ComponentTrackDbContext and its change tracker.
var scope = application.ServiceProvider.CreateScope();
// The local function reads the scope variable at each call, so reassigning scope further down
// redirects every later Get.
T Get<T>() => scope.ServiceProvider.GetRequiredService<T>();
var database = Get<ComponentTrackDbContext>().Database;
// Deleting first gives each run an empty file, so codes stored by an earlier run cannot refuse
// these inserts; EnsureCreatedAsync then builds the tables from the model.
await database.EnsureDeletedAsync();
await database.EnsureCreatedAsync();
var (tenantA, tenantB) = (Guid.NewGuid(), Guid.NewGuid());
// Change returns a handle that restores the previous tenant on dispose; code outside these using
// blocks runs with no current tenant.
IDisposable Tenant(Guid id) => Get<ICurrentTenant>().Change(id);
string Show(object found) => found == null ? "none" : "found";

var groups = Get<IComponentTrackAreaGroupRepository>();
var group = await groups.InsertAsync(new ComponentTrackAreaGroup());
Console.WriteLine($"Area groups: {(await groups.GetListAsync(includeDetails: true)).Count} listed, by id {Show(await groups.GetAsync(group.Id))}");

var areas = Get<IComponentTrackAreaRepository>();
await areas.InsertAsync(new ComponentTrackArea { TenantId = tenantA, GroupId = group.Id });
using (Tenant(tenantA)) Console.Write($"Area of the group: tenant A {Show(await areas.GetAsync(group.Id, 121.47, 31.23))}");
using (Tenant(tenantB)) Console.WriteLine($", tenant B {Show(await areas.GetAsync(group.Id, 121.47, 31.23))}");

var clients = Get<IComponentTrackClientRepository>();
await clients.InsertAsync(new ComponentTrackClient { TenantId = tenantA, DeviceNo = "R-01" });
await clients.InsertAsync(new ComponentTrackClient { TenantId = tenantA, DeviceNo = "R-02" });
await clients.InsertAsync(new ComponentTrackClient { TenantId = tenantB, DeviceNo = "R-02" });
using (Tenant(tenantB))
{
    // The tests expect a device number to be found whatever the tenant, so R-01 of tenant A shows
    // as found from tenant B.
    Console.WriteLine($"Reader clients from tenant B: R-01 of tenant A {Show(await clients.GetAsync("R-01"))}, " +
                      $"R-02 of both {Show(await clients.GetAsync("R-02"))}, R-99 {Show(await clients.GetAsync("R-99"))}");
}

var nodes = Get<IComponentTrackNodeRepository>();
await nodes.InsertAsync(new ComponentTrackNode { TenantId = tenantA, Code = "TAG-1" });
using (Tenant(tenantA)) Console.Write($"Node TAG-1: tenant A {Show(await nodes.GetAsync("TAG-1"))}");
using (Tenant(tenantB)) Console.WriteLine($", tenant B {Show(await nodes.GetAsync("TAG-1"))}");

// The tests expect the node creating-event handler to refuse, with a UserFriendlyException, a tag
// code already held in any tenant; the repository calls handlers before adding the entity, so
// nothing is written and the catch branch runs.
try
{
    await nodes.InsertAsync(new ComponentTrackNode { TenantId = tenantB, Code = "TAG-1" });
    Console.WriteLine("One node per tag: a second TAG-1 was stored");
}
catch (UserFriendlyException e)
{
    await nodes.InsertAsync(new ComponentTrackNode { TenantId = tenantB, Code = "TAG-2" });
    Console.WriteLine($"One node per tag: TAG-1 for tenant B refused: {e.Message}; free TAG-2 inserted");
}

var records = Get<IComponentTrackRecordRepository>();
await records.InsertAsync(new ComponentTrackRecord { TenantId = tenantA });
await records.InsertAsync(new ComponentTrackRecord { TenantId = tenantB });
using (Tenant(tenantA))
{
    Console.WriteLine($"Movement records of 2 stored: tenant A lists {(await records.GetListAsync()).Count}, " +
                      $"with details {(await records.GetListAsync(includeDetails: true)).Count}");
}

var rfids = Get<IComponentTrackRfidCurrentRepository>();
await rfids.InsertAsync(new ComponentTrackRfidCurrent { Code = "TAG-1" });
// FindAsync leaves the row tracked by the scope's context, so UpdateAsync saves the changed AreaId
// through that same instance.
var current = await rfids.FindAsync(x => x.Code == "TAG-1");
current.AreaId = Guid.NewGuid();
await rfids.UpdateAsync(current);
Console.Write($"Tag state: {(await rfids.GetListAsync()).Count} row for TAG-1, area set to {current.AreaId}");
// A fresh scope brings a fresh context; in the old one, adding a second entity with the tracked
// key TAG-1 would fail in EF Core's change tracker with an InvalidOperationException, which the
// DbUpdateException catch would miss.
scope = application.ServiceProvider.CreateScope();
try
{
    await Get<IComponentTrackRfidCurrentRepository>().InsertAsync(new ComponentTrackRfidCurrent { Code = "TAG-1" });
    Console.WriteLine(", a second row stored");
}
catch (DbUpdateException)
{
    Console.WriteLine(", a second row refused by the database");
}

await application.ShutdownAsync();

[DependsOn(typeof(ComponentTrackEntityFrameworkCoreModule))]
public class ExampleHostModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // AddAbpDbContext calls this action while building the context's options, handing it the
        // configured connection string; the stub keeps only the last action given to Configure.
        Configure<AbpDbContextOptions>(options =>
            options.Configure(configuration => configuration.DbContextOptions.UseSqlite(configuration.ConnectionString)));
    }
}
