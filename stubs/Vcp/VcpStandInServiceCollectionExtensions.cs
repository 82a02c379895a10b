// Stand-in for the framework's module registration: registers the framework stand-ins' services.
using Ixtetor.Vcp.AspNetCore.Components.Messages;
using Ixtetor.Vcp.AspNetCore.Components.Notifications;
using Ixtetor.Vcp.Authorization;
using Ixtetor.Vcp.GlobalFeatures;
using Ixtetor.Vcp.Guids;
using Ixtetor.Vcp.ObjectMapping;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Ixtetor.Vcp;

public static class VcpStandInServiceCollectionExtensions
{
    /// <summary>
    /// Registers the framework stand-ins: object mapping, permissions (granted in "GrantedPermissions") and the
    /// policies behind [Authorize], messages, notifications, GUIDs, and the global features read from
    /// "GlobalFeatures".
    /// </summary>
    public static IServiceCollection AddVcpStandIns(this IServiceCollection services, IConfiguration configuration)
    {
        GlobalFeatureManager.Instance.Configure(configuration.GetSection("GlobalFeatures"));

        services.AddAuthorizationCore();
        services.AddSingleton<IAuthorizationPolicyProvider, PermissionPolicyProvider>();
        services.AddSingleton<IAuthorizationHandler, PermissionHandler>();
        services.AddSingleton<IPermissionChecker>(new ConfigurationPermissionChecker(configuration));
        services.AddScoped<IObjectMapper, MapperBaseObjectMapper>();
        services.AddScoped<IUiMessageService, MudUiMessageService>();
        services.AddScoped<IUiNotificationService, MudUiNotificationService>();
        services.AddSingleton<IGuidGenerator, SimpleGuidGenerator>();
        return services;
    }
}
