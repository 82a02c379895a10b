/*
 * Builds and runs the admin web host. It registers Razor components with interactive server
 * rendering, authorization, MudBlazor, localization and the CMS services, then maps static assets,
 * a media download endpoint and the component tree, including the library's page assembly. The
 * authorization result handler registered below always calls the next delegate, so a refused
 * request still reaches the router.
 */
using Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor;
using Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Host.Components;
using Ixtetor.CmsKit.Server;
using Ixtetor.Vcp;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Authorization.Policy;
using MudBlazor.Services;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();

builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddCascadingAuthenticationState();
builder.Services.AddAuthorization();
builder.Services.AddMudServices();
builder.Services.AddLocalization();
builder.Services.AddVcpStandIns(builder.Configuration);
builder.Services.AddCmsKitServerStandIn(builder.Configuration);
builder.Services.AddCmsKitProAdminBlazorMudBlazor();
// A page whose permission is refused renders AuthorizeRouteView's "not authorized" text instead of a challenge.
builder.Services.AddSingleton<IAuthorizationMiddlewareResultHandler, RenderNotAuthorizedResultHandler>();

var app = builder.Build();

// Antiforgery comes after authorization, the order ASP.NET Core requires when both are used.
app.UseAuthorization();
app.UseAntiforgery();
app.MapStaticAssets();
// Only Guid ids match this route. An id that GetContent doesn't resolve gives 404.
app.MapGet("/api/cms-kit/media/{id:guid}", (Guid id, MediaDescriptorAdminAppService media) =>
    media.GetContent(id) is { } file ? Results.File(file.Content, file.ContentType) : Results.NotFound());
// Without the extra assembly, the router would not find the library's routable pages.
app.MapRazorComponents<App>()
    .AddInteractiveServerRenderMode()
    .AddAdditionalAssemblies(typeof(CmsKitProMudBlazorComponentBase).Assembly);

app.Run();

class RenderNotAuthorizedResultHandler : IAuthorizationMiddlewareResultHandler
{
    public Task HandleAsync(RequestDelegate next, HttpContext context, AuthorizationPolicy policy, PolicyAuthorizationResult authorizeResult) =>
        next(context);
}
