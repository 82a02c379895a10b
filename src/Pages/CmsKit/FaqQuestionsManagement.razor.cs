/*
 * Renders an admin page that lists, creates, edits, reorders and deletes the questions of one FAQ
 * section, building its whole UI in code through RenderTreeBuilder rather than markup. On
 * initialization it reads three permission flags and loads the section. Those flags decide whether
 * the create button, the row menu items and the dialogs are rendered at all. The MudTable pulls
 * pages through LoadDataAsync, which turns the table's paging and sort state into a list filter
 * for the question service. Dialogs, forms and the table are reached through references captured
 * during rendering, so action methods check them for null, call the service, reload the table on
 * success and pass any exception to HandleErrorAsync.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Ixtetor.Vcp.AspNetCore.Components.Web.Theming.MudBlazor;
using Ixtetor.Vcp.AspNetCore.Components.Web.Theming.MudBlazor.Layout;
using Ixtetor.Vcp.Authorization;
using Ixtetor.CmsKit.Admin.Faqs;
using Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;

/// <summary>
/// Access requires the named authorization policy. The two routes serve the same page with or
/// without a leading culture segment, and the guid constraint stops a non-guid section id from
/// matching either route.
/// </summary>
[Authorize("CmsKit.Faq")]
[Route("/Cms/Faqs/Questions/{SectionId:guid}")]
[Route("/{culture}/Cms/Faqs/Questions/{SectionId:guid}")]
public class FaqQuestionsManagement : CmsKitProMudBlazorComponentBase
{
    /// <summary>
    /// Bound from the culture route segment; null when the page is reached through the route
    /// without it.
    /// </summary>
    [Parameter]
    public string? Culture { get; set; }

    /// <summary>
    /// Bound from the route and used both to load the section and to scope each list query and each
    /// new question to it.
    /// </summary>
    [Parameter]
    public Guid SectionId { get; set; }

    [Inject]
    protected IFaqQuestionAdminAppService FaqQuestionAdminAppService { get; set; } = default!;

    [Inject]
    protected IFaqSectionAdminAppService FaqSectionAdminAppService { get; set; } = default!;

    [Inject]
    protected NavigationManager NavigationManager { get; set; } = default!;

    /// <summary>
    /// The three flags start false and are set once in SetPermissionsAsync. A render that happens
    /// before then shows no create button, no menu items and no dialogs.
    /// </summary>
    protected bool HasCreatePermission { get; set; }
    protected bool HasUpdatePermission { get; set; }
    protected bool HasDeletePermission { get; set; }

    /// <summary>
    /// Null until OnInitializedAsync has loaded it; the toolbar falls back to an empty name
    /// meanwhile.
    /// </summary>
    protected FaqSectionDto? Section { get; set; }

    /// <summary>
    /// Holds the id of the question being edited, because the update call takes the id separately
    /// from the mapped UpdateFaqQuestionDto.
    /// </summary>
    protected Guid EditingEntityId { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // Permissions are read before the section is loaded; a render that happens during either
        // await sees the flags and Section at their defaults.
        await SetPermissionsAsync();

        Section = await FaqSectionAdminAppService.GetAsync(SectionId);
    }

    /// <summary>
    /// Each flag comes from its own awaited permission check, and overriding this method replaces
    /// all three checks.
    /// </summary>
    protected virtual async Task SetPermissionsAsync()
    {
        HasCreatePermission = await AuthorizationService.IsGrantedAsync("CmsKit.Faq.Create");
        HasUpdatePermission = await AuthorizationService.IsGrantedAsync("CmsKit.Faq.Update");
        HasDeletePermission = await AuthorizationService.IsGrantedAsync("CmsKit.Faq.Delete");
    }

    protected virtual void GoBack()
    {
        // A relative path, so NavigationManager resolves it against the app's base URI.
        NavigationManager.NavigateTo("Cms/Faqs");
    }

    /// <summary>
    /// Called by the MudTable whenever it needs a page, such as after paging, sorting or
    /// ReloadServerData. With zero-based Page 2 and PageSize 10, the filter skips 20 items and asks
    /// for 10.
    /// </summary>
    private async Task<TableData<FaqQuestionDto>> LoadDataAsync(TableState state, CancellationToken cancellationToken)
    {
        var input = new FaqQuestionListFilterDto
        {
            SectionId = SectionId,
            SkipCount = state.Page * state.PageSize,
            MaxResultCount = state.PageSize,
            Sorting = BuildSorting(state)
        };

        var result = await FaqQuestionAdminAppService.GetListAsync(input);

        // TotalCount is narrowed to int because TableData holds an int total, which the pager uses
        // to work out the page count.
        return new TableData<FaqQuestionDto>
        {
            TotalItems = (int)result.TotalCount,
            Items = result.Items
        };
    }

    /// <summary>
    /// Builds the sort string the service receives. SortLabel Title with Descending gives "Title
    /// DESC" and Ascending gives "Title". A blank label or SortDirection.None gives null, which
    /// leaves the order to the service.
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

    /// <summary>
    /// Asks the service to move the question up, shows a success message, then reloads the current
    /// page so the new Order values appear. A failure skips both the message and the reload and
    /// goes to HandleErrorAsync.
    /// </summary>
    protected virtual async Task MoveUpAsync(FaqQuestionDto question)
    {
        try
        {
            await FaqQuestionAdminAppService.MoveUpAsync(question.Id);
            await Notify.Success(L["SuccessfullyMovedUp"]);
            if (_table != null)
            {
                // InvokeAsync runs the reload on the component's dispatcher. _table stays null
                // until the table has rendered and its reference has been captured.
                await InvokeAsync(() => _table.ReloadServerData());
            }
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }

    /// <summary>
    /// Mirrors MoveUpAsync, with the opposite service call and message.
    /// </summary>
    protected virtual async Task MoveDownAsync(FaqQuestionDto question)
    {
        try
        {
            await FaqQuestionAdminAppService.MoveDownAsync(question.Id);
            await Notify.Success(L["SuccessfullyMovedDown"]);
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

    protected virtual async Task OpenCreateDialogAsync()
    {
        // A fresh DTO on each open discards values typed into an earlier cancelled dialog and ties
        // the new question to this page's section.
        NewEntity = new CreateFaqQuestionDto
        {
            SectionId = SectionId
        };
        // The dialog exists only when HasCreatePermission was true at render time; otherwise the
        // reference is null and opening does nothing.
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
    /// Validates the captured form first and returns without calling the service when it is
    /// invalid, which leaves the dialog open. If no form reference has been captured, validation is
    /// skipped. The dialog closes only after CreateAsync succeeds, so a service error keeps the
    /// user's input in place.
    /// </summary>
    protected virtual async Task CreateEntityAsync()
    {
        try
        {
            if (_createForm != null)
            {
                await _createForm.Validate();
                if (!_createForm.IsValid)
                {
                    return;
                }
            }

            await FaqQuestionAdminAppService.CreateAsync(NewEntity);
            await CloseCreateDialogAsync();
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

    protected virtual async Task OpenEditDialogAsync(FaqQuestionDto entity)
    {
        EditingEntityId = entity.Id;
        // Maps the row into a new update DTO, so edits change that DTO and the table row stays as
        // it was until the reload after a successful update.
        EditingEntity = ObjectMapper.Map<FaqQuestionDto, UpdateFaqQuestionDto>(entity);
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
    /// Follows the same validate, call, close and reload steps as CreateEntityAsync, using the id
    /// stored when the dialog was opened.
    /// </summary>
    protected virtual async Task UpdateEntityAsync()
    {
        try
        {
            if (_editForm != null)
            {
                await _editForm.Validate();
                if (!_editForm.IsValid)
                {
                    return;
                }
            }

            await FaqQuestionAdminAppService.UpdateAsync(EditingEntityId, EditingEntity);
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

    protected virtual async Task OpenDeleteDialogAsync(FaqQuestionDto entity)
    {
        // Remembers the row to delete; the dialog body renders its message only while this is set.
        _deletingEntity = entity;
        if (_deleteDialog != null)
        {
            await InvokeAsync(() => _deleteDialog.ShowAsync());
        }
    }

    protected virtual async Task CloseDeleteDialogAsync()
    {
        // Clearing the target before closing means that both a cancel and a completed delete leave
        // no stale target for a later confirm.
        _deletingEntity = null;
        if (_deleteDialog != null)
        {
            await InvokeAsync(() => _deleteDialog.CloseAsync());
        }
    }

    protected virtual async Task ConfirmDeleteAsync()
    {
        // Returns without a service call when no target is pending, such as after the dialog was
        // already closed.
        if (_deletingEntity is null)
        {
            return;
        }

        try
        {
            await FaqQuestionAdminAppService.DeleteAsync(_deletingEntity.Id);
            // Reached only when DeleteAsync succeeds; on failure the dialog and its target stay,
            // so the user can retry or cancel.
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
    /// Sequence numbers 0 to 12 are fixed per call site so Blazor's diff can match frames between
    /// renders. Each dialog has its own number because it appears only under its own permission
    /// check.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Title", (string)L["Faqs"]);
        builder.CloseComponent();

        builder.OpenComponent<MudStack>(2);
        builder.AddComponentParameter(3, "Row", true);
        builder.AddComponentParameter(4, "Justify", Justify.SpaceBetween);
        builder.AddComponentParameter(5, "AlignItems", AlignItems.Center);
        builder.AddComponentParameter(6, "Class", "mt-4 mb-2");
        // The method group becomes a RenderFragment, so the toolbar is rebuilt with the current
        // Section and flags on each render.
        builder.AddComponentParameter(7, "ChildContent", (RenderFragment)BuildToolbar);
        builder.CloseComponent();

        builder.OpenComponent<MudCard>(8);
        builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardContent>(0);
            card.AddComponentParameter(1, "ChildContent", (RenderFragment)BuildTable);
            card.CloseComponent();
        }));
        builder.CloseComponent();

        if (HasCreatePermission)
        {
            // The last argument stores the captured MudDialog in the field that
            // OpenCreateDialogAsync and CloseCreateDialogAsync read.
            AddDialog(builder, 10, L["NewQuestion"], MaxWidth.Medium, true,
                BuildCreateForm,
                actions => AddDialogActions(actions, CloseCreateDialogAsync, CreateEntityAsync, L["Save"], Color.Primary),
                dialog => _createDialog = dialog);
        }

        if (HasUpdatePermission)
        {
            AddDialog(builder, 11, L["Edit"], MaxWidth.Medium, true,
                BuildEditForm,
                actions => AddDialogActions(actions, CloseEditDialogAsync, UpdateEntityAsync, L["Save"], Color.Primary),
                dialog => _editDialog = dialog);
        }

        if (HasDeletePermission)
        {
            // Passing null for fullWidth leaves the dialog's full-width option unset, unlike the
            // two form dialogs.
            AddDialog(builder, 12, L["AreYouSure"], MaxWidth.Small, null,
                content =>
                {
                    if (_deletingEntity != null)
                    {
                        content.OpenComponent<MudText>(0);
                        content.AddComponentParameter(1, "ChildContent", TextContent(L["ItemWillBeDeletedMessage"]));
                        content.CloseComponent();
                    }
                },
                actions => AddDialogActions(actions, CloseDeleteDialogAsync, ConfirmDeleteAsync, L["Delete"], Color.Error),
                dialog => _deleteDialog = dialog);
        }
    }

    private void BuildToolbar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.h5);
        // The localizer formats the ManageQuestion text with the section name, and an empty string
        // is used until Section has loaded.
        builder.AddComponentParameter(2, "ChildContent", TextContent(L["ManageQuestion", Section?.Name ?? string.Empty]));
        builder.CloseComponent();

        builder.OpenComponent<MudStack>(3);
        builder.AddComponentParameter(4, "Row", true);
        builder.AddComponentParameter(5, "Spacing", 2);
        builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(buttons =>
        {
            buttons.OpenComponent<MudButton>(0);
            buttons.AddComponentParameter(1, "Color", Color.Default);
            buttons.AddComponentParameter(2, "StartIcon", Icons.Material.Filled.ArrowBack);
            // Creating the callback with this as receiver makes the component re-render after the
            // handler completes.
            buttons.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GoBack));
            buttons.AddComponentParameter(4, "ChildContent", TextContent(L["GoBack"]));
            buttons.CloseComponent();

            if (HasCreatePermission)
            {
                buttons.OpenComponent<MudButton>(5);
                buttons.AddComponentParameter(6, "Variant", Variant.Filled);
                buttons.AddComponentParameter(7, "Color", Color.Primary);
                buttons.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenCreateDialogAsync));
                buttons.AddComponentParameter(9, "ChildContent", TextContent(L["NewQuestion"]));
                buttons.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    private void BuildTable(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTable<FaqQuestionDto>>(0);
        // Supplying ServerData makes the table call LoadDataAsync for each page instead of holding
        // all items itself.
        builder.AddComponentParameter(1, "ServerData", new Func<TableState, CancellationToken, Task<TableData<FaqQuestionDto>>>(LoadDataAsync));
        builder.AddComponentParameter(2, "Hover", true);
        builder.AddComponentParameter(3, "Dense", true);
        builder.AddComponentParameter(4, "Bordered", true);
        builder.AddComponentParameter(5, "Elevation", 0);
        builder.AddComponentParameter(6, "HeaderContent", (RenderFragment)(header =>
        {
            header.OpenComponent<MudTh>(0);
            header.AddComponentParameter(1, "ChildContent", TextContent(L["Actions"]));
            header.CloseComponent();

            // Each header's label string is both the SortLabel that reaches LoadDataAsync and the
            // localization key for its caption.
            AddSortableHeader(header, 2, "Order");
            AddSortableHeader(header, 3, "Title");
            AddSortableHeader(header, 4, "CreationTime");
        }));
        // RowTemplate takes one FaqQuestionDto and returns the fragment for that row; the actions
        // cell captures that row for its menu.
        builder.AddComponentParameter(7, "RowTemplate", (RenderFragment<FaqQuestionDto>)(context => row =>
        {
            row.OpenComponent<MudTd>(0);
            row.AddComponentParameter(1, "ChildContent", (RenderFragment)(cell => BuildActionsMenu(cell, context)));
            row.CloseComponent();

            AddCell(row, 2, L["Order"], context.Order);
            AddCell(row, 3, L["Title"], context.Title);
            AddCell(row, 4, L["CreationTime"], context.CreationTime);
        }));
        builder.AddComponentParameter(8, "PagerContent", (RenderFragment)(pager =>
        {
            pager.OpenComponent<MudTablePager>(0);
            pager.CloseComponent();
        }));
        // Captures the table so the action methods can call ReloadServerData on it.
        builder.AddComponentReferenceCapture(9, reference => _table = (MudTable<FaqQuestionDto>)reference);
        builder.CloseComponent();
    }

    /// <summary>
    /// The region gives the inner frames their own sequence space, so this helper can reuse 0 and 1
    /// each time it is called at a different outer sequence.
    /// </summary>
    private void AddSortableHeader(RenderTreeBuilder builder, int sequence, string sortLabel)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudTh>(0);
        builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(th =>
        {
            th.OpenComponent<MudTableSortLabel<FaqQuestionDto>>(0);
            th.AddComponentParameter(1, "SortLabel", sortLabel);
            th.AddComponentParameter(2, "ChildContent", TextContent(L[sortLabel]));
            th.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// The value is added as an object, so Order and CreationTime render with their default text
    /// form. DataLabel names the cell when the table uses its narrow layout.
    /// </summary>
    private static void AddCell(RenderTreeBuilder builder, int sequence, string dataLabel, object? value)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudTd>(0);
        builder.AddComponentParameter(1, "DataLabel", dataLabel);
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(cell => cell.AddContent(0, value)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Edit and both move items need the update permission, and Delete needs the delete permission.
    /// With neither permission the menu still renders but holds no items.
    /// </summary>
    private void BuildActionsMenu(RenderTreeBuilder builder, FaqQuestionDto question)
    {
        builder.OpenComponent<MudMenu>(0);
        builder.AddComponentParameter(1, "Icon", Icons.Material.Filled.MoreVert);
        builder.AddComponentParameter(2, "Dense", true);
        builder.AddComponentParameter(3, "AnchorOrigin", Origin.BottomLeft);
        builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(menu =>
        {
            if (HasUpdatePermission)
            {
                AddMenuItem(menu, 0, L["Edit"], () => OpenEditDialogAsync(question));
                AddMenuItem(menu, 1, L["MoveUp"], () => MoveUpAsync(question));
                AddMenuItem(menu, 2, L["MoveDown"], () => MoveDownAsync(question));
            }

            if (HasDeletePermission)
            {
                AddMenuItem(menu, 3, L["Delete"], () => OpenDeleteDialogAsync(question));
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps the async handler in an EventCallback for MouseEventArgs; onClick takes no arguments,
    /// so the click details are dropped.
    /// </summary>
    private void AddMenuItem(RenderTreeBuilder builder, int sequence, string text, Func<Task> onClick)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudMenuItem>(0);
        builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddComponentParameter(2, "ChildContent", TextContent(text));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Each field reads its value from NewEntity and writes it back through the setter, which is a
    /// manual two-way binding. The title gets one line and the text gets six.
    /// </summary>
    private void BuildCreateForm(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudForm>(0);
        builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(form =>
        {
            AddTextField(form, 0, L["Title"], 1, NewEntity.Title, value => NewEntity.Title = value);
            AddOrderField(form, 1, NewEntity.Order, value => NewEntity.Order = value);
            AddTextField(form, 2, L["Text"], 6, NewEntity.Text, value => NewEntity.Text = value);
        }));
        builder.AddComponentReferenceCapture(2, reference => _createForm = (MudForm)reference);
        builder.CloseComponent();
    }

    /// <summary>
    /// Uses the same layout as BuildCreateForm, but binds to EditingEntity and captures into
    /// _editForm for UpdateEntityAsync.
    /// </summary>
    private void BuildEditForm(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudForm>(0);
        builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(form =>
        {
            AddTextField(form, 0, L["Title"], 1, EditingEntity.Title, value => EditingEntity.Title = value);
            AddOrderField(form, 1, EditingEntity.Order, value => EditingEntity.Order = value);
            AddTextField(form, 2, L["Text"], 6, EditingEntity.Text, value => EditingEntity.Text = value);
        }));
        builder.AddComponentReferenceCapture(2, reference => _editForm = (MudForm)reference);
        builder.CloseComponent();
    }

    /// <summary>
    /// Required makes the form's Validate flag an empty field, and the label gets a trailing
    /// asterisk to match. A Lines value above one renders a multi-line input.
    /// </summary>
    private void AddTextField(RenderTreeBuilder builder, int sequence, string label, int lines, string? value, Action<string> setValue)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "Margin", Margin.Dense);
        builder.AddComponentParameter(2, "Label", $"{label} *");
        builder.AddComponentParameter(3, "Lines", lines);
        builder.AddComponentParameter(4, "Required", true);
        builder.AddComponentParameter(5, "Value", value);
        builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create(this, setValue));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// The numeric field is not marked Required, and its int value is never empty, defaulting to
    /// zero in a new DTO.
    /// </summary>
    private void AddOrderField(RenderTreeBuilder builder, int sequence, int value, Action<int> setValue)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudNumericField<int>>(0);
        builder.AddComponentParameter(1, "Margin", Margin.Dense);
        builder.AddComponentParameter(2, "Label", $"{L["Order"]} *");
        builder.AddComponentParameter(3, "Value", value);
        builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create(this, setValue));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Builds one MudDialog with a title, a body and actions. BackdropClick false stops a click
    /// outside from closing it, and the capture callback hands the component reference back to the
    /// caller's field.
    /// </summary>
    private void AddDialog(RenderTreeBuilder builder, int sequence, string title, MaxWidth maxWidth, bool? fullWidth,
        RenderFragment content, RenderFragment actions, Action<MudDialog> capture)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudDialog>(0);
        builder.AddComponentParameter(1, "DefaultFocus", DefaultFocus.FirstChild);
        builder.AddComponentParameter(2, "Options", new DialogOptions
        {
            BackdropClick = false,
            MaxWidth = maxWidth,
            FullWidth = fullWidth
        });
        builder.AddComponentParameter(3, "TitleContent", (RenderFragment)(titleContent =>
        {
            titleContent.OpenComponent<MudText>(0);
            titleContent.AddComponentParameter(1, "Typo", Typo.h6);
            titleContent.AddComponentParameter(2, "ChildContent", TextContent(title));
            titleContent.CloseComponent();
        }));
        builder.AddComponentParameter(4, "DialogContent", content);
        builder.AddComponentParameter(5, "DialogActions", actions);
        builder.AddComponentReferenceCapture(6, reference => capture((MudDialog)reference));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Renders Cancel, then a filled confirm button. Both handlers come from the caller, so in the
    /// delete dialog Cancel also clears the pending target.
    /// </summary>
    private void AddDialogActions(RenderTreeBuilder builder, Func<Task> onCancel, Func<Task> onConfirm, string confirmText, Color confirmColor)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onCancel));
        builder.AddComponentParameter(2, "ChildContent", TextContent(L["Cancel"]));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(3);
        builder.AddComponentParameter(4, "Color", confirmColor);
        builder.AddComponentParameter(5, "Variant", Variant.Filled);
        builder.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onConfirm));
        builder.AddComponentParameter(7, "ChildContent", TextContent(confirmText));
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps a plain string as a RenderFragment for ChildContent parameters.
    /// </summary>
    private static RenderFragment TextContent(string text) => builder => builder.AddContent(0, text);

    /// <summary>
    /// Set by the table's reference capture in BuildTable; null before the first render.
    /// </summary>
    private MudTable<FaqQuestionDto>? _table;
    /// <summary>
    /// NewEntity and EditingEntity are replaced when their dialogs open; the initial instances only
    /// let the forms render before then.
    /// </summary>
    protected CreateFaqQuestionDto NewEntity { get; set; } = new();
    protected UpdateFaqQuestionDto EditingEntity { get; set; } = new();
    private MudDialog? _createDialog;
    private MudDialog? _editDialog;
    private MudDialog? _deleteDialog;
    private MudForm? _createForm;
    private MudForm? _editForm;
    /// <summary>
    /// The row awaiting delete confirmation; null when no delete is pending.
    /// </summary>
    private FaqQuestionDto? _deletingEntity = null;
}
