/*
 * Lists shortened-URL forwarding rules in a server-paged MudBlazor table and creates, edits and
 * deletes them through the injected app service. Permission flags for those three actions are read
 * when the page initializes. A successful create, update or delete closes its dialog and then
 * reloads the table. Any exception from those steps goes to HandleErrorAsync. Both dialogs share
 * RegexTestInput and RegexTestOutput, which the field-change handlers refresh through
 * TestRegexAsync so a regex rule can be tried against sample input before it is saved.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Options;
using MudBlazor;
using System;
using System.Threading;
using System.Threading.Tasks;
using Ixtetor.CmsKit.Admin.UrlShorting;
using Ixtetor.CmsKit.Public.UrlShorting;
using Ixtetor.Vcp.AspNetCore.Components.Web.Theming.MudBlazor.Layout;
using PageHeader = Ixtetor.Vcp.AspNetCore.Components.Web.Theming.MudBlazor.Layout.PageHeader;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;

[Authorize("CmsKit.UrlShorting")]
[Route("/Cms/UrlShorting")]
[Route("/{culture}/Cms/UrlShorting")]
public partial class UrlForwardingManagement
{
    /// <summary>
    /// Bound from the {culture} segment of the second route template.
    /// </summary>
    [Parameter]
    public string? Culture
    {
        get;
        set;
    }
    
    [Inject] 
    protected IUrlShortingAdminAppService AppService
    {
        get; 
        set;
    } = default!;

    /// <summary>
    /// Supplies RegexIgnoreCase, which decides how the regex preview treats letter case.
    /// </summary>
    [Inject] 
    protected IOptions<UrlShortingOptions> Options
    {
        get; 
        set;
    } = default!;
    
    protected bool HasCreatePermission { get; set; }
    protected bool HasUpdatePermission { get; set; }
    protected bool HasDeletePermission { get; set; }
    protected CreateShortenedUrlDto NewEntity { get; set; } = new();
    protected UpdateShortenedUrlDto EditingEntity { get; set; } = new();
    /// <summary>
    /// EditingSource and EditingIsRegex are kept outside EditingEntity because the update DTO is
    /// only given a Target. The source and regex flag of an existing rule are shown but never sent
    /// back.
    /// </summary>
    protected string EditingSource { get; set; } = string.Empty;
    protected Guid EditingEntityId { get; set; }
    protected bool EditingIsRegex { get; set; }
    /// <summary>
    /// Shared by the create and edit dialogs, and cleared whenever either of them opens.
    /// </summary>
    protected string? RegexTestInput { get; set; }
    protected string? RegexTestOutput { get; set; }
    /// <summary>
    /// Set to "mud-error-text" on no match, to "d-none" to hide a blank result, and to empty for a
    /// real result.
    /// </summary>
    protected string? RegexOutputCssClass { get; set; }

    /// <summary>
    /// Component references stay null until the page renders, so every use below checks them for
    /// null first.
    /// </summary>
    private MudTable<ShortenedUrlDto> _table = null!;
    private MudDialog _createDialog = null!;
    private MudDialog _editDialog = null!;
    private MudDialog _deleteDialog = null!;
    private MudForm _createForm = null!;
    private MudForm _editForm = null!;
    /// <summary>
    /// Sent as ShortenedUrlFilter on every page load; changing it has no effect until SearchAsync
    /// reloads the table.
    /// </summary>
    private string? _filter;
    /// <summary>
    /// Set when the delete dialog opens and cleared when it closes; DeleteEntityAsync does nothing
    /// while it is null.
    /// </summary>
    private ShortenedUrlDto? _deletingEntity;

    protected override async Task OnInitializedAsync()
    {
        await SetPermissionsAsync();
    }

    protected virtual async Task SetPermissionsAsync()
    {
        HasCreatePermission = await AuthorizationService.IsGrantedAsync("CmsKit.UrlShorting.Create");
        HasUpdatePermission = await AuthorizationService.IsGrantedAsync("CmsKit.UrlShorting.Update");
        HasDeletePermission = await AuthorizationService.IsGrantedAsync("CmsKit.UrlShorting.Delete");
    }

    private async Task<TableData<ShortenedUrlDto>> LoadDataAsync(TableState state, CancellationToken cancellationToken)
    {
        // Page is zero-based: page 2 with page size 10 gives SkipCount 20 and MaxResultCount 10.
        var input = new GetShortenedUrlListInput
        {
            ShortenedUrlFilter = _filter,
            SkipCount = state.Page * state.PageSize,
            MaxResultCount = state.PageSize,
            Sorting = BuildSorting(state)
        };

        var result = await AppService.GetListAsync(input);

        // TotalCount is narrowed to int because TableData expects an int count.
        return new TableData<ShortenedUrlDto>
        {
            TotalItems = (int)result.TotalCount,
            Items = result.Items
        };
    }

    /// <summary>
    /// Returns null, leaving order to the server, when there is no sort label or no direction.
    /// Label "Source" sorted descending gives "Source DESC"; ascending gives just "Source".
    /// </summary>
    private static string? BuildSorting(TableState state)
    {
        if (string.IsNullOrWhiteSpace(state.SortLabel) || state.SortDirection == SortDirection.None)
        {
            return null;
        }

        return state.SortDirection == SortDirection.Ascending
            ? state.SortLabel
            : $"{state.SortLabel} DESC";
    }

    protected virtual async Task SearchAsync()
    {
        if (_table is not null)
        {
            // The reload is wrapped in InvokeAsync so it runs on the component's synchronization
            // context.
            await InvokeAsync(() => _table.ReloadServerData());
        }
    }

    protected virtual async Task OnSearchKeyDown(KeyboardEventArgs e)
    {
        // Only the Enter key triggers a search; other keys are ignored.
        if (e.Key == "Enter")
        {
            await SearchAsync();
        }
    }

    protected virtual async Task OpenCreateDialogAsync()
    {
        // Resets the entity and the preview before showing, so values from an earlier create don't
        // carry over.
        NewEntity = new CreateShortenedUrlDto();
        RegexTestInput = null;
        RegexTestOutput = null;

        if (_createDialog is not null)
        {
            await InvokeAsync(() => _createDialog.ShowAsync());
        }
    }

    protected virtual async Task CloseCreateDialogAsync()
    {
        if (_createDialog is not null)
        {
            await InvokeAsync(() => _createDialog.CloseAsync());
        }

        // Resetting after closing discards anything typed into a cancelled dialog.
        NewEntity = new CreateShortenedUrlDto();
    }

    /// <summary>
    /// Steps run in order: create, close, reload. If CreateAsync throws, the dialog stays open with
    /// its input intact.
    /// </summary>
    protected virtual async Task CreateEntityAsync()
    {
        try
        {
            await AppService.CreateAsync(NewEntity);
            await CloseCreateDialogAsync();

            if (_table is not null)
            {
                await InvokeAsync(() => _table.ReloadServerData());
            }
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }

    protected virtual async Task OpenEditDialogAsync(ShortenedUrlDto entity)
    {
        // Copies the row's values into the edit state; the row object itself is not changed while
        // editing.
        EditingEntityId = entity.Id;
        EditingSource = entity.Source;
        EditingIsRegex = entity.IsRegex;

        EditingEntity = new UpdateShortenedUrlDto
        {
            Target = entity.Target
        };

        RegexTestInput = null;
        RegexTestOutput = null;

        if (_editDialog is not null)
        {
            await InvokeAsync(() => _editDialog.ShowAsync());
        }
    }

    protected virtual async Task CloseEditDialogAsync()
    {
        if (_editDialog is not null)
        {
            await InvokeAsync(() => _editDialog.CloseAsync());
        }
    }

    protected virtual async Task UpdateEntityAsync()
    {
        try
        {
            // Sends only the target together with the id; the source and the regex flag cannot be
            // changed here.
            await AppService.UpdateAsync(EditingEntityId, EditingEntity);
            await CloseEditDialogAsync();

            if (_table is not null)
            {
                await InvokeAsync(() => _table.ReloadServerData());
            }
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }

    protected virtual async Task OpenDeleteDialogAsync(ShortenedUrlDto entity)
    {
        _deletingEntity = entity;

        if (_deleteDialog is not null)
        {
            await InvokeAsync(() => _deleteDialog.ShowAsync());
        }
    }

    protected virtual async Task CloseDeleteDialogAsync()
    {
        // Cleared before the dialog closes, so a late delete call finds nothing to delete.
        _deletingEntity = null;

        if (_deleteDialog is not null)
        {
            await InvokeAsync(() => _deleteDialog.CloseAsync());
        }
    }

    protected virtual async Task DeleteEntityAsync()
    {
        if (_deletingEntity is null)
        {
            return;
        }

        try
        {
            // If DeleteAsync throws, the dialog stays open and _deletingEntity is kept, so a retry
            // deletes the same row.
            await AppService.DeleteAsync(_deletingEntity.Id);
            await CloseDeleteDialogAsync();

            if (_table is not null)
            {
                await InvokeAsync(() => _table.ReloadServerData());
            }
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }

    /// <summary>
    /// Each change handler first stores the new value, then re-runs the preview so the output
    /// follows every edit.
    /// </summary>
    protected virtual Task OnNewEntitySourceChangedAsync(string value)
    {
        NewEntity.Source = value;
        return TestRegexAsync(isCreate: true);
    }

    protected virtual Task OnNewEntityTargetChangedAsync(string value)
    {
        NewEntity.Target = value;
        return TestRegexAsync(isCreate: true);
    }

    protected virtual Task OnEditingTargetChangedAsync(string value)
    {
        EditingEntity.Target = value;
        return TestRegexAsync(isCreate: false);
    }

    /// <summary>
    /// isCreate selects which dialog's rule (NewEntity or the edit state) the sample is tested
    /// against.
    /// </summary>
    protected virtual Task OnRegexTestInputChangedAsync(string value, bool isCreate)
    {
        RegexTestInput = value;
        return TestRegexAsync(isCreate);
    }

    protected virtual Task TestRegexAsync(bool isCreate)
    {
        // No preview is computed when the chosen rule is not a regex or the sample input is blank;
        // the previous output stays as it was.
        if ((isCreate && !NewEntity.IsRegex) ||
            (!isCreate && !EditingIsRegex) ||
            string.IsNullOrWhiteSpace(RegexTestInput))
        {
            return Task.CompletedTask;
        }

        var source = isCreate ? NewEntity.Source : EditingSource;
        var target = isCreate ? NewEntity.Target : EditingEntity.Target;

        // The test follows the configured RegexIgnoreCase setting, so its result matches the case
        // handling configured for rules. A missing source, or one that is not yet a valid pattern,
        // counts as no match.
        System.Text.RegularExpressions.Match match;
        try
        {
            match = Options.Value.RegexIgnoreCase
                ? System.Text.RegularExpressions.Regex.Match(RegexTestInput, source, System.Text.RegularExpressions.RegexOptions.IgnoreCase)
                : System.Text.RegularExpressions.Regex.Match(RegexTestInput, source);
        }
        catch (ArgumentException)
        {
            match = System.Text.RegularExpressions.Match.Empty;
        }

        if (!match.Success)
        {
            // A failed match shows the localized NoMatch text styled as an error.
            RegexTestOutput = L["NoMatch"];
            RegexOutputCssClass = "mud-error-text";
            return Task.CompletedTask;
        }

        // A match with a blank target has nothing to show, so the output is emptied and hidden.
        if (target.IsNullOrWhiteSpace())
        {
            RegexTestOutput = string.Empty;
            RegexOutputCssClass = "d-none";
            return Task.CompletedTask;
        }

        // Result expands substitutions in the target. For source ^/old/(.*)$, target /new/$1 and
        // input /old/page, the output is /new/page.
        RegexTestOutput = match.Result(target!);
        RegexOutputCssClass = string.Empty;

        return Task.CompletedTask;
    }
}
