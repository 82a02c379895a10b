/*
 * Runs an admin page for polls: a server-paged table, create, edit, delete and result dialogs, and
 * an editor for the poll's answer options. The table pulls each page through LoadDataAsync, which
 * reads the current filter and sort state, so searching only has to reload the table. The create
 * and edit dialogs share one PollOptions list and keep their dates in nullable fields. On save,
 * those values are copied into the DTO, the service is called, the dialog closes and the table
 * reloads. Permission flags are resolved once during initialization.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Ixtetor.CmsKit.Admin.Polls;
using Ixtetor.CmsKit.Localization;
using Ixtetor.Vcp.AspNetCore.Components;
using Ixtetor.Vcp.Guids;
using Ixtetor.Vcp.MudBlazorUI;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;

public partial class PollManagement : CmsKitProMudBlazorComponentBase
{
    /// <summary>
    /// Built in OnInitializedAsync from CmsKitLocalizer, so it is null until the component has
    /// initialized.
    /// </summary>
    protected VcpMudBlazorMessageLocalizerHelper<CmsKitResource> _localizerHelper;

    private MudTable<PollDto> _table = default!;
    private MudDialog _createDialog = default!;
    private MudDialog _editDialog = default!;
    private MudDialog _deleteDialog = default!;
    private MudDialog _resultDialog = default!;
    private MudForm _createForm = default!;
    private MudForm _editForm = default!;
    private PollDto? _deletingEntity;
    private string? _filter;
    /// <summary>
    /// These nullable dates are bound to the dialog pickers and copied into the DTO only on save; a
    /// cleared start date falls back to DateTime.Now at that point.
    /// </summary>
    private DateTime? _newStartDate;
    private DateTime? _newEndDate;
    private DateTime? _newResultShowingEndDate;
    private DateTime? _editStartDate;
    private DateTime? _editEndDate;
    private DateTime? _editResultShowingEndDate;

    [Parameter]
    public string? Culture { get; set; }

    [Inject]
    protected IPollAdminAppService AppService { get; set; } = default!;

    [Inject]
    protected IGuidGenerator GuidGenerator { get; set; } = default!;

    [Inject]
    protected IJSRuntime JsRuntime { get; set; } = default!;

    [Inject]
    protected IStringLocalizer<CmsKitResource> CmsKitLocalizer { get; set; } = default!;

    protected CreatePollDto NewEntity { get; set; } = new CreatePollDto();

    protected UpdatePollDto EditingEntity { get; set; } = new UpdatePollDto();

    protected bool HasCreatePermission { get; set; }

    protected bool HasUpdatePermission { get; set; }

    protected bool HasDeletePermission { get; set; }

    protected Guid EditingEntityId { get; set; }

    protected IReadOnlyList<PollWidgetDto> Widgets { get; set; } = Array.Empty<PollWidgetDto>();

    /// <summary>
    /// Shared by both the create and edit dialogs. The option methods keep the Order values
    /// contiguous from 1, and the reordering code depends on that.
    /// </summary>
    protected List<PollOptionDto> PollOptions { get; set; } = new List<PollOptionDto>();

    /// <summary>
    /// Text of the option being typed; AddNewOptionsAsync turns it into an option and then clears
    /// it.
    /// </summary>
    protected string NewOption { get; set; }

    protected GetResultDto PollResultDetails { get; set; } = new GetResultDto();

    protected override async Task OnInitializedAsync()
    {
        _localizerHelper = new VcpMudBlazorMessageLocalizerHelper<CmsKitResource>(CmsKitLocalizer);
        // The three permission flags are fetched here once, so a change to a user's grants is not
        // seen until the page initializes again.
        await SetPermissionsAsync();
    }

    protected virtual async Task SetPermissionsAsync()
    {
        HasCreatePermission = await AuthorizationService.IsGrantedAsync("CmsKit.Poll.Create");
        HasUpdatePermission = await AuthorizationService.IsGrantedAsync("CmsKit.Poll.Update");
        HasDeletePermission = await AuthorizationService.IsGrantedAsync("CmsKit.Poll.Delete");
    }

    private async Task<TableData<PollDto>> LoadDataAsync(TableState state, System.Threading.CancellationToken cancellationToken)
    {
        // The table's page index is zero-based, so with PageSize 10 the page at index 2 gives
        // SkipCount 20 and MaxResultCount 10.
        var input = new GetPollListInput
        {
            Filter = _filter,
            SkipCount = state.Page * state.PageSize,
            MaxResultCount = state.PageSize,
            Sorting = BuildSorting(state)
        };

        var pagedResult = await AppService.GetListAsync(input);

        return new TableData<PollDto>
        {
            TotalItems = (int)pagedResult.TotalCount,
            Items = pagedResult.Items
        };
    }

    private static string? BuildSorting(TableState state)
    {
        // A null sort string leaves the ordering to the service's default.
        if (string.IsNullOrWhiteSpace(state.SortLabel) || state.SortDirection == SortDirection.None)
        {
            return null;
        }

        // For example, a label of "Name" sorted descending becomes "Name DESC", while an ascending
        // sort passes the label alone.
        return state.SortDirection switch
        {
            SortDirection.Descending => state.SortLabel + " DESC",
            _ => state.SortLabel
        };
    }

    protected virtual async Task SearchAsync()
    {
        if (_table is not null)
        {
            // ReloadServerData calls LoadDataAsync again, which picks up the current _filter.
            await InvokeAsync(_table.ReloadServerData);
        }
    }

    protected virtual async Task OnSearchKeyDown(KeyboardEventArgs e)
    {
        if (e.Key == "Enter")
        {
            await SearchAsync();
        }
    }

    protected virtual async Task GetWidgetsAsync()
    {
        // Reloaded each time a create or edit dialog opens, so the widget list is refreshed per
        // dialog.
        Widgets = (await AppService.GetWidgetsAsync()).Items;
    }

    protected virtual Task OnQuestionTextChangedAsync(string value, bool isCreateModal)
    {
        // The name is derived from the question by lower-casing it and replacing spaces only, so
        // "Best Color Ever" becomes "best-color-ever". Other punctuation is kept, and any name
        // typed earlier is overwritten.
        var name = value.ToLower().Replace(" ", "-");

        if (isCreateModal)
        {
            NewEntity.Question = value;
            NewEntity.Name = name;
        }
        else
        {
            EditingEntity.Question = value;
            EditingEntity.Name = name;
        }

        return Task.CompletedTask;
    }

    protected virtual async Task OpenCreateDialogAsync()
    {
        await GetWidgetsAsync();

        // Path.GetRandomFileName returns an 8.3-style name. After the dot is removed, 11
        // characters remain, of which the first 8 become the code.
        NewEntity = new CreatePollDto
        {
            StartDate = DateTime.Now,
            Code = Path.GetRandomFileName().Replace(".", string.Empty).Substring(0, 8)
        };
        _newStartDate = NewEntity.StartDate;
        _newEndDate = null;
        _newResultShowingEndDate = null;

        // Clearing here ensures options left over from a previous edit session don't show up in a
        // new poll.
        PollOptions.Clear();
        NewOption = string.Empty;

        if (_createDialog is not null)
        {
            await InvokeAsync(() => _createDialog.ShowAsync());
        }
    }

    protected virtual async Task CloseCreateDialogAsync()
    {
        PollOptions.Clear();
        if (_createDialog is not null)
        {
            await InvokeAsync(() => _createDialog.CloseAsync());
        }
    }

    protected virtual async Task CreateEntityAsync()
    {
        try
        {
            // The check runs before anything is copied. Returning here keeps the dialog open, so
            // the user can add more options.
            if (PollOptions.Count < 2)
            {
                await Message.Warn(L["Poll:YouShouldCreateAtLeastTwoOptions"]);
                return;
            }
            NewEntity.StartDate = _newStartDate ?? DateTime.Now;
            NewEntity.EndDate = _newEndDate;
            NewEntity.ResultShowingEndDate = _newResultShowingEndDate;
            // The Collection wraps PollOptions rather than snapshotting it, so the DTO reflects
            // the list as it stands when the call is made.
            NewEntity.PollOptions = new Collection<PollOptionDto>(PollOptions);
            await AppService.CreateAsync(NewEntity);

            await CloseCreateDialogAsync();

            if (_table is not null)
            {
                await InvokeAsync(_table.ReloadServerData);
            }
        }
        catch (Exception ex)
        {
            // On failure the dialog stays open with its input intact, and the error is reported
            // through the base class handler.
            await HandleErrorAsync(ex);
        }
    }

    protected virtual async Task OpenEditDialogAsync(PollDto entity)
    {
        await GetWidgetsAsync();

        var poll = await AppService.GetAsync(entity.Id);
        EditingEntityId = entity.Id;
        // The edit DTO is mapped from the detailed poll, because the PollDto row does not carry
        // its options.
        EditingEntity = ObjectMapper.Map<PollWithDetailsDto, UpdatePollDto>(poll);
        // ToList gives the dialog its own list to add to and remove from, but it holds the same
        // option objects, so reordering changes those objects directly.
        PollOptions = EditingEntity.PollOptions.ToList();
        _editStartDate = EditingEntity.StartDate;
        _editEndDate = EditingEntity.EndDate;
        _editResultShowingEndDate = EditingEntity.ResultShowingEndDate;
        NewOption = string.Empty;

        if (_editDialog is not null)
        {
            await InvokeAsync(() => _editDialog.ShowAsync());
        }
    }

    protected virtual async Task CloseEditDialogAsync()
    {
        PollOptions.Clear();
        if (_editDialog is not null)
        {
            await InvokeAsync(() => _editDialog.CloseAsync());
        }
    }

    protected virtual async Task UpdateEntityAsync()
    {
        try
        {
            if (PollOptions.Count < 2)
            {
                await Message.Warn(L["Poll:YouShouldCreateAtLeastTwoOptions"]);
                return;
            }
            // The same start-date fallback as in the create path applies here.
            EditingEntity.StartDate = _editStartDate ?? DateTime.Now;
            EditingEntity.EndDate = _editEndDate;
            EditingEntity.ResultShowingEndDate = _editResultShowingEndDate;
            EditingEntity.PollOptions = new Collection<PollOptionDto>(PollOptions);
            await AppService.UpdateAsync(EditingEntityId, EditingEntity);

            await CloseEditDialogAsync();

            if (_table is not null)
            {
                await InvokeAsync(_table.ReloadServerData);
            }
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }

    protected virtual async Task OpenDeleteDialogAsync(PollDto entity)
    {
        // The row is kept until it is confirmed or the dialog closes, which resets it to null.
        _deletingEntity = entity;

        if (_deleteDialog is not null)
        {
            await InvokeAsync(() => _deleteDialog.ShowAsync());
        }
    }

    protected virtual async Task CloseDeleteDialogAsync()
    {
        _deletingEntity = null;

        if (_deleteDialog is not null)
        {
            await InvokeAsync(() => _deleteDialog.CloseAsync());
        }
    }

    protected virtual async Task ConfirmDeleteAsync()
    {
        // Guards against a confirm arriving after the dialog was closed and the pending row was
        // cleared.
        if (_deletingEntity is null)
        {
            return;
        }

        try
        {
            await AppService.DeleteAsync(_deletingEntity.Id);

            await CloseDeleteDialogAsync();

            if (_table is not null)
            {
                await InvokeAsync(_table.ReloadServerData);
            }
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }

    protected virtual async Task OpenResultDialogAsync(Guid id)
    {
        try
        {
            // The results are loaded before the dialog is shown; if the call fails, the dialog is
            // not opened.
            PollResultDetails = await AppService.GetResultAsync(id);

            if (_resultDialog is not null)
            {
                await InvokeAsync(() => _resultDialog.ShowAsync());
            }
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }

    protected virtual async Task CloseResultDialogAsync()
    {
        if (_resultDialog is not null)
        {
            await InvokeAsync(() => _resultDialog.CloseAsync());
        }
    }

    protected virtual string GetVoteCountText(GetResultDto poll)
    {
        // Zero votes and one vote use their own messages; any other count, such as 5, goes through
        // the formatted VoteCount{0} text.
        if (poll.PollVoteCount == 0)
        {
            return L["NoVotes"].Value;
        }

        if (poll.PollVoteCount == 1)
        {
            return L["SingleVoteCount"].Value;
        }

        return L["VoteCount{0}", poll.PollVoteCount].Value;
    }

    protected virtual Task AddNewOptionsAsync()
    {
        // Blank or whitespace-only input is ignored, and NewOption keeps its value.
        if (string.IsNullOrWhiteSpace(NewOption))
        {
            return Task.CompletedTask;
        }

        // The new option takes the next Order after the current maximum: orders 1, 2, 3 give 4,
        // and an empty list gives 1. Its Id is generated here on the client.
        var pollOption = new PollOptionDto
        {
            Text = NewOption,
            Order = PollOptions.Any() ? PollOptions.Max(x => x.Order) + 1 : 1,
            Id = GuidGenerator.Create()
        };
        PollOptions.Add(pollOption);
        NewOption = string.Empty;

        return Task.CompletedTask;
    }

    protected virtual async Task ChangeOptionOrderAsync(PollOptionDto option, bool up)
    {
        // Moving up swaps the option with its predecessor. For an option at 3, the option at 2
        // becomes 3 and this one becomes 2. First throws if no option holds the expected
        // neighbouring order.
        if (up && option.Order != 1)
        {
            PollOptions.First(x => x.Order == option.Order - 1).Order++;
            option.Order--;
        }

        if (!up)
        {
            // The last option cannot move down; otherwise it swaps with the option whose Order is
            // one higher.
            if (option.Order != PollOptions.Max(x => x.Order))
            {
                PollOptions.First(x => x.Order == option.Order + 1).Order--;
                option.Order++;
            }
        }

        // A re-render is requested because Order values changed on the existing objects without
        // any bound property being reassigned.
        await InvokeAsync(StateHasChanged);
    }

    protected virtual async Task RemoveOptionAsync(PollOptionDto option)
    {
        // Later options are shifted down so the orders stay contiguous: removing 2 from 1 to 4
        // turns 3 and 4 into 2 and 3.
        foreach (var pollOption in PollOptions.Where(x => x.Order > option.Order))
        {
            pollOption.Order--;
        }

        PollOptions.Remove(option);

        await InvokeAsync(StateHasChanged);
    }

    protected virtual async Task CopyWidgetCodeAsync(PollDto entity)
    {
        try
        {
            // Builds the widget tag that embeds this poll by its code, for example [Widget
            // Type="Poll" Code="abc12345"].
            string widgetCodeText = $"[Widget Type=\"Poll\" Code=\"{entity.Code}\"]";
            // This uses the browser clipboard API through JS interop; a rejection there is caught
            // and passed to HandleErrorAsync.
            await JsRuntime.InvokeVoidAsync("navigator.clipboard.writeText", widgetCodeText);
            await Notify.Success(L["CopiedWidgetCode"]);
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }
}
