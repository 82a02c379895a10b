/*
 * Runs an admin page that lists tags in a server-paged MudTable and creates, edits and deletes
 * them through three dialogs. Permission flags are read once at initialization. Each dialog flow
 * works the same way: the open method fills its state (NewEntity, EditingEntity with
 * EditingEntityId, or DeletingEntity), the confirm method calls ITagAdminAppService, and on
 * success it closes the dialog and reloads the table. Failures go to HandleErrorAsync and leave
 * the dialog open.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixtetor.CmsKit.Admin.Tags;
using Ixtetor.CmsKit.Localization;
using Ixtetor.CmsKit.Tags;
using Ixtetor.Vcp.MudBlazorUI;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;

[Authorize("CmsKit.Tags")]
public partial class TagManagement
{
    protected VcpMudBlazorMessageLocalizerHelper<CmsKitResource> _localizerHelper;
    private MudTable<TagDto> _table;
    private MudDialog _createDialog;
    private MudDialog _editDialog;
    private MudDialog _deleteDialog;
    private MudForm _createForm;
    private MudForm _editForm;
    /// <summary>
    /// Sent as Filter on every table load. Changing it does not reload by itself; SearchAsync does.
    /// </summary>
    private string _filter;

    [Parameter]
    public string Culture { get; set; }

    [Inject]
    protected ITagAdminAppService AppService { get; set; } = default!;

    [Inject]
    protected IStringLocalizer<CmsKitResource> CmsKitLocalizer { get; set; } = default!;

    protected bool HasCreatePermission { get; set; }

    protected bool HasUpdatePermission { get; set; }

    protected bool HasDeletePermission { get; set; }

    protected TagCreateDto NewEntity { get; set; } = new();

    protected TagUpdateDto EditingEntity { get; set; } = new();

    /// <summary>
    /// The tag id is held here and passed to UpdateAsync together with EditingEntity.
    /// </summary>
    protected Guid EditingEntityId { get; set; }

    protected TagDto DeletingEntity { get; set; }

    protected List<TagDefinitionDto> TagDefinitions { get; set; }

    protected override async Task OnInitializedAsync()
    {
        _localizerHelper = new VcpMudBlazorMessageLocalizerHelper<CmsKitResource>(CmsKitLocalizer);
        await SetPermissionsAsync();
    }

    /// <summary>
    /// The flags are not refreshed later, so changes to grants take effect only when the page
    /// initializes again.
    /// </summary>
    protected virtual async Task SetPermissionsAsync()
    {
        HasCreatePermission = await AuthorizationService
            .IsGrantedAsync("CmsKit.Tags.Create");

        HasUpdatePermission = await AuthorizationService
            .IsGrantedAsync("CmsKit.Tags.Update");

        HasDeletePermission = await AuthorizationService
            .IsGrantedAsync("CmsKit.Tags.Delete");
    }

    /// <summary>
    /// MudTable calls this for each page, sort or reload. Page is zero-based, so page 2 with
    /// PageSize 10 gives SkipCount 20 and MaxResultCount 10.
    /// </summary>
    private async Task<TableData<TagDto>> LoadDataAsync(TableState state, CancellationToken cancellationToken)
    {
        var input = new TagGetListInput
        {
            Filter = _filter,
            SkipCount = state.Page * state.PageSize,
            MaxResultCount = state.PageSize,
            Sorting = BuildSorting(state)
        };

        var result = await AppService.GetListAsync(input);

        return new TableData<TagDto>
        {
            TotalItems = (int)result.TotalCount,
            Items = result.Items
        };
    }

    /// <summary>
    /// For example, SortLabel "Name" descending gives "Name DESC", and ascending gives "Name". No
    /// label or no direction gives null, which leaves the order to the service.
    /// </summary>
    private static string BuildSorting(TableState state)
    {
        if (string.IsNullOrWhiteSpace(state.SortLabel) || state.SortDirection == SortDirection.None)
        {
            return null;
        }

        return state.SortDirection == SortDirection.Descending
            ? $"{state.SortLabel} DESC"
            : state.SortLabel;
    }

    protected virtual async Task SearchAsync()
    {
        if (_table is not null)
        {
            // ReloadServerData runs LoadDataAsync again, which picks up the current _filter.
            await InvokeAsync(() => _table.ReloadServerData());
        }
    }

    protected virtual async Task OnSearchKeyDown(KeyboardEventArgs e)
    {
        // Only Enter starts a search, so typing alone does not query the service.
        if (e.Key == "Enter")
        {
            await SearchAsync();
        }
    }

    protected virtual async Task OpenCreateDialogAsync()
    {
        // A fresh DTO keeps values from an earlier create from carrying over.
        NewEntity = new TagCreateDto();
        TagDefinitions = await AppService.GetTagDefinitionsAsync();

        // This preselects the first definition's EntityType. If the list is empty, EntityType
        // keeps its default.
        if (TagDefinitions.Any())
        {
            NewEntity.EntityType = TagDefinitions.First().EntityType;
        }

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
        // The DTO is reset after closing, so cancelled input is discarded.
        NewEntity = new TagCreateDto();
    }

    protected virtual async Task CreateEntityAsync()
    {
        try
        {
            // The dialog closes only after CreateAsync succeeds. If it throws, the dialog stays
            // open with the user's input.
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

    protected virtual async Task OpenEditDialogAsync(TagDto entity)
    {
        EditingEntityId = entity.Id;
        // The dialog edits this mapped TagUpdateDto rather than the row's TagDto, so the table
        // shows changes only after the reload.
        EditingEntity = ObjectMapper.Map<TagDto, TagUpdateDto>(entity);

        if (_editDialog is not null)
        {
            await InvokeAsync(() => _editDialog.ShowAsync());
        }
    }

    /// <summary>
    /// Unlike the create flow, EditingEntity is not reset here; the next OpenEditDialogAsync
    /// overwrites it.
    /// </summary>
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

    protected virtual async Task OpenDeleteDialogAsync(TagDto entity)
    {
        DeletingEntity = entity;

        if (_deleteDialog is not null)
        {
            await InvokeAsync(() => _deleteDialog.ShowAsync());
        }
    }

    protected virtual async Task CloseDeleteDialogAsync()
    {
        // Clearing the entity first makes a later DeleteEntityAsync call return early until a row
        // is chosen again.
        DeletingEntity = null;
        if (_deleteDialog is not null)
        {
            await InvokeAsync(() => _deleteDialog.CloseAsync());
        }
    }

    protected virtual async Task DeleteEntityAsync()
    {
        // This guards against confirming after the dialog was cancelled or when no row was set.
        if (DeletingEntity is null)
        {
            return;
        }

        try
        {
            await AppService.DeleteAsync(DeletingEntity.Id);
            // If DeleteAsync throws, this is skipped, so DeletingEntity stays set and the delete
            // can be retried.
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
