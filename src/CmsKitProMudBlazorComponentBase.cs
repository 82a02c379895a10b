using Ixtetor.CmsKit.Localization;
using Ixtetor.Vcp.AspNetCore.Components;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor;

/// <summary>
/// Base of the CMS admin pages: the framework's component base, localized with <see cref="CmsKitResource"/>.
/// </summary>
public abstract class CmsKitProMudBlazorComponentBase : VcpComponentBase
{
    protected CmsKitProMudBlazorComponentBase()
    {
        LocalizationResource = typeof(CmsKitResource);
    }
}
