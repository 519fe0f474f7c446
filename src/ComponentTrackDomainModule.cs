/*
 * The component-tracking domain module, and the table prefix and schema of its tables.
 */
using Volo.Abp.Modularity;

namespace Zalvotia.Ics.ComponentTrack;

public class ComponentTrackDomainModule : AbpModule
{
}

public static class ComponentTrackDbProperties
{
    public static string DbTablePrefix { get; set; } = "Ics";

    /// <summary>
    /// Null places the tables in the provider's default schema.
    /// </summary>
    public static string DbSchema { get; set; } = null;
}
