// Stand-in for the framework's MudBlazor UI helpers: a localizer wrapper bound to one resource.
using Microsoft.Extensions.Localization;

namespace Ixtetor.Vcp.MudBlazorUI;

public class VcpMudBlazorMessageLocalizerHelper<TResource>(IStringLocalizer<TResource> localizer)
{
    public string Localize(string key) => localizer[key];
}
