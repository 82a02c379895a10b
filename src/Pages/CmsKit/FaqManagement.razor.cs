/*
 * Provides an admin page for listing, filtering, creating, editing and deleting FAQ sections, with
 * the whole UI built in code through RenderTreeBuilder. OnInitializedAsync loads the permission
 * flags and the full group list once. Both feed the render: the flags decide which buttons, menu
 * items and dialogs exist, and the groups fill the filter and form selects. The MudTable pulls
 * each page on demand through LoadDataAsync, which reads the shared _filter and _selectedGroupId
 * fields. Every dialog action follows the same order: it calls the app service, closes the dialog,
 * then reloads the table through the captured _table reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MudBlazor;
using Ixtetor.CmsKit.Admin.Faqs;
using Ixtetor.Vcp.Application.Dtos;
using Ixtetor.Vcp.AspNetCore.Components.Notifications;
using Ixtetor.Vcp.AspNetCore.Components.Web.Theming.MudBlazor.Layout;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;

/// <summary>
/// Access is limited to the CmsKit.Faq policy. Two routes reach the page, one with a leading
/// culture segment that binds to Culture.
/// </summary>
[Authorize("CmsKit.Faq")]
[Route("/Cms/Faqs")]
[Route("/{culture}/Cms/Faqs")]
public class FaqManagement : CmsKitProMudBlazorComponentBase
{
    /// <summary>
    /// Filled only when the culturized route matches. Nothing in this class reads it.
    /// </summary>
    [Parameter] public string Culture { get; set; }

    [Inject] protected IFaqSectionAdminAppService FaqSectionAdminAppService { get; set; }
    [Inject] protected IFaqGroupAdminAppService FaqGroupAdminAppService { get; set; }
    [Inject] protected NavigationManager NavigationManager { get; set; }
    [Inject] protected IJSRuntime JsRuntime { get; set; }

    /// <summary>
    /// The three flags are set once at initialization and only consulted during render. A dialog
    /// whose flag is false is never rendered, so its captured MudDialog field stays null.
    /// </summary>
    protected bool HasCreatePermission { get; set; }
    protected bool HasUpdatePermission { get; set; }
    protected bool HasDeletePermission { get; set; }

    /// <summary>
    /// Loaded once in OnInitializedAsync and not refreshed afterwards. Groups created elsewhere
    /// only appear after the page is reloaded.
    /// </summary>
    protected List<FaqGroupWithSectionCountDto> Groups { get; set; } = new();

    /// <summary>
    /// Replaced with a fresh instance each time the create dialog opens, so input from an earlier
    /// create never carries over.
    /// </summary>
    protected CreateFaqSectionDto NewEntity { get; set; } = new();
    /// <summary>
    /// Held apart from EditingEntity because UpdateAsync takes the id as a separate argument.
    /// </summary>
    protected Guid EditingEntityId { get; set; }
    protected UpdateFaqSectionDto EditingEntity { get; set; } = new();

    /// <summary>
    /// Assigned by reference capture after the first render. Every reload call checks it for null,
    /// because an event may run before the table exists.
    /// </summary>
    private MudTable<FaqSectionWithQuestionCountDto> _table;
    private MudDialog _createDialog;
    private MudDialog _editDialog;
    private MudDialog _deleteDialog;
    private MudForm _createForm;
    private MudForm _editForm;
    /// <summary>
    /// The row chosen for deletion. It is shared by the confirmation text and ConfirmDeleteAsync,
    /// and CloseDeleteDialogAsync clears it.
    /// </summary>
    private FaqSectionWithQuestionCountDto _deletingEntity;

    /// <summary>
    /// Updated on every keystroke, because the search field is Immediate. It is only sent to the
    /// server when a search or table reload runs.
    /// </summary>
    private string _filter;
    /// <summary>
    /// Null means all groups. The select's "All" item has the value null.
    /// </summary>
    private Guid? _selectedGroupId;

    protected override async Task OnInitializedAsync()
    {
        // Permissions are resolved before the first render that follows this await, so gated parts
        // don't flash in and out.
        await SetPermissionsAsync();
        Groups = await FaqGroupAdminAppService.GetAllAsync();
    }

    protected virtual async Task SetPermissionsAsync()
    {
        // Each check is awaited in turn. Create, update and delete are independent grants.
        HasCreatePermission = await AuthorizationService.IsGrantedAsync("CmsKit.Faq.Create");
        HasUpdatePermission = await AuthorizationService.IsGrantedAsync("CmsKit.Faq.Update");
        HasDeletePermission = await AuthorizationService.IsGrantedAsync("CmsKit.Faq.Delete");
    }

    /// <summary>
    /// Used as the MudTable ServerData callback. The table calls it on first render, on page or
    /// sort changes, and on each ReloadServerData. The page index is zero-based: page 2 with page
    /// size 10 gives SkipCount 20 and MaxResultCount 10.
    /// </summary>
    private async Task<TableData<FaqSectionWithQuestionCountDto>> LoadDataAsync(TableState state, CancellationToken cancellationToken)
    {
        var input = new FaqSectionListFilterDto
        {
            Filter = _filter,
            GroupId = _selectedGroupId,
            SkipCount = state.Page * state.PageSize,
            MaxResultCount = state.PageSize,
            Sorting = BuildSorting(state)
        };

        var result = await FaqSectionAdminAppService.GetListAsync(input);
        return new TableData<FaqSectionWithQuestionCountDto>
        {
            TotalItems = (int)result.TotalCount,
            Items = result.Items
        };
    }

    /// <summary>
    /// Turns the table's sort state into the Sorting text. For example, label "Name" descending
    /// gives "Name DESC", and ascending gives just "Name".
    /// </summary>
    private static string BuildSorting(TableState state)
    {
        // With no label or no direction, null is returned, so the request carries no Sorting and
        // the server's default order applies.
        if (string.IsNullOrWhiteSpace(state.SortLabel) || state.SortDirection == SortDirection.None)
        {
            return null;
        }

        return state.SortDirection == SortDirection.Descending
            ? $"{state.SortLabel} DESC"
            : state.SortLabel;
    }

    /// <summary>
    /// Reloads through ReloadServerData, which calls LoadDataAsync again with the current _filter
    /// and _selectedGroupId. InvokeAsync runs the reload on the component's dispatcher.
    /// </summary>
    protected virtual async Task SearchAsync()
    {
        if (_table != null)
        {
            await InvokeAsync(() => _table.ReloadServerData());
        }
    }

    protected virtual async Task OnSearchKeyDown(KeyboardEventArgs e)
    {
        // Only the Enter key triggers a search. Other keys merely update _filter through
        // ValueChanged.
        if (e.Key == "Enter")
        {
            await SearchAsync();
        }
    }

    /// <summary>
    /// Picking a group reloads right away, while text in the search field waits for Enter or the
    /// Search button.
    /// </summary>
    protected virtual async Task OnGroupFilterChangedAsync(Guid? groupId)
    {
        _selectedGroupId = groupId;
        await SearchAsync();
    }

    protected virtual void NavigateToQuestions(FaqSectionWithQuestionCountDto section)
    {
        // The path is relative, so it resolves against the app's base URI. No culture segment is
        // added even when the page was reached through the culture route.
        NavigationManager.NavigateTo($"Cms/Faqs/Questions/{section.Id}");
    }

    protected virtual async Task CopyWidgetCodeAsync(FaqSectionWithQuestionCountDto section)
    {
        try
        {
            // Builds a widget shortcode from the section's group name and section name. For group
            // "General" and section "Billing" it gives [Widget Type="Faq" groupName="General"
            // sectionName="Billing"]. The names are inserted as they are, with no escaping.
            var widgetCode = $"[Widget Type=\"Faq\" groupName=\"{section.GroupName}\" sectionName=\"{section.Name}\"]";
            // Uses the browser Clipboard API through JS interop. If the call throws, the catch
            // block handles it and no success message is shown.
            await JsRuntime.InvokeVoidAsync("navigator.clipboard.writeText", widgetCode);
            await Notify.Success(L["CopiedWidgetCode"]);
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }

    protected virtual async Task OpenCreateDialogAsync()
    {
        // Defaults the group to the first loaded group. With no groups it falls back to
        // Guid.Empty, and the select then shows no matching item.
        NewEntity = new CreateFaqSectionDto
        {
            GroupId = Groups.FirstOrDefault()?.Id ?? Guid.Empty
        };

        // The dialog reference exists only if HasCreatePermission rendered it. Without it, opening
        // does nothing.
        if (_createDialog != null)
        {
            await InvokeAsync(() => _createDialog.ShowAsync());
        }
    }

    protected virtual async Task CloseCreateDialogAsync()
    {
        if (_createDialog != null)
        {
            await InvokeAsync(() => _createDialog.CloseAsync());
        }
    }

    /// <summary>
    /// If CreateAsync throws, the close and reload are skipped. The dialog stays open with the
    /// entered values, and the error goes to HandleErrorAsync.
    /// </summary>
    protected virtual async Task CreateEntityAsync()
    {
        try
        {
            await FaqSectionAdminAppService.CreateAsync(NewEntity);
            await CloseCreateDialogAsync();
            if (_table != null)
            {
                // Reloads after closing, so the new section shows up within the current filter,
                // sort and page.
                await InvokeAsync(() => _table.ReloadServerData());
            }
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }

    /// <summary>
    /// The form binds to EditingEntity, a DTO mapped from the row, rather than to the row itself.
    /// Edits reach the table only through the reload after a successful update.
    /// </summary>
    protected virtual async Task OpenEditDialogAsync(FaqSectionWithQuestionCountDto entity)
    {
        EditingEntityId = entity.Id;
        // Only the fields that UpdateFaqSectionDto shares with the row are carried over. The
        // question count and creation time have no place in the edit form.
        EditingEntity = ObjectMapper.Map<FaqSectionWithQuestionCountDto, UpdateFaqSectionDto>(entity);

        if (_editDialog != null)
        {
            await InvokeAsync(() => _editDialog.ShowAsync());
        }
    }

    protected virtual async Task CloseEditDialogAsync()
    {
        if (_editDialog != null)
        {
            await InvokeAsync(() => _editDialog.CloseAsync());
        }
    }

    /// <summary>
    /// Works like CreateEntityAsync. On failure the edit dialog stays open and EditingEntityId
    /// still points at the same section for a retry.
    /// </summary>
    protected virtual async Task UpdateEntityAsync()
    {
        try
        {
            await FaqSectionAdminAppService.UpdateAsync(EditingEntityId, EditingEntity);
            await CloseEditDialogAsync();
            if (_table != null)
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
    /// The row is stored before the dialog is shown, so BuildDeleteContent has a name to put in the
    /// confirmation text when the dialog renders.
    /// </summary>
    protected virtual async Task OpenDeleteDialogAsync(FaqSectionWithQuestionCountDto entity)
    {
        _deletingEntity = entity;
        if (_deleteDialog != null)
        {
            await InvokeAsync(() => _deleteDialog.ShowAsync());
        }
    }

    protected virtual async Task CloseDeleteDialogAsync()
    {
        // Cleared before closing. A stale row can't be deleted by a later confirm, and the
        // confirmation text renders empty until the next open.
        _deletingEntity = null;
        if (_deleteDialog != null)
        {
            await InvokeAsync(() => _deleteDialog.CloseAsync());
        }
    }

    protected virtual async Task ConfirmDeleteAsync()
    {
        // Guards against a confirm with no row selected, for example after the dialog was already
        // closed and cleared.
        if (_deletingEntity == null) return;

        try
        {
            await FaqSectionAdminAppService.DeleteAsync(_deletingEntity.Id);
            // Closing also nulls _deletingEntity, which is why the delete call reads the id first.
            await CloseDeleteDialogAsync();
            if (_table != null)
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
    /// Sequence numbers are fixed literals for each position. Blazor's diff relies on them staying
    /// the same between renders, so new elements need unused numbers rather than renumbering.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Title", (string)L["Faqs"]);
        builder.CloseComponent();

        if (HasCreatePermission)
        {
            builder.OpenComponent<MudItem>(2);
            builder.AddComponentParameter(3, "Class", "mt-4 d-flex justify-end");
            // A child fragment has its own sequence numbering, so it starts again at 0.
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(b =>
            {
                b.OpenComponent<MudButton>(0);
                b.AddComponentParameter(1, "Variant", Variant.Filled);
                b.AddComponentParameter(2, "Color", Color.Primary);
                b.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenCreateDialogAsync));
                b.AddComponentParameter(4, "ChildContent", Text(L["NewFaq"]));
                b.CloseComponent();
            }));
            builder.CloseComponent();
        }

        builder.OpenComponent<MudCard>(5);
        builder.AddComponentParameter(6, "Class", "mt-4");
        // The filter area and the table each sit in their own card. CardContent wraps the given
        // fragment in MudCardContent.
        builder.AddComponentParameter(7, "ChildContent", CardContent(BuildFilters));
        builder.CloseComponent();

        builder.OpenComponent<MudCard>(8);
        builder.AddComponentParameter(9, "Class", "mt-4");
        builder.AddComponentParameter(10, "ChildContent", CardContent(BuildTable));
        builder.CloseComponent();

        if (HasCreatePermission)
        {
            // Dialogs are always in the tree once permitted. Their visibility is controlled
            // through ShowAsync and CloseAsync on the captured references, and the last argument
            // stores each reference in its field.
            BuildDialog(builder, 11, L["NewFaq"], BuildCreateForm, L["Save"], Color.Primary,
                CreateEntityAsync, CloseCreateDialogAsync, true, dialog => _createDialog = dialog);
        }

        if (HasUpdatePermission)
        {
            BuildDialog(builder, 12, L["Edit"], BuildEditForm, L["Save"], Color.Primary,
                UpdateEntityAsync, CloseEditDialogAsync, true, dialog => _editDialog = dialog);
        }

        if (HasDeletePermission)
        {
            // The delete dialog passes fullWidth false, so it gets a narrower dialog without
            // Escape-key closing.
            BuildDialog(builder, 13, L["AreYouSure"], BuildDeleteContent, L["Delete"], Color.Error,
                ConfirmDeleteAsync, CloseDeleteDialogAsync, false, dialog => _deleteDialog = dialog);
        }
    }

    /// <summary>
    /// Wraps plain text as a RenderFragment, so localized strings can be passed wherever MudBlazor
    /// expects ChildContent.
    /// </summary>
    private static RenderFragment Text(string text) => builder => builder.AddContent(0, text);

    private static RenderFragment CardContent(RenderFragment content) => builder =>
    {
        builder.OpenComponent<MudCardContent>(0);
        builder.AddComponentParameter(1, "ChildContent", content);
        builder.CloseComponent();
    };

    /// <summary>
    /// Draws two link buttons between the groups page and this sections page, then a grid with the
    /// text filter, the group filter and a Search button.
    /// </summary>
    private void BuildFilters(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Row", true);
        builder.AddComponentParameter(2, "Class", "mb-4");
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(b =>
        {
            b.OpenComponent<MudButton>(0);
            b.AddComponentParameter(1, "Variant", Variant.Text);
            b.AddComponentParameter(2, "Href", "/Cms/Faqs/Groups");
            b.AddComponentParameter(3, "ChildContent", Text(L["Groups"]));
            b.CloseComponent();

            // The Sections button is Filled while Groups is Text, marking this page as the current
            // one.
            b.OpenComponent<MudButton>(4);
            b.AddComponentParameter(5, "Variant", Variant.Filled);
            b.AddComponentParameter(6, "Color", Color.Primary);
            b.AddComponentParameter(7, "Href", "/Cms/Faqs");
            b.AddComponentParameter(8, "ChildContent", Text(L["Sections"]));
            b.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudGrid>(4);
        builder.AddComponentParameter(5, "Class", "mb-4");
        builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(b =>
        {
            b.OpenComponent<MudItem>(0);
            b.AddComponentParameter(1, "xs", 12);
            b.AddComponentParameter(2, "sm", 5);
            b.AddComponentParameter(3, "md", 5);
            b.AddComponentParameter(4, "ChildContent", (RenderFragment)(b2 =>
            {
                b2.OpenComponent<MudTextField<string>>(0);
                b2.AddComponentParameter(1, "Margin", Margin.Dense);
                b2.AddComponentParameter(2, "Placeholder", (string)L["Search"]);
                b2.AddComponentParameter(3, "Adornment", Adornment.Start);
                b2.AddComponentParameter(4, "AdornmentIcon", Icons.Material.Filled.Search);
                // Immediate makes ValueChanged fire on every input rather than on blur, so _filter
                // is current when Enter is pressed.
                b2.AddComponentParameter(5, "Immediate", true);
                b2.AddComponentParameter(6, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnSearchKeyDown));
                b2.AddComponentParameter(7, "Value", _filter);
                b2.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _filter = value));
                b2.CloseComponent();
            }));
            b.CloseComponent();

            b.OpenComponent<MudItem>(5);
            b.AddComponentParameter(6, "xs", 12);
            b.AddComponentParameter(7, "sm", 5);
            b.AddComponentParameter(8, "md", 5);
            b.AddComponentParameter(9, "ChildContent", (RenderFragment)(b2 =>
            {
                b2.OpenComponent<MudSelect<Guid?>>(0);
                b2.AddComponentParameter(1, "Margin", Margin.Dense);
                b2.AddComponentParameter(2, "Value", _selectedGroupId);
                b2.AddComponentParameter(3, "Label", (string)L["GroupName"]);
                b2.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, OnGroupFilterChangedAsync));
                b2.AddComponentParameter(5, "ChildContent", (RenderFragment)(b3 =>
                {
                    b3.OpenComponent<MudSelectItem<Guid?>>(0);
                    // The first entry carries a null value, which maps to no group filter in
                    // LoadDataAsync.
                    b3.AddComponentParameter(1, "Value", null);
                    b3.AddComponentParameter(2, "ChildContent", Text(L["All"]));
                    b3.CloseComponent();

                    foreach (var group in Groups)
                    {
                        // Each loop pass reuses sequences 3 to 5. Blazor accepts repeated sequence
                        // numbers for content produced in a loop.
                        b3.OpenComponent<MudSelectItem<Guid?>>(3);
                        b3.AddComponentParameter(4, "Value", group.Id);
                        b3.AddComponentParameter(5, "ChildContent", Text(group.Name));
                        b3.CloseComponent();
                    }
                }));
                b2.CloseComponent();
            }));
            b.CloseComponent();

            // The search button column takes 2 of 12 columns, matching the 5 + 5 used by the two
            // filter fields on small screens and up.
            b.OpenComponent<MudItem>(10);
            b.AddComponentParameter(11, "xs", 12);
            b.AddComponentParameter(12, "sm", 2);
            b.AddComponentParameter(13, "md", 2);
            b.AddComponentParameter(14, "Class", "d-flex align-end");
            b.AddComponentParameter(15, "ChildContent", (RenderFragment)(b2 =>
            {
                b2.OpenComponent<MudButton>(0);
                b2.AddComponentParameter(1, "Variant", Variant.Filled);
                b2.AddComponentParameter(2, "Color", Color.Primary);
                b2.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchAsync));
                b2.AddComponentParameter(4, "FullWidth", true);
                b2.AddComponentParameter(5, "ChildContent", Text(L["Search"]));
                b2.CloseComponent();
            }));
            b.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Configures a server-side MudTable. All paging, sorting and filtering go through
    /// LoadDataAsync rather than being done on the client.
    /// </summary>
    private void BuildTable(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTable<FaqSectionWithQuestionCountDto>>(0);
        builder.AddComponentParameter(1, "ServerData",
            new Func<TableState, CancellationToken, Task<TableData<FaqSectionWithQuestionCountDto>>>(LoadDataAsync));
        builder.AddComponentParameter(2, "Hover", true);
        builder.AddComponentParameter(3, "Dense", true);
        builder.AddComponentParameter(4, "Bordered", true);
        builder.AddComponentParameter(5, "Elevation", 0);
        builder.AddComponentParameter(6, "HeaderContent", (RenderFragment)(b =>
        {
            AddHeader(b, 0, Text(L["Actions"]));
            // Each sortable header's label string is what BuildSorting sends as Sorting, so
            // renaming one changes the request sent to GetListAsync.
            AddHeader(b, 1, SortableHeader("Order"));
            AddHeader(b, 2, SortableHeader("Name"));
            AddHeader(b, 3, SortableHeader("QuestionCount"));
            AddHeader(b, 4, SortableHeader("CreationTime"));
        }));
        // The row cells follow the header order: actions, then Order, Name, QuestionCount and
        // CreationTime.
        builder.AddComponentParameter(7, "RowTemplate", (RenderFragment<FaqSectionWithQuestionCountDto>)(context => b =>
        {
            b.OpenComponent<MudTd>(0);
            b.AddComponentParameter(1, "ChildContent", ActionsMenu(context));
            b.CloseComponent();

            AddCell(b, 2, L["Order"], context.Order);
            AddCell(b, 3, L["Name"], context.Name);
            AddCell(b, 4, L["QuestionCount"], context.QuestionCount);
            AddCell(b, 5, L["CreationTime"], context.CreationTime);
        }));
        builder.AddComponentParameter(8, "PagerContent", (RenderFragment)(b =>
        {
            b.OpenComponent<MudTablePager>(0);
            b.CloseComponent();
        }));
        // Captures the table instance after render. The reload calls elsewhere depend on this
        // field.
        builder.AddComponentReferenceCapture(9, value => _table = (MudTable<FaqSectionWithQuestionCountDto>)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// OpenRegion gives the header its own sequence space. Callers pass only one distinct number
    /// per header and can't collide with the 0 and 1 used inside.
    /// </summary>
    private static void AddHeader(RenderTreeBuilder builder, int sequence, RenderFragment content)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudTh>(0);
        builder.AddComponentParameter(1, "ChildContent", content);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// The sort label also serves as the localization key for the header text.
    /// </summary>
    private RenderFragment SortableHeader(string sortLabel) => builder =>
    {
        builder.OpenComponent<MudTableSortLabel<FaqSectionWithQuestionCountDto>>(0);
        builder.AddComponentParameter(1, "SortLabel", sortLabel);
        builder.AddComponentParameter(2, "ChildContent", Text(L[sortLabel]));
        builder.CloseComponent();
    };

    /// <summary>
    /// DataLabel gives MudTable the column caption it shows when rows stack on narrow screens. The
    /// value is rendered through AddContent as an object, in its default string form.
    /// </summary>
    private static void AddCell(RenderTreeBuilder builder, int sequence, string dataLabel, object value)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudTd>(0);
        builder.AddComponentParameter(1, "DataLabel", dataLabel);
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(b => b.AddContent(0, value)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Each menu item's click lambda captures this row's DTO. The actions target the row the menu
    /// belongs to.
    /// </summary>
    private RenderFragment ActionsMenu(FaqSectionWithQuestionCountDto context) => builder =>
    {
        builder.OpenComponent<MudMenu>(0);
        builder.AddComponentParameter(1, "Icon", Icons.Material.Filled.MoreVert);
        builder.AddComponentParameter(2, "Dense", true);
        builder.AddComponentParameter(3, "AnchorOrigin", Origin.BottomLeft);
        builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(b =>
        {
            // Edit and Manage Questions both depend on the update permission. Copy Widget Code,
            // further down, is always offered.
            if (HasUpdatePermission)
            {
                b.OpenComponent<MudMenuItem>(0);
                b.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenEditDialogAsync(context)));
                b.AddComponentParameter(2, "ChildContent", Text(L["Edit"]));
                b.CloseComponent();

                b.OpenComponent<MudMenuItem>(3);
                b.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToQuestions(context)));
                b.AddComponentParameter(5, "ChildContent", Text(L["ManageQuestions"]));
                b.CloseComponent();
            }

            if (HasDeletePermission)
            {
                b.OpenComponent<MudMenuItem>(6);
                b.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDeleteDialogAsync(context)));
                b.AddComponentParameter(8, "ChildContent", Text(L["Delete"]));
                b.CloseComponent();
            }

            b.OpenComponent<MudMenuItem>(9);
            b.AddComponentParameter(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CopyWidgetCodeAsync(context)));
            b.AddComponentParameter(11, "ChildContent", Text(L["CopyWidgetCode"]));
            b.CloseComponent();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Shared builder for the create, edit and delete dialogs. The caller supplies the title, the
    /// body fragment, the confirm label and color, the two handlers, the width mode and a callback
    /// to store the dialog reference.
    /// </summary>
    private void BuildDialog(
        RenderTreeBuilder builder,
        int sequence,
        string title,
        RenderFragment content,
        string confirmText,
        Color confirmColor,
        Func<Task> onConfirm,
        Func<Task> onCancel,
        bool fullWidth,
        Action<MudDialog> captureDialog)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudDialog>(0);
        builder.AddComponentParameter(1, "DefaultFocus", DefaultFocus.FirstChild);
        // BackdropClick false keeps an outside click from closing the dialog in both modes. Only
        // the full-width mode also allows Escape to close it.
        builder.AddComponentParameter(2, "Options", fullWidth
            ? new DialogOptions { BackdropClick = false, MaxWidth = MaxWidth.Small, FullWidth = true, CloseOnEscapeKey = true }
            : new DialogOptions { BackdropClick = false, MaxWidth = MaxWidth.Small });
        builder.AddComponentParameter(3, "TitleContent", (RenderFragment)(b =>
        {
            b.OpenComponent<MudText>(0);
            b.AddComponentParameter(1, "Typo", Typo.h6);
            b.AddComponentParameter(2, "ChildContent", Text(title));
            b.CloseComponent();
        }));
        builder.AddComponentParameter(4, "DialogContent", content);
        builder.AddComponentParameter(5, "DialogActions", (RenderFragment)(b =>
        {
            b.OpenComponent<MudButton>(0);
            // Cancel runs the caller's close method. For delete, that also clears _deletingEntity.
            b.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onCancel));
            b.AddComponentParameter(2, "ChildContent", Text(L["Cancel"]));
            b.CloseComponent();

            b.OpenComponent<MudButton>(3);
            b.AddComponentParameter(4, "Color", confirmColor);
            b.AddComponentParameter(5, "Variant", Variant.Filled);
            b.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onConfirm));
            b.AddComponentParameter(7, "ChildContent", Text(confirmText));
            b.CloseComponent();
        }));
        // Hands the rendered MudDialog back to the caller's setter, which is how the
        // _createDialog, _editDialog and _deleteDialog fields get filled.
        builder.AddComponentReferenceCapture(6, value => captureDialog((MudDialog)value));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Produces MudSelectItem&lt;Guid&gt; entries to match the non-nullable MudSelect&lt;Guid&gt;
    /// in both forms. The filter uses Guid? items instead, so it can offer "All".
    /// </summary>
    private void BuildGroupItems(RenderTreeBuilder builder)
    {
        foreach (var group in Groups)
        {
            builder.OpenComponent<MudSelectItem<Guid>>(0);
            builder.AddComponentParameter(1, "Value", group.Id);
            builder.AddComponentParameter(2, "ChildContent", Text(group.Name));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// The fields bind to NewEntity: each Value is read at render and each ValueChanged writes
    /// straight back to the DTO that CreateEntityAsync sends.
    /// </summary>
    private void BuildCreateForm(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudForm>(0);
        builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(b =>
        {
            b.OpenComponent<MudSelect<Guid>>(0);
            b.AddComponentParameter(1, "Margin", Margin.Dense);
            b.AddComponentParameter(2, "Label", $"{L["GroupName"]} *");
            b.AddComponentParameter(3, "Value", NewEntity.GroupId);
            b.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<Guid>(this, value => NewEntity.GroupId = value));
            b.AddComponentParameter(5, "ChildContent", (RenderFragment)BuildGroupItems);
            b.CloseComponent();

            b.OpenComponent<MudTextField<string>>(6);
            b.AddComponentParameter(7, "Margin", Margin.Dense);
            b.AddComponentParameter(8, "Label", $"{L["Name"]} *");
            // Required applies to the name only. Group and order carry a "*" in their labels but
            // no Required flag.
            b.AddComponentParameter(9, "Required", true);
            b.AddComponentParameter(10, "Value", NewEntity.Name);
            b.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<string>(this, value => NewEntity.Name = value));
            b.CloseComponent();

            b.OpenComponent<MudNumericField<int>>(12);
            b.AddComponentParameter(13, "Margin", Margin.Dense);
            b.AddComponentParameter(14, "Label", $"{L["Order"]} *");
            b.AddComponentParameter(15, "Value", NewEntity.Order);
            b.AddComponentParameter(16, "ValueChanged", EventCallback.Factory.Create<int>(this, value => NewEntity.Order = value));
            b.CloseComponent();
        }));
        // Stores the form instance in _createForm once it renders.
        builder.AddComponentReferenceCapture(2, value => _createForm = (MudForm)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Same layout as the create form, but bound to EditingEntity, which OpenEditDialogAsync fills
    /// before showing the dialog.
    /// </summary>
    private void BuildEditForm(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudForm>(0);
        builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(b =>
        {
            b.OpenComponent<MudSelect<Guid>>(0);
            b.AddComponentParameter(1, "Margin", Margin.Dense);
            b.AddComponentParameter(2, "Label", $"{L["GroupName"]} *");
            b.AddComponentParameter(3, "Value", EditingEntity.GroupId);
            b.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<Guid>(this, value => EditingEntity.GroupId = value));
            b.AddComponentParameter(5, "ChildContent", (RenderFragment)BuildGroupItems);
            b.CloseComponent();

            b.OpenComponent<MudTextField<string>>(6);
            b.AddComponentParameter(7, "Margin", Margin.Dense);
            b.AddComponentParameter(8, "Label", $"{L["Name"]} *");
            b.AddComponentParameter(9, "Required", true);
            b.AddComponentParameter(10, "Value", EditingEntity.Name);
            b.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<string>(this, value => EditingEntity.Name = value));
            b.CloseComponent();

            b.OpenComponent<MudNumericField<int>>(12);
            b.AddComponentParameter(13, "Margin", Margin.Dense);
            b.AddComponentParameter(14, "Label", $"{L["Order"]} *");
            b.AddComponentParameter(15, "Value", EditingEntity.Order);
            b.AddComponentParameter(16, "ValueChanged", EventCallback.Factory.Create<int>(this, value => EditingEntity.Order = value));
            b.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(2, value => _editForm = (MudForm)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders nothing when no row is selected, such as after CloseDeleteDialogAsync has cleared
    /// it. Otherwise the row's name is passed as the format argument of the localized confirmation
    /// message.
    /// </summary>
    private void BuildDeleteContent(RenderTreeBuilder builder)
    {
        if (_deletingEntity != null)
        {
            builder.OpenComponent<MudText>(0);
            builder.AddComponentParameter(1, "ChildContent", Text(L["FaqDeletionConfirmationMessage", _deletingEntity.Name]));
            builder.CloseComponent();
        }
    }
}
