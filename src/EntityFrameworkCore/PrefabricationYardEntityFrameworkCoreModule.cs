/*
 * The prefabrication-yard EF Core module that ComponentTrackEntityFrameworkCoreModule depends on.
 * This module registers nothing of its own here.
 */
using Volo.Abp.Modularity;

namespace Zalvotia.Ics.PrefabricationYard.EntityFrameworkCore;

public class PrefabricationYardEntityFrameworkCoreModule : AbpModule
{
}
