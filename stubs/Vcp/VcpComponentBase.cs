// Stand-in for the framework's Blazor component base: localization, object mapping, permissions, messages,
// notifications and error handling for the pages that derive from it.
using System.Net;
using Ixtetor.Vcp.AspNetCore.Components.Messages;
using Ixtetor.Vcp.AspNetCore.Components.Notifications;
using Ixtetor.Vcp.Authorization;
using Ixtetor.Vcp.ObjectMapping;
using Ixtetor.Vcp.Validation;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Ixtetor.Vcp.AspNetCore.Components;

public abstract class VcpComponentBase : ComponentBase
{
    private IStringLocalizer? _localizer;

    [Inject] protected IStringLocalizerFactory StringLocalizerFactory { get; set; } = default!;

    [Inject] protected IObjectMapper ObjectMapper { get; set; } = default!;

    [Inject] protected IPermissionChecker AuthorizationService { get; set; } = default!;

    [Inject] protected IUiMessageService Message { get; set; } = default!;

    [Inject] protected IUiNotificationService Notify { get; set; } = default!;

    protected Type? LocalizationResource { get; set; }

    protected IStringLocalizer L => _localizer ??= StringLocalizerFactory.Create(LocalizationResource ?? GetType());

    /// <summary>
    /// Shows the exception's message in a message box; a validation error lists each failed member below it.
    /// </summary>
    protected virtual async Task HandleErrorAsync(Exception exception)
    {
        var lines = new List<string> { exception.Message };
        if (exception is VcpValidationException validationException)
        {
            lines.AddRange(validationException.ValidationErrors.Select(error => error.ErrorMessage ?? string.Empty));
        }

        await InvokeAsync(() => Message.Error(new MarkupString(string.Join("<br/>", lines.Select(WebUtility.HtmlEncode)))));
    }
}
