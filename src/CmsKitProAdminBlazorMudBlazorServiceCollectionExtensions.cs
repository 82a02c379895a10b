using Ixtetor.Vcp.DependencyInjection;
using Ixtetor.Vcp.Mapperly;
using Microsoft.Extensions.DependencyInjection;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor;

public static class CmsKitProAdminBlazorMudBlazorServiceCollectionExtensions
{
    /// <summary>
    /// Registers this library's parts as scoped: each Mapperly mapper under its MapperBase type, where the
    /// object mapper looks for it, and each IScopedDependency class under its own type.
    /// </summary>
    public static IServiceCollection AddCmsKitProAdminBlazorMudBlazor(this IServiceCollection services)
    {
        foreach (var type in typeof(CmsKitProMudBlazorComponentBase).Assembly.GetTypes().Where(t => t is { IsClass: true, IsAbstract: false }))
        {
            if (type.BaseType is { IsGenericType: true } baseType && baseType.GetGenericTypeDefinition() == typeof(MapperBase<,>))
            {
                services.AddScoped(baseType, type);
            }

            if (typeof(IScopedDependency).IsAssignableFrom(type))
            {
                services.AddScoped(type);
            }
        }

        return services;
    }
}
