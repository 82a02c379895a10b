/*
 * Lists CMS pages in a server-paged MudTable and lets an authorized user search them, open the
 * create or edit pages, and delete one through a confirmation dialog. Create, update and delete
 * permission flags are read once when the component initializes. The table pulls each page of rows
 * through LoadDataAsync, which combines its paging and sort state with the current search text. A
 * delete is a two-step flow: OpenDeleteDialogAsync remembers the row, then DeletePageAsync removes
 * it and reloads the table.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Threading;
using System.Threading.Tasks;
using Ixtetor.CmsKit.Admin.Pages;
using Ixtetor.Vcp.AspNetCore.Components.Web.Theming.MudBlazor.Layout;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;

[Authorize("CmsKit.Pages")]
[Route("/Cms/Pages")]
[Route("/{culture}/Cms/Pages")]
public partial class PageManagement : CmsKitProMudBlazorComponentBase
{
    private MudTable<PageDto>? _table;
    private MudDialog? _deleteDialog;
    /// <summary>
    /// Holds the row picked in OpenDeleteDialogAsync until CloseDeleteDialogAsync clears it;
    /// DeletePageAsync acts only on this value.
    /// </summary>
    private PageDto? _deletingPage;

    [Parameter]
    public string? Culture { get; set; }

    [Inject]
    protected IPageAdminAppService PageAdminAppService { get; set; } = null!;

    [Inject]
    protected NavigationManager NavigationManager { get; set; } = null!;

    protected bool HasCreatePermission { get; set; }
    protected bool HasUpdatePermission { get; set; }
    protected bool HasDeletePermission { get; set; }

    /// <summary>
    /// Sent with every load, but editing it alone does not refresh the rows until SearchAsync
    /// reloads the table.
    /// </summary>
    private string? _filter;

    protected override async Task OnInitializedAsync()
    {
        await SetPermissionsAsync();
    }

    protected virtual async Task SetPermissionsAsync()
    {
        HasCreatePermission = await AuthorizationService.IsGrantedAsync("CmsKit.Pages.Create");
        HasUpdatePermission = await AuthorizationService.IsGrantedAsync("CmsKit.Pages.Update");
        HasDeletePermission = await AuthorizationService.IsGrantedAsync("CmsKit.Pages.Delete");
    }

    private async Task<TableData<PageDto>> LoadDataAsync(TableState state, CancellationToken cancellationToken)
    {
        // Page index is zero-based, so page 2 with size 10 gives SkipCount 20.
        GetPagesInputDto input = new GetPagesInputDto
        {
            SkipCount = state.Page * state.PageSize,
            MaxResultCount = state.PageSize,
            Sorting = BuildSorting(state),
            Filter = _filter
        };

        var result = await PageAdminAppService.GetListAsync(input);

        return new TableData<PageDto>
        {
            TotalItems = (int)result.TotalCount,
            Items = result.Items
        };
    }

    /// <summary>
    /// Yields null when there is no sort label or direction, the label alone for ascending, and for
    /// example "Title DESC" for descending on "Title".
    /// </summary>
    private static string? BuildSorting(TableState state)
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
        if (_table != null)
        {
            // Reloading calls LoadDataAsync again, picking up the current filter.
            await InvokeAsync(() => _table.ReloadServerData());
        }
    }

    protected virtual async Task OnSearchKeyDown(KeyboardEventArgs e)
    {
        if (e.Key == "Enter")
        {
            await SearchAsync();
        }
    }

    protected virtual Task OpenCreatePageAsync()
    {
        NavigationManager.NavigateTo("Cms/Pages/Create");
        return Task.CompletedTask;
    }

    protected virtual Task OpenEditPageAsync(PageDto page)
    {
        NavigationManager.NavigateTo($"Cms/Pages/Update/{page.Id}");
        return Task.CompletedTask;
    }

    protected virtual async Task OpenDeleteDialogAsync(PageDto page)
    {
        _deletingPage = page;
        if (_deleteDialog != null)
        {
            await InvokeAsync(() => _deleteDialog.ShowAsync());
        }
    }

    protected virtual async Task CloseDeleteDialogAsync()
    {
        _deletingPage = null;
        if (_deleteDialog != null)
        {
            await InvokeAsync(() => _deleteDialog.CloseAsync());
        }
    }

    protected virtual async Task DeletePageAsync()
    {
        // Nothing is deleted when no row was selected.
        if (_deletingPage == null)
        {
            return;
        }

        try
        {
            await PageAdminAppService.DeleteAsync(_deletingPage.Id);
            // The delete runs first, so if it throws, the dialog stays open, the error is handled
            // and the table is not reloaded.
            await CloseDeleteDialogAsync();

            if (_table != null)
            {
                await InvokeAsync(() => _table.ReloadServerData());
            }
        }
        catch (System.Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }
}
