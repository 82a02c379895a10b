/*
 * Admin page that lists FAQ groups in a server-paged MudBlazor table, with dialogs to create, edit
 * and delete them. Permission flags are read once during initialization. The table asks
 * LoadDataAsync for each page, which combines the table's paging and sorting state with the
 * current search text. Each save or delete calls the app service, closes its dialog and then
 * reloads the table. If the call throws, the error goes to HandleErrorAsync and the dialog stays
 * open. Edit and delete remember the chosen row in fields between opening the dialog and
 * confirming.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Ixtetor.CmsKit.Admin.Faqs;
using Ixtetor.Vcp.AspNetCore.Components.Web.Theming.MudBlazor;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;

[Authorize("CmsKit.Faq")]
[Route("/Cms/Faqs/Groups")]
[Route("/{culture}/Cms/Faqs/Groups")]
public partial class FaqGroupManagement : CmsKitProMudBlazorComponentBase
{
    [Parameter] public string Culture { get; set; }

    [Inject] protected IFaqGroupAdminAppService AppService { get; set; } = default!;

    protected bool HasCreatePermission { get; set; }
    protected bool HasUpdatePermission { get; set; }
    protected bool HasDeletePermission { get; set; }

    protected CreateFaqGroupDto NewEntity { get; set; } = new();
    protected UpdateFaqGroupDto EditingEntity { get; set; } = new();
    /// <summary>
    /// Id passed to UpdateAsync together with EditingEntity; set when the edit dialog opens.
    /// </summary>
    protected Guid EditingEntityId { get; set; }

    /// <summary>
    /// Null until the component renders, so each method below checks for null before using these.
    /// </summary>
    private MudTable<FaqGroupWithSectionCountDto> _table = null!;
    private MudDialog _createDialog = null!;
    private MudDialog _editDialog = null!;
    private MudDialog _deleteDialog = null!;
    private MudForm _createForm = null!;
    private MudForm _editForm = null!;
    /// <summary>
    /// Row awaiting delete confirmation; null means no delete is pending.
    /// </summary>
    private FaqGroupWithSectionCountDto? _deletingEntity;
    /// <summary>
    /// Search text sent with every page request; a change only takes effect on the next reload.
    /// </summary>
    private string? _filter;

    protected override async Task OnInitializedAsync()
    {
        await SetPermissionsAsync();
    }

    protected virtual async Task SetPermissionsAsync()
    {
        // The three checks run one after another, and each flag stays false until its check
        // completes.
        HasCreatePermission = await AuthorizationService.IsGrantedAsync("CmsKit.Faq.Create");
        HasUpdatePermission = await AuthorizationService.IsGrantedAsync("CmsKit.Faq.Update");
        HasDeletePermission = await AuthorizationService.IsGrantedAsync("CmsKit.Faq.Delete");
    }

    private async Task<TableData<FaqGroupWithSectionCountDto>> LoadDataAsync(
        TableState state, CancellationToken cancellationToken)
    {
        // Paging is zero-based: page 2 with a page size of 10 skips 20 rows and returns rows 21 to
        // 30.
        var input = new FaqGroupListFilterDto
        {
            Filter = _filter,
            SkipCount = state.Page * state.PageSize,
            MaxResultCount = state.PageSize,
            Sorting = BuildSorting(state)
        };

        var result = await AppService.GetListAsync(input);
        return new TableData<FaqGroupWithSectionCountDto>
        {
            TotalItems = (int)result.TotalCount,
            Items = result.Items
        };
    }

    private static string? BuildSorting(TableState state)
    {
        // With no sort column or a direction of None, no sorting is sent.
        if (string.IsNullOrWhiteSpace(state.SortLabel) || state.SortDirection == SortDirection.None)
        {
            return null;
        }

        // For example, label "Name" sorted descending becomes "Name DESC", and ascending stays
        // "Name".
        return state.SortDirection == SortDirection.Descending
            ? $"{state.SortLabel} DESC"
            : state.SortLabel;
    }

    protected virtual async Task SearchAsync()
    {
        if (_table is not null)
        {
            // Reloading makes the table call LoadDataAsync again with its current state, which
            // picks up the new filter.
            await InvokeAsync(() => _table.ReloadServerData());
        }
    }

    protected virtual async Task OnSearchKeyDown(KeyboardEventArgs e)
    {
        // Only Enter starts a search, so typing does not reload the table on every keystroke.
        if (e.Key == "Enter")
        {
            await SearchAsync();
        }
    }

    protected virtual async Task OpenCreateDialogAsync()
    {
        // A fresh DTO keeps values from an earlier create from showing in the form.
        NewEntity = new CreateFaqGroupDto();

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
    }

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

    protected virtual async Task OpenEditDialogAsync(FaqGroupWithSectionCountDto entity)
    {
        EditingEntityId = entity.Id;
        // The form edits this mapped DTO; the table row itself changes only after the reload that
        // follows a successful update.
        EditingEntity = ObjectMapper.Map<FaqGroupWithSectionCountDto, UpdateFaqGroupDto>(entity);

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

    protected virtual async Task OpenDeleteDialogAsync(FaqGroupWithSectionCountDto entity)
    {
        _deletingEntity = entity;

        if (_deleteDialog is not null)
        {
            await InvokeAsync(() => _deleteDialog.ShowAsync());
        }
    }

    protected virtual async Task CloseDeleteDialogAsync()
    {
        // Cleared first so that a later confirm without reopening the dialog does nothing.
        _deletingEntity = null;

        if (_deleteDialog is not null)
        {
            await InvokeAsync(() => _deleteDialog.CloseAsync());
        }
    }

    protected virtual async Task ConfirmDeleteAsync()
    {
        if (_deletingEntity is null)
        {
            return;
        }

        try
        {
            // If this throws, _deletingEntity stays set and the dialog stays open, so confirming
            // again retries the same row.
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
}
