/*
 * Stands in for the model conventions of ABP's Volo.Abp.EntityFrameworkCore package, which is
 * not served here. Of this stand-in's base types, only IMultiTenant adds a column of its own.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Volo.Abp.MultiTenancy;

namespace Volo.Abp.EntityFrameworkCore.Modeling;

public static class AbpEntityTypeBuilderExtensions
{
    public static void ConfigureByConvention(this EntityTypeBuilder b)
    {
        if (typeof(IMultiTenant).IsAssignableFrom(b.Metadata.ClrType))
        {
            b.Property(nameof(IMultiTenant.TenantId)).IsRequired(false).HasColumnName(nameof(IMultiTenant.TenantId));
        }
    }
}
