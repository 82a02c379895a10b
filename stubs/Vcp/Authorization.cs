// Stand-in for the framework's permission system: a permission is granted when configuration lists it
// under "GrantedPermissions"; [Authorize("name")] policies and IsGrantedAsync both ask this one checker.
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;

namespace Ixtetor.Vcp.Authorization;

public interface IPermissionChecker
{
    Task<bool> IsGrantedAsync(string name);
}

public class ConfigurationPermissionChecker(IConfiguration configuration) : IPermissionChecker
{
    public Task<bool> IsGrantedAsync(string name) =>
        Task.FromResult(configuration.GetSection("GrantedPermissions").Get<string[]>()?.Contains(name) == true);
}

public class PermissionRequirement(string name) : IAuthorizationRequirement
{
    public string Name { get; } = name;
}

/// <summary>
/// Makes a policy for any permission name that has no policy of its own.
/// </summary>
public class PermissionPolicyProvider(IOptions<AuthorizationOptions> options) : DefaultAuthorizationPolicyProvider(options)
{
    public override async Task<AuthorizationPolicy?> GetPolicyAsync(string policyName) =>
        await base.GetPolicyAsync(policyName)
        ?? new AuthorizationPolicyBuilder().AddRequirements(new PermissionRequirement(policyName)).Build();
}

public class PermissionHandler(IPermissionChecker permissionChecker) : AuthorizationHandler<PermissionRequirement>
{
    protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, PermissionRequirement requirement)
    {
        if (await permissionChecker.IsGrantedAsync(requirement.Name))
        {
            context.Succeed(requirement);
        }
    }
}
