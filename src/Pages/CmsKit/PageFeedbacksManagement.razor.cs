/*
 * Provides an admin page that lists page feedback entries with filters, paging and sorting, and
 * lets users view, edit and delete entries and edit email settings per entity type. The render
 * tree is built by hand in C#. BuildRenderTree lays out a header, a filter card, an optional
 * settings button, a server-paged MudTable and up to four dialogs, each gated by a permission
 * flag. The table pulls its rows through LoadDataAsync, which turns the filter state in
 * SearchInput and GetListInput into a query to IPageFeedbackAdminAppService. Dialog actions load
 * or change data through the same service, then close their dialog and reload the table through
 * captured component references. The selected, deleting and settings DTOs are shared state between
 * the open, render and save steps.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Ixtetor.Vcp.AspNetCore.Components.Web.Theming.MudBlazor;
using Ixtetor.Vcp.AspNetCore.Components.Web.Theming.MudBlazor.Layout;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Ixtetor.CmsKit.Localization;
using Ixtetor.Vcp.Application.Dtos;
using Ixtetor.CmsKit.Admin.PageFeedbacks;
using Ixtetor.CmsKit.PageFeedbacks;
using Ixtetor.Vcp.ObjectMapping;
using Microsoft.JSInterop;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;

/// <summary>
/// Opening the page requires the CmsKit.PageFeedback policy. The narrower update, delete and
/// settings permissions are checked separately in SetPermissionsAsync, and they only decide which
/// controls and dialogs get rendered.
/// </summary>
[Authorize("CmsKit.PageFeedback")]
[Route("/Cms/PageFeedbacks")]
[Route("/{culture}/Cms/PageFeedbacks")]
public class PageFeedbacksManagement : CmsKitProMudBlazorComponentBase
{
    /// <summary>
    /// Number of URL characters shown in the table before TruncateUrl cuts the text and adds an
    /// ellipsis. The link target always keeps the full URL.
    /// </summary>
    private const int UrlDisplayLength = 128;

    /// <summary>
    /// Receives the optional culture segment from the second route template.
    /// </summary>
    [Parameter]
    public string Culture { get; set; }

    [Inject]
    protected IPageFeedbackAdminAppService
        PageFeedbackAdminAppService
    { get; set; }

    /// <summary>
    /// Permission flags set during initialization. BuildRenderTree and RenderRow read them to
    /// decide whether the edit dialog, delete dialog, settings button, settings dialog and the
    /// matching row menu items exist at all.
    /// </summary>
    protected bool HasUpdatePermission { get; set; }
    protected bool HasDeletePermission { get; set; }
    protected bool HasSettingsPermission { get; set; }

    /// <summary>
    /// Query object reused for every table load. The URL and EntityId text fields write into it
    /// directly. LoadDataAsync overwrites the entity type, the yes/no filters, paging and sorting
    /// each time before sending it.
    /// </summary>
    protected GetPageFeedbackListInput GetListInput { get; set; } = new GetPageFeedbackListInput();
    /// <summary>
    /// Holds the select-box values as strings, with SearchViewModel.NullSelectionValue meaning no
    /// filter. LoadDataAsync translates these values into GetListInput.
    /// </summary>
    protected SearchViewModel SearchInput { get; set; } = new SearchViewModel();
    /// <summary>
    /// Entity types loaded at startup. They fill the entity type filter and decide which rows
    /// appear in the settings dialog.
    /// </summary>
    protected List<string> EntityTypes { get; set; } = new List<string>();

    /// <summary>
    /// Set by a component reference capture in RenderTable. It stays null until the table has been
    /// rendered, hence the null checks before each reload.
    /// </summary>
    private MudTable<PageFeedbackDto> _table;
    /// <summary>
    /// Record shown by the view and edit dialogs. The edit dialog binds IsHandled and AdminNote
    /// straight into it, so Cancel leaves those changes here until the next open fetches a fresh
    /// copy.
    /// </summary>
    protected PageFeedbackDto SelectedPageFeedbackDto { get; set; } = new PageFeedbackDto();

    /// <summary>
    /// Dialog references captured while rendering. A dialog whose permission is missing is never
    /// rendered, so its field stays null and the open methods skip showing it.
    /// </summary>
    private MudDialog _editDialog;
    private MudDialog _viewDialog;
    private MudDialog _deleteDialog;
    /// <summary>
    /// The row picked for deletion, kept between opening the confirmation dialog and pressing
    /// Delete. It is cleared whenever that dialog closes.
    /// </summary>
    private PageFeedbackDto _deletingEntity = default;

    /// <summary>
    /// Editable per-entity-type settings, one per entry in EntityTypes, rebuilt each time the
    /// settings dialog opens. DefaultSetting holds the entry with a null entity type and is sent
    /// together with them on save.
    /// </summary>
    protected List<UpdatePageFeedbackSettingDto> SettingDtos { get; set; } = new List<UpdatePageFeedbackSettingDto>();
    protected UpdatePageFeedbackSettingDto DefaultSetting { get; set; } = new UpdatePageFeedbackSettingDto();

    private MudDialog _settingsDialog;

    /// <summary>
    /// Blazor renders once while this method is still awaiting. In that first pass all permission
    /// flags are false and EntityTypes is empty. The page renders again with the loaded values when
    /// the method completes.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await SetPermissionsAsync();
        EntityTypes = await PageFeedbackAdminAppService.GetEntityTypesAsync();
    }

    /// <summary>
    /// Each flag is read once here and is not refreshed while the page stays open.
    /// </summary>
    protected virtual async Task SetPermissionsAsync()
    {
        HasUpdatePermission = await AuthorizationService.IsGrantedAsync("CmsKit.PageFeedback.Update");
        HasDeletePermission = await AuthorizationService.IsGrantedAsync("CmsKit.PageFeedback.Delete");
        HasSettingsPermission = await AuthorizationService.IsGrantedAsync("CmsKit.PageFeedback.Settings");
    }

    /// <summary>
    /// Server-data callback for the MudTable, called on first display, on page or sort changes and
    /// after ReloadServerData. It rebuilds the query from the current filters and table state and
    /// maps the paged result into TableData.
    /// </summary>
    private async Task<TableData<PageFeedbackDto>> LoadDataAsync(TableState state, CancellationToken cancellationToken)
    {
        // Sentinel values become null so the service applies no filter. Otherwise "True" gives
        // true, and any other string, such as "False", gives false. Example: IsUseful set to the
        // sentinel sends null, while "False" sends false.
        GetListInput.EntityType = SearchInput.EntityType == SearchViewModel.NullSelectionValue ? null : SearchInput.EntityType;
        GetListInput.IsUseful = SearchInput.IsUseful == SearchViewModel.NullSelectionValue ? null : SearchInput.IsUseful == "True";
        GetListInput.IsHandled = SearchInput.IsHandled == SearchViewModel.NullSelectionValue ? null : SearchInput.IsHandled == "True";
        
        // Table pages are zero-based, so page 2 with a page size of 10 skips 20 rows and asks for
        // the next 10.
        GetListInput.SkipCount = state.Page * state.PageSize;
        GetListInput.MaxResultCount = state.PageSize;
        GetListInput.Sorting = BuildSorting(state);

        var data = await PageFeedbackAdminAppService.GetListAsync(GetListInput);

        return new TableData<PageFeedbackDto>
        {
            TotalItems = (int) data.TotalCount,
            Items = data.Items
        };
    }

    /// <summary>
    /// Turns the table's sort state into a sorting string. It returns null when there is no label
    /// or no direction, the bare label for ascending, and the label plus " DESC" otherwise.
    /// Example: label "CreationTime" sorted descending gives "CreationTime DESC".
    /// </summary>
    private static string BuildSorting(TableState state)
    {
        if (string.IsNullOrWhiteSpace(state.SortLabel)
            || state.SortDirection == SortDirection.None)
        {
            return null;
        }

        if (state.SortDirection == SortDirection.Ascending)
        {
            return state.SortLabel;
        }

        return state.SortLabel + " DESC";
    }

    /// <summary>
    /// Called by the Search button. Filter edits take effect only when the table reloads, because
    /// changing a filter field by itself triggers no query.
    /// </summary>
    protected virtual async Task SearchPageFeedbacksAsync()
    {
        if (_table != null)
        {
            // InvokeAsync runs the reload on the component's renderer context. The reload calls
            // LoadDataAsync again, which rereads all filter values.
            await InvokeAsync(async () =>
            {
                await _table.ReloadServerData();
            });
        }
    }

    /// <summary>
    /// Shortens long URLs for display only. Example: a 200-character URL becomes its first 128
    /// characters plus "...", 131 characters in all, while a URL of exactly 128 characters is
    /// returned as is. The only caller passes non-blank URLs.
    /// </summary>
    protected static string TruncateUrl(string url)
    {
        if (url.Length > UrlDisplayLength)
        {
            return url.Substring(0, UrlDisplayLength) + "...";
        }
        return url;
    }

    /// <summary>
    /// Fetches a fresh copy of the record before showing the edit dialog, so earlier unsaved edits
    /// are discarded. A service error goes to HandleErrorAsync and the dialog is not shown.
    /// </summary>
    protected virtual async Task OpenEditDialogAsync(Guid id)
    {
        try
        {
            SelectedPageFeedbackDto = await PageFeedbackAdminAppService.GetAsync(id);

            if (_editDialog != null)
            {
                await InvokeAsync(async () =>
                {
                    await _editDialog.ShowAsync();
                });
            }
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }

    /// <summary>
    /// Only hides the dialog. SelectedPageFeedbackDto keeps whatever was typed until the next open
    /// reloads it.
    /// </summary>
    protected virtual async Task CloseEditDialogAsync()
    {
        if (_editDialog != null)
        {
            await InvokeAsync(async () =>
            {
                await _editDialog.CloseAsync();
            });
        }
    }

    /// <summary>
    /// Maps the edited DTO into the update input and saves it. Only after a successful save are the
    /// dialog closed and the table reloaded. On failure the dialog stays open with the user's edits
    /// for another try.
    /// </summary>
    protected virtual async Task UpdatePageFeedbackAsync()
    {
        try
        {
            var updateInput = ObjectMapper.Map<PageFeedbackDto, UpdatePageFeedbackDto>(SelectedPageFeedbackDto);
            await PageFeedbackAdminAppService.UpdateAsync(SelectedPageFeedbackDto.Id, updateInput);
            await CloseEditDialogAsync();
            if (_table != null)
            {
                await InvokeAsync(async () =>
                {
                    await _table.ReloadServerData();
                });
            }
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }

    /// <summary>
    /// Same loading step as the edit dialog, but the view dialog shows every field read-only.
    /// </summary>
    protected virtual async Task OpenViewDialogAsync(Guid id)
    {
        try
        {
            SelectedPageFeedbackDto = await PageFeedbackAdminAppService.GetAsync(id);

            if (_viewDialog != null)
            {
                await InvokeAsync(async () =>
                {
                    await _viewDialog.ShowAsync();
                });
            }
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }

    protected virtual async Task CloseViewDialogAsync()
    {
        if (_viewDialog != null)
        {
            await InvokeAsync(async () =>
            {
                await _viewDialog.CloseAsync();
            });
        }
    }

    /// <summary>
    /// Stores the row first so that DeletePageFeedbackAsync knows its target once the user
    /// confirms.
    /// </summary>
    protected virtual async Task OpenDeleteDialogAsync(PageFeedbackDto entity)
    {
        _deletingEntity = entity;

        if (_deleteDialog != null)
        {
            await InvokeAsync(async () =>
            {
                await _deleteDialog.ShowAsync();
            });
        }
    }

    protected virtual async Task CloseDeleteDialogAsync()
    {
        // Clearing the target here means a later Delete call without reopening the dialog returns
        // at once and deletes nothing.
        _deletingEntity = null;

        if (_deleteDialog != null)
        {
            await InvokeAsync(async () =>
            {
                await _deleteDialog.CloseAsync();
            });
        }
    }

    /// <summary>
    /// Deletes the stored row, then closes the dialog, which also clears the stored row, and
    /// reloads the table. On error the dialog and the stored row stay as they were.
    /// </summary>
    protected virtual async Task DeletePageFeedbackAsync()
    {
        if (_deletingEntity == null)
        {
            return;
        }
        try
        {
            await PageFeedbackAdminAppService.DeleteAsync(_deletingEntity.Id);
            await CloseDeleteDialogAsync();
            if (_table != null)
            {
                await InvokeAsync(async () =>
                {
                    await _table.ReloadServerData();
                });
            }
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }

    /// <summary>
    /// Rebuilds the settings rows from the service each time the dialog opens, so edits from a
    /// cancelled session are dropped.
    /// </summary>
    protected virtual async Task OpenSettingsDialogAsync()
    {
        try
        {
            // Clearing first keeps rows from earlier openings from piling up.
            SettingDtos.Clear();
            var settings = ObjectMapper.Map<List<PageFeedbackSettingDto>, List<UpdatePageFeedbackSettingDto>>(await PageFeedbackAdminAppService.GetSettingsAsync());
            // The entry with a null entity type is the default. If the service returns none, an
            // empty one is created so the default row always exists. Where several entries match,
            // FirstOrDefault takes the first.
            DefaultSetting = settings.FirstOrDefault(x => x.EntityType == null) ?? new UpdatePageFeedbackSettingDto();
            // Adds one row per known entity type, in EntityTypes order, and a type without a
            // stored entry gets a new one carrying just its name. Example: EntityTypes ["Blog",
            // "Page"] with stored entries for null and "Blog" gives the stored Blog row plus a new
            // Page row. Stored entries for types missing from EntityTypes get no row.
            foreach (var entityType in EntityTypes)
            {
                SettingDtos.Add(settings.FirstOrDefault(x => x.EntityType == entityType) ?? new UpdatePageFeedbackSettingDto { EntityType = entityType });
            }

            if (_settingsDialog != null)
            {
                await InvokeAsync(async () =>
                {
                    await _settingsDialog.ShowAsync();
                });
            }
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }

    /// <summary>
    /// Cancel leaves edited values in SettingDtos, but OpenSettingsDialogAsync clears and rebuilds
    /// them on the next open.
    /// </summary>
    protected virtual async Task CloseSettingsDialogAsync()
    {
        if (_settingsDialog != null)
        {
            await InvokeAsync(async () =>
            {
                await _settingsDialog.CloseAsync();
            });
        }
    }

    /// <summary>
    /// Sends the per-type rows with the default row appended last, all in one input. In the
    /// Blog/Page example the saved list holds Blog, Page and the default, three entries. The dialog
    /// closes only on success. The table is not reloaded, since settings are not among its columns.
    /// </summary>
    protected virtual async Task UpdateSettingsAsync()
    {
        try
        {
            var updateSettingsInput = new UpdatePageFeedbackSettingsInput(SettingDtos.Append(DefaultSetting).ToList());
            await PageFeedbackAdminAppService.UpdateSettingsAsync(updateSettingsInput);
            await CloseSettingsDialogAsync();
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }

    /// <summary>
    /// Top-level sequence numbers are grouped per section (0, 10, 20, 30, 40, 50, 60, 70). Each
    /// section therefore keeps stable numbers whether or not a permission-gated section before it
    /// is rendered. Nested fragments use their own builders and restart at 0.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Title", L["PageFeedbacks"].Value);
        builder.CloseComponent();

        RenderFilters(builder);

        if (HasSettingsPermission)
        {
            RenderSettingsButton(builder);
        }

        RenderTable(builder);

        if (HasUpdatePermission)
        {
            RenderEditDialog(builder);
        }

        // The view dialog is always rendered because every row offers View.
        RenderViewDialog(builder);

        if (HasDeletePermission)
        {
            RenderDeleteDialog(builder);
        }

        if (HasSettingsPermission)
        {
            RenderSettingsDialog(builder);
        }
    }

    /// <summary>
    /// Builds a card holding a responsive grid of filter controls. Select boxes write into
    /// SearchInput and text fields into GetListInput, and only the Search button triggers a query.
    /// </summary>
    private void RenderFilters(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCard>(10);
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(cardBuilder =>
        {
            cardBuilder.OpenComponent<MudCardContent>(0);
            cardBuilder.AddAttribute(1, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenComponent<MudGrid>(0);
                contentBuilder.AddComponentParameter(1, "Class", "align-items-end");
                contentBuilder.AddAttribute(2, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    // Filter items are spaced 10 sequence numbers apart because RenderFilterItem
                    // uses its given number plus up to 5.
                    RenderFilterItem(gridBuilder, 0, null, itemBuilder =>
                        RenderYesNoSelect(itemBuilder, "IsHandled", SearchInput.IsHandled, value => SearchInput.IsHandled = value));
                    RenderFilterItem(gridBuilder, 10, null, itemBuilder =>
                        RenderYesNoSelect(itemBuilder, "IsUseful", SearchInput.IsUseful, value => SearchInput.IsUseful = value));
                    RenderFilterItem(gridBuilder, 20, null, itemBuilder =>
                        RenderFilterTextField(itemBuilder, "URL", GetListInput.Url, value => GetListInput.Url = value));
                    RenderFilterItem(gridBuilder, 30, null, RenderEntityTypeSelect);
                    RenderFilterItem(gridBuilder, 40, null, itemBuilder =>
                        RenderFilterTextField(itemBuilder, "EntityId", GetListInput.EntityId, value => GetListInput.EntityId = value));
                    RenderFilterItem(gridBuilder, 50, "d-flex align-end", RenderSearchButton);
                }));
                contentBuilder.CloseComponent();
            }));
            cardBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps content in a grid item that spans full width on extra-small screens, half width on
    /// small screens and 2 of 12 columns from medium up. It uses sequence to sequence + 5, so
    /// callers must leave that gap. The CSS class slot is skipped when the class is null.
    /// </summary>
    private static void RenderFilterItem(RenderTreeBuilder builder, int sequence, string cssClass, RenderFragment content)
    {
        builder.OpenComponent<MudItem>(sequence);
        builder.AddComponentParameter(sequence + 1, "xs", 12);
        builder.AddComponentParameter(sequence + 2, "sm", 6);
        builder.AddComponentParameter(sequence + 3, "md", 2);
        if (cssClass != null)
        {
            builder.AddComponentParameter(sequence + 4, "Class", cssClass);
        }
        builder.AddAttribute(sequence + 5, "ChildContent", content);
        builder.CloseComponent();
    }

    /// <summary>
    /// Three-way select shared by the IsHandled and IsUseful filters. "-" maps to the no-filter
    /// sentinel, and Yes/No map to "True"/"False", the strings LoadDataAsync compares against. The
    /// caller's lambda writes the chosen value back into SearchInput.
    /// </summary>
    private void RenderYesNoSelect(RenderTreeBuilder builder, string labelKey, string value, Action<string> valueChanged)
    {
        builder.OpenComponent<MudSelect<string>>(0);
        builder.AddComponentParameter(1, "Margin", Margin.Dense);
        builder.AddComponentParameter(2, "Label", L[labelKey].Value);
        builder.AddComponentParameter(3, "Value", value);
        builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(selectBuilder =>
        {
            // Items are 3 apart because RenderSelectItem uses its number plus 2.
            RenderSelectItem(selectBuilder, 0, SearchViewModel.NullSelectionValue, "-");
            RenderSelectItem(selectBuilder, 3, "True", L["Yes"].Value);
            RenderSelectItem(selectBuilder, 6, "False", L["No"].Value);
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Lists the no-filter option followed by every loaded entity type. Until initialization
    /// finishes, the list has only the "-" item.
    /// </summary>
    private void RenderEntityTypeSelect(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudSelect<string>>(0);
        builder.AddComponentParameter(1, "Margin", Margin.Dense);
        builder.AddComponentParameter(2, "Label", L["EntityType"].Value);
        builder.AddComponentParameter(3, "Value", SearchInput.EntityType);
        builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SearchInput.EntityType = value));
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(selectBuilder =>
        {
            RenderSelectItem(selectBuilder, 0, SearchViewModel.NullSelectionValue, "-");
            foreach (var entityType in EntityTypes)
            {
                // All items in the loop share one sequence base, as is normal for elements
                // produced by a loop from one source position.
                RenderSelectItem(selectBuilder, 3, entityType, entityType);
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Uses sequence, sequence + 1 and sequence + 2.
    /// </summary>
    private static void RenderSelectItem(RenderTreeBuilder builder, int sequence, string value, string text)
    {
        builder.OpenComponent<MudSelectItem<string>>(sequence);
        builder.AddComponentParameter(sequence + 1, "Value", value);
        builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(itemBuilder => itemBuilder.AddContent(0, text)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Text filter whose value changes are written back by the caller's lambda. No query runs until
    /// Search is pressed.
    /// </summary>
    private void RenderFilterTextField(RenderTreeBuilder builder, string labelKey, string value, Action<string> valueChanged)
    {
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "Margin", Margin.Dense);
        builder.AddComponentParameter(2, "Label", L[labelKey].Value);
        builder.AddComponentParameter(3, "Value", value);
        builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
        builder.CloseComponent();
    }

    private void RenderSearchButton(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "Variant", Variant.Filled);
        builder.AddComponentParameter(2, "Color", Color.Primary);
        builder.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchPageFeedbacksAsync));
        builder.AddComponentParameter(4, "StartIcon", Icons.Material.Filled.Search);
        builder.AddComponentParameter(5, "FullWidth", true);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(0, L["Search"].Value)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Right-aligned button row that opens the email settings dialog. It is rendered only with
    /// settings permission.
    /// </summary>
    private void RenderSettingsButton(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(20);
        builder.AddComponentParameter(21, "Row", true);
        builder.AddComponentParameter(22, "Justify", Justify.FlexEnd);
        builder.AddComponentParameter(23, "Class", "mt-4 mb-2");
        builder.AddAttribute(24, "ChildContent", (RenderFragment)(stackBuilder =>
        {
            stackBuilder.OpenComponent<MudButton>(0);
            stackBuilder.AddComponentParameter(1, "Variant", Variant.Filled);
            stackBuilder.AddComponentParameter(2, "Color", Color.Primary);
            stackBuilder.AddComponentParameter(3, "StartIcon", Icons.Material.Filled.Email);
            stackBuilder.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenSettingsDialogAsync));
            stackBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(0, L["MailSettings"].Value)));
            stackBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The table gets its rows from LoadDataAsync rather than a bound list, so paging, sorting and
    /// filtering all run through the service. The reference capture fills _table for later reloads.
    /// </summary>
    private void RenderTable(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCard>(30);
        builder.AddComponentParameter(31, "Class", "mt-4");
        builder.AddAttribute(32, "ChildContent", (RenderFragment)(cardBuilder =>
        {
            cardBuilder.OpenComponent<MudCardContent>(0);
            cardBuilder.AddAttribute(1, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenComponent<MudTable<PageFeedbackDto>>(0);
                contentBuilder.AddComponentParameter(1, "ServerData", new Func<TableState, CancellationToken, Task<TableData<PageFeedbackDto>>>(LoadDataAsync));
                contentBuilder.AddComponentParameter(2, "Hover", true);
                contentBuilder.AddComponentParameter(3, "Dense", true);
                contentBuilder.AddComponentParameter(4, "Bordered", true);
                contentBuilder.AddComponentParameter(5, "Elevation", 0);
                contentBuilder.AddAttribute(6, "HeaderContent", (RenderFragment)(headerBuilder =>
                {
                    // Header cells are 2 apart because RenderHeaderCell uses its number plus 1.
                    // The seven headers match, in order, the seven cells built in RenderRow.
                    RenderHeaderCell(headerBuilder, 0, "Actions");
                    RenderHeaderCell(headerBuilder, 2, "EntityType");
                    RenderHeaderCell(headerBuilder, 4, "EntityId");
                    RenderHeaderCell(headerBuilder, 6, "URL");
                    RenderHeaderCell(headerBuilder, 8, "IsUseful");
                    RenderHeaderCell(headerBuilder, 10, "IsHandled");
                    RenderHeaderCell(headerBuilder, 12, "CreationTime");
                }));
                contentBuilder.AddAttribute(7, "RowTemplate", (RenderFragment<PageFeedbackDto>)RenderRow);
                contentBuilder.AddAttribute(8, "PagerContent", (RenderFragment)(pagerBuilder =>
                {
                    pagerBuilder.OpenComponent<MudTablePager>(0);
                    pagerBuilder.CloseComponent();
                }));
                contentBuilder.AddComponentReferenceCapture(9, value => _table = (MudTable<PageFeedbackDto>)value);
                contentBuilder.CloseComponent();
            }));
            cardBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderHeaderCell(RenderTreeBuilder builder, int sequence, string textKey)
    {
        builder.OpenComponent<MudTh>(sequence);
        builder.AddAttribute(sequence + 1, "ChildContent", (RenderFragment)(cellBuilder => cellBuilder.AddContent(0, L[textKey].Value)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds one table row for a record. The lambdas capture this row's record, so the menu
    /// actions open the right entry.
    /// </summary>
    private RenderFragment RenderRow(PageFeedbackDto context) => rowBuilder =>
    {
        RenderCell(rowBuilder, 0, cellBuilder =>
        {
            cellBuilder.OpenComponent<MudMenu>(0);
            cellBuilder.AddComponentParameter(1, "Icon", Icons.Material.Filled.MoreVert);
            cellBuilder.AddComponentParameter(2, "Dense", true);
            cellBuilder.AddComponentParameter(3, "AnchorOrigin", Origin.BottomLeft);
            cellBuilder.AddAttribute(4, "ChildContent", (RenderFragment)(menuBuilder =>
            {
                // View is always offered. Edit and Delete appear only with their permissions,
                // matching whether their dialogs exist.
                RenderMenuItem(menuBuilder, 0, () => OpenViewDialogAsync(context.Id), "View");
                if (HasUpdatePermission)
                {
                    RenderMenuItem(menuBuilder, 3, () => OpenEditDialogAsync(context.Id), "Edit");
                }
                if (HasDeletePermission)
                {
                    RenderMenuItem(menuBuilder, 6, () => OpenDeleteDialogAsync(context), "Delete");
                }
            }));
            cellBuilder.CloseComponent();
        });

        RenderCell(rowBuilder, 2, cellBuilder => cellBuilder.AddContent(0, context.EntityType));
        RenderCell(rowBuilder, 4, cellBuilder => cellBuilder.AddContent(0, context.EntityId));

        RenderCell(rowBuilder, 6, cellBuilder =>
        {
            // A blank or missing URL leaves the cell empty. Otherwise the link opens the full URL
            // in a new tab while showing the truncated text.
            if (!string.IsNullOrWhiteSpace(context.Url))
            {
                cellBuilder.OpenComponent<MudLink>(0);
                cellBuilder.AddComponentParameter(1, "Href", context.Url);
                cellBuilder.AddComponentParameter(2, "Target", "_blank");
                cellBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(linkBuilder => linkBuilder.AddContent(0, TruncateUrl(context.Url))));
                cellBuilder.CloseComponent();
            }
        });

        RenderCell(rowBuilder, 8, cellBuilder =>
        {
            // Useful entries show a thumbs-up icon in the primary color, and others show a
            // thumbs-down at 25% opacity. The two branches use separate sequence ranges (0 to 3
            // and 4 to 8), so the renderer treats them as different content when an entry flips.
            if (context.IsUseful)
            {
                cellBuilder.OpenComponent<MudIcon>(0);
                cellBuilder.AddComponentParameter(1, "Icon", Icons.Material.Filled.ThumbUp);
                cellBuilder.AddComponentParameter(2, "Color", Color.Primary);
                cellBuilder.AddComponentParameter(3, "Size", Size.Small);
                cellBuilder.CloseComponent();
            }
            else
            {
                cellBuilder.OpenComponent<MudIcon>(4);
                cellBuilder.AddComponentParameter(5, "Icon", Icons.Material.Filled.ThumbDown);
                cellBuilder.AddComponentParameter(6, "Color", Color.Default);
                cellBuilder.AddComponentParameter(7, "Size", Size.Small);
                cellBuilder.AddComponentParameter(8, "Style", "opacity: 0.25");
                cellBuilder.CloseComponent();
            }
        });

        RenderCell(rowBuilder, 10, cellBuilder =>
        {
            // Only handled entries get a check mark, and unhandled ones leave the cell empty.
            if (context.IsHandled)
            {
                cellBuilder.OpenComponent<MudIcon>(0);
                cellBuilder.AddComponentParameter(1, "Icon", Icons.Material.Filled.Check);
                cellBuilder.AddComponentParameter(2, "Color", Color.Success);
                cellBuilder.AddComponentParameter(3, "Size", Size.Small);
                cellBuilder.CloseComponent();
            }
        });

        RenderCell(rowBuilder, 12, cellBuilder => cellBuilder.AddContent(0, context.CreationTime));
    };

    /// <summary>
    /// Uses sequence and sequence + 1, so cells are numbered 2 apart.
    /// </summary>
    private static void RenderCell(RenderTreeBuilder builder, int sequence, RenderFragment content)
    {
        builder.OpenComponent<MudTd>(sequence);
        builder.AddAttribute(sequence + 1, "ChildContent", content);
        builder.CloseComponent();
    }

    /// <summary>
    /// Uses sequence to sequence + 2. The callback is created with this component as receiver, so
    /// the page re-renders after the action completes.
    /// </summary>
    private void RenderMenuItem(RenderTreeBuilder builder, int sequence, Func<Task> onClick, string textKey)
    {
        builder.OpenComponent<MudMenuItem>(sequence);
        builder.AddComponentParameter(sequence + 1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(itemBuilder => itemBuilder.AddContent(0, L[textKey].Value)));
        builder.CloseComponent();
    }

    /// <summary>
    /// The edit dialog shows creation time, entity type, entity id, URL, usefulness and user note
    /// read-only. Only IsHandled and AdminNote are editable, and they are written straight into
    /// SelectedPageFeedbackDto. Backdrop clicks do not close it, while Escape does.
    /// </summary>
    private void RenderEditDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(40);
        builder.AddComponentParameter(41, "DefaultFocus", DefaultFocus.FirstChild);
        builder.AddComponentParameter(42, "Options", new DialogOptions
        {
            BackdropClick = false,
            MaxWidth = MaxWidth.Medium,
            FullWidth = true,
            CloseOnEscapeKey = true
        });
        builder.AddAttribute(43, "TitleContent", RenderDialogTitle("Edit"));
        builder.AddAttribute(44, "DialogContent", (RenderFragment)(contentBuilder =>
        {
            // The creation time is formatted with the current thread's UI culture before being
            // shown as text.
            RenderReadOnlyTextField(contentBuilder, 0, SelectedPageFeedbackDto.CreationTime.ToString(Thread.CurrentThread.CurrentUICulture), "CreationTime");
            RenderReadOnlyTextField(contentBuilder, 10, SelectedPageFeedbackDto.EntityType, "EntityType");
            RenderReadOnlyTextField(contentBuilder, 20, SelectedPageFeedbackDto.EntityId, "EntityId");
            RenderReadOnlyTextField(contentBuilder, 30, SelectedPageFeedbackDto.Url, "URL");
            RenderReadOnlyCheckBox(contentBuilder, 40, SelectedPageFeedbackDto.IsUseful, "IsUseful");
            RenderReadOnlyTextField(contentBuilder, 50, SelectedPageFeedbackDto.UserNote, "UserNote", 4);

            contentBuilder.OpenComponent<MudCheckBox<bool>>(60);
            contentBuilder.AddComponentParameter(61, "Color", Color.Primary);
            contentBuilder.AddComponentParameter(62, "UncheckedColor", Color.Default);
            contentBuilder.AddComponentParameter(63, "Label", L["IsHandled"].Value);
            contentBuilder.AddComponentParameter(64, "Value", SelectedPageFeedbackDto.IsHandled);
            contentBuilder.AddComponentParameter(65, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => SelectedPageFeedbackDto.IsHandled = value));
            contentBuilder.CloseComponent();

            contentBuilder.OpenComponent<MudTextField<string>>(70);
            contentBuilder.AddComponentParameter(71, "Margin", Margin.Dense);
            contentBuilder.AddComponentParameter(72, "Label", L["AdminNote"].Value);
            contentBuilder.AddComponentParameter(73, "Lines", 4);
            contentBuilder.AddComponentParameter(74, "Placeholder", L["AdminNote"].Value);
            contentBuilder.AddComponentParameter(75, "Value", SelectedPageFeedbackDto.AdminNote);
            contentBuilder.AddComponentParameter(76, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SelectedPageFeedbackDto.AdminNote = value));
            contentBuilder.CloseComponent();
        }));
        builder.AddAttribute(45, "DialogActions", (RenderFragment)(actionsBuilder =>
        {
            RenderDialogButton(actionsBuilder, 0, "Cancel", CloseEditDialogAsync, null);
            // Save runs UpdatePageFeedbackAsync, which closes the dialog itself once the update
            // succeeds.
            RenderDialogButton(actionsBuilder, 10, "Save", UpdatePageFeedbackAsync, Color.Primary);
        }));
        builder.AddComponentReferenceCapture(46, value => _editDialog = (MudDialog)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Read-only view of every field, including IsHandled and AdminNote. The only action is Close.
    /// </summary>
    private void RenderViewDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(50);
        builder.AddComponentParameter(51, "DefaultFocus", DefaultFocus.FirstChild);
        builder.AddComponentParameter(52, "Options", new DialogOptions
        {
            BackdropClick = false,
            MaxWidth = MaxWidth.Medium,
            FullWidth = true,
            CloseOnEscapeKey = true
        });
        builder.AddAttribute(53, "TitleContent", RenderDialogTitle("Detail"));
        builder.AddAttribute(54, "DialogContent", (RenderFragment)(contentBuilder =>
        {
            RenderReadOnlyTextField(contentBuilder, 0, SelectedPageFeedbackDto.CreationTime.ToString(Thread.CurrentThread.CurrentUICulture), "CreationTime");
            RenderReadOnlyTextField(contentBuilder, 10, SelectedPageFeedbackDto.EntityType, "EntityType");
            RenderReadOnlyTextField(contentBuilder, 20, SelectedPageFeedbackDto.EntityId, "EntityId");
            RenderReadOnlyTextField(contentBuilder, 30, SelectedPageFeedbackDto.Url, "URL");
            RenderReadOnlyCheckBox(contentBuilder, 40, SelectedPageFeedbackDto.IsUseful, "IsUseful");
            RenderReadOnlyTextField(contentBuilder, 50, SelectedPageFeedbackDto.UserNote, "UserNote", 4);
            RenderReadOnlyCheckBox(contentBuilder, 60, SelectedPageFeedbackDto.IsHandled, "IsHandled");
            RenderReadOnlyTextField(contentBuilder, 70, SelectedPageFeedbackDto.AdminNote, "AdminNote", 4);
        }));
        builder.AddAttribute(55, "DialogActions", (RenderFragment)(actionsBuilder =>
        {
            RenderDialogButton(actionsBuilder, 0, "Close", CloseViewDialogAsync, null);
        }));
        builder.AddComponentReferenceCapture(56, value => _viewDialog = (MudDialog)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Confirmation dialog. Unlike the other dialogs, its options do not set CloseOnEscapeKey, so
    /// it closes through Cancel or after a successful Delete.
    /// </summary>
    private void RenderDeleteDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(60);
        builder.AddComponentParameter(61, "DefaultFocus", DefaultFocus.FirstChild);
        builder.AddComponentParameter(62, "Options", new DialogOptions
        {
            BackdropClick = false,
            MaxWidth = MaxWidth.Small
        });
        builder.AddAttribute(63, "TitleContent", RenderDialogTitle("AreYouSure"));
        builder.AddAttribute(64, "DialogContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenComponent<MudText>(0);
            contentBuilder.AddAttribute(1, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, L["PageFeedbackDeletionConfirmationMessage"].Value)));
            contentBuilder.CloseComponent();
        }));
        builder.AddAttribute(65, "DialogActions", (RenderFragment)(actionsBuilder =>
        {
            RenderDialogButton(actionsBuilder, 0, "Cancel", CloseDeleteDialogAsync, null);
            RenderDialogButton(actionsBuilder, 10, "Delete", DeletePageFeedbackAsync, Color.Error);
        }));
        builder.AddComponentReferenceCapture(66, value => _deleteDialog = (MudDialog)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Email settings dialog laid out as a plain HTML table. The first row is for the default entry
    /// and carries an explanatory caption, followed by one row per SettingDtos entry. Edits write
    /// directly into those DTOs, which UpdateSettingsAsync sends on Save.
    /// </summary>
    private void RenderSettingsDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(70);
        builder.AddComponentParameter(71, "DefaultFocus", DefaultFocus.FirstChild);
        builder.AddComponentParameter(72, "Options", new DialogOptions
        {
            BackdropClick = false,
            MaxWidth = MaxWidth.Large,
            FullWidth = true,
            CloseOnEscapeKey = true
        });
        builder.AddAttribute(73, "TitleContent", RenderDialogTitle("MailSettings"));
        builder.AddAttribute(74, "DialogContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenComponent<MudText>(0);
            contentBuilder.AddComponentParameter(1, "Class", "mb-4");
            contentBuilder.AddAttribute(2, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, L["EmailAddresses:Info"].Value)));
            contentBuilder.CloseComponent();

            contentBuilder.OpenComponent<MudSimpleTable>(3);
            contentBuilder.AddComponentParameter(4, "Dense", true);
            contentBuilder.AddComponentParameter(5, "Bordered", true);
            contentBuilder.AddComponentParameter(6, "Hover", true);
            contentBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(tableBuilder =>
            {
                tableBuilder.OpenElement(0, "thead");
                tableBuilder.OpenElement(1, "tr");
                tableBuilder.OpenElement(2, "th");
                tableBuilder.AddContent(3, L["EntityType"].Value);
                tableBuilder.CloseElement();
                tableBuilder.OpenElement(4, "th");
                tableBuilder.AddContent(5, L["EmailAddresses"].Value);
                tableBuilder.CloseElement();
                tableBuilder.CloseElement();
                tableBuilder.CloseElement();

                tableBuilder.OpenElement(6, "tbody");

                tableBuilder.OpenElement(7, "tr");
                tableBuilder.OpenElement(8, "td");
                tableBuilder.AddContent(9, L["Default"].Value);
                tableBuilder.CloseElement();
                tableBuilder.OpenElement(10, "td");
                RenderEmailAddressesField(tableBuilder, 11, DefaultSetting.EmailAddresses, value => DefaultSetting.EmailAddresses = value);
                tableBuilder.OpenComponent<MudText>(20);
                tableBuilder.AddComponentParameter(21, "Typo", Typo.caption);
                tableBuilder.AddComponentParameter(22, "Color", Color.Secondary);
                tableBuilder.AddAttribute(23, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, L["FallBackEmailAddressInfo"].Value)));
                tableBuilder.CloseComponent();
                tableBuilder.CloseElement();
                tableBuilder.CloseElement();

                // Every per-type row reuses sequences 30 to 33, with its text field at 34 to 39,
                // as loop output from one source position.
                foreach (var setting in SettingDtos)
                {
                    tableBuilder.OpenElement(30, "tr");
                    tableBuilder.OpenElement(31, "td");
                    tableBuilder.AddContent(32, setting.EntityType);
                    tableBuilder.CloseElement();
                    tableBuilder.OpenElement(33, "td");
                    // The lambda captures this iteration's setting, so each text field updates its
                    // own DTO.
                    RenderEmailAddressesField(tableBuilder, 34, setting.EmailAddresses, value => setting.EmailAddresses = value);
                    tableBuilder.CloseElement();
                    tableBuilder.CloseElement();
                }

                tableBuilder.CloseElement();
            }));
            contentBuilder.CloseComponent();
        }));
        builder.AddAttribute(75, "DialogActions", (RenderFragment)(actionsBuilder =>
        {
            RenderDialogButton(actionsBuilder, 0, "Cancel", CloseSettingsDialogAsync, null);
            RenderDialogButton(actionsBuilder, 10, "Save", UpdateSettingsAsync, Color.Primary);
        }));
        builder.AddComponentReferenceCapture(76, value => _settingsDialog = (MudDialog)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Text field limited to PageFeedbackConst.MaxEmailAddressesLength characters. It uses sequence
    /// to sequence + 5, so the default row's field at 11 to 16 stays below the caption at 20.
    /// </summary>
    private void RenderEmailAddressesField(RenderTreeBuilder builder, int sequence, string value, Action<string> valueChanged)
    {
        builder.OpenComponent<MudTextField<string>>(sequence);
        builder.AddComponentParameter(sequence + 1, "Placeholder", L["PageFeedback:Settings:EmailAddresses:Placeholder"].Value);
        builder.AddComponentParameter(sequence + 2, "MaxLength", PageFeedbackConst.MaxEmailAddressesLength);
        builder.AddComponentParameter(sequence + 3, "Margin", Margin.Dense);
        builder.AddComponentParameter(sequence + 4, "Value", value);
        builder.AddComponentParameter(sequence + 5, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
        builder.CloseComponent();
    }

    /// <summary>
    /// Returns a fragment rather than writing directly, so each dialog can pass it as its
    /// TitleContent parameter.
    /// </summary>
    private RenderFragment RenderDialogTitle(string textKey) => titleBuilder =>
    {
        titleBuilder.OpenComponent<MudText>(0);
        titleBuilder.AddComponentParameter(1, "Typo", Typo.h6);
        titleBuilder.AddAttribute(2, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, L[textKey].Value)));
        titleBuilder.CloseComponent();
    };

    /// <summary>
    /// Disabled text field used for display. With lines at 0 the Lines parameter is left out and
    /// the component default applies. It uses sequence to sequence + 5, hence the 10-step spacing
    /// at call sites.
    /// </summary>
    private void RenderReadOnlyTextField(RenderTreeBuilder builder, int sequence, string value, string labelKey, int lines = 0)
    {
        builder.OpenComponent<MudTextField<string>>(sequence);
        builder.AddComponentParameter(sequence + 1, "Margin", Margin.Dense);
        builder.AddComponentParameter(sequence + 2, "Value", value);
        builder.AddComponentParameter(sequence + 3, "Label", L[labelKey].Value);
        if (lines > 0)
        {
            builder.AddComponentParameter(sequence + 4, "Lines", lines);
        }
        builder.AddComponentParameter(sequence + 5, "Disabled", true);
        builder.CloseComponent();
    }

    /// <summary>
    /// Disabled checkbox for showing a flag. No ValueChanged is set, since the value cannot change
    /// here.
    /// </summary>
    private void RenderReadOnlyCheckBox(RenderTreeBuilder builder, int sequence, bool value, string labelKey)
    {
        builder.OpenComponent<MudCheckBox<bool>>(sequence);
        builder.AddComponentParameter(sequence + 1, "Color", Color.Primary);
        builder.AddComponentParameter(sequence + 2, "UncheckedColor", Color.Default);
        builder.AddComponentParameter(sequence + 3, "Value", value);
        builder.AddComponentParameter(sequence + 4, "Label", L[labelKey].Value);
        builder.AddComponentParameter(sequence + 5, "Disabled", true);
        builder.CloseComponent();
    }

    /// <summary>
    /// A color makes a filled button in that color, while null leaves color and variant unset for a
    /// plain button such as Cancel. The skipped sequence slots keep the remaining numbering fixed
    /// either way.
    /// </summary>
    private void RenderDialogButton(RenderTreeBuilder builder, int sequence, string textKey, Func<Task> onClick, Color? color)
    {
        builder.OpenComponent<MudButton>(sequence);
        if (color.HasValue)
        {
            builder.AddComponentParameter(sequence + 1, "Color", color.Value);
            builder.AddComponentParameter(sequence + 2, "Variant", Variant.Filled);
        }
        builder.AddComponentParameter(sequence + 3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddAttribute(sequence + 4, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(0, L[textKey].Value)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Filter state for the select boxes, kept as strings because the selects bind to string
    /// values. All three start at the sentinel, so the first load applies no entity type,
    /// usefulness or handled filter.
    /// </summary>
    public class SearchViewModel
    {
        /// <summary>
        /// Sentinel meaning "no filter", which LoadDataAsync turns into null. An entity type with
        /// this same text would also be read as no filter.
        /// </summary>
        public const string NullSelectionValue = "empty_value";

        public string EntityType { get; set; } = NullSelectionValue;
        public string IsUseful { get; set; } = NullSelectionValue;
        public string IsHandled { get; set; } = NullSelectionValue;
    }
}
