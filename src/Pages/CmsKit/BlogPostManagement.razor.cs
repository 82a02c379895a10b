/*
 * Blazor admin page that lists blog posts in a server-paged MudTable, with a status and text
 * filter, per-row lifecycle actions and a delete confirmation dialog, all built by hand with
 * RenderTreeBuilder rather than Razor markup. On initialization it reads four permission flags,
 * which decide at render time whether the create button, each row menu item and the delete dialog
 * exist. The table pulls every page through LoadDataAsync, which combines paging, sorting, _filter
 * and _statusFilter into one list request. Search, status change, publish, review, draft and
 * delete each finish by reloading the table through the captured _table reference when it exists.
 * Deletion takes two steps: the row stores its item in _deletingEntity and opens the dialog, and
 * the dialog's Delete button acts on that stored item.
 */
using MudBlazor;
using Ixtetor.CmsKit.Admin.Blogs;
using Ixtetor.CmsKit.Blogs;
using Ixtetor.Vcp.AspNetCore.Components.Web.Theming.MudBlazor.Layout;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;

/// <summary>
/// The policy gates the whole page; the finer per-action rights are read separately in
/// SetPermissionsAsync. The two routes let the page open with or without a leading culture segment.
/// </summary>
[Authorize("CmsKit.BlogPosts")]
[Route("/Cms/BlogPosts")]
[Route("/{culture}/Cms/BlogPosts")]
public class BlogPostManagement : CmsKitProMudBlazorComponentBase
{
    /// <summary>
    /// Bound from the {culture} route segment, so it is null when the page is reached through
    /// /Cms/BlogPosts.
    /// </summary>
    [Parameter]
    public string? Culture { get; set; }

    [Inject] protected IBlogPostAdminAppService AppService { get; set; } = default!;
    [Inject] protected NavigationManager NavigationManager { get; set; } = default!;

    /// <summary>
    /// All four flags start false and stay false until SetPermissionsAsync completes, so any render
    /// before that hides the create button, the gated menu items and the delete dialog.
    /// </summary>
    protected bool HasCreatePermission { get; set; }
    protected bool HasUpdatePermission { get; set; }
    protected bool HasDeletePermission { get; set; }
    protected bool HasPublishPermission { get; set; }

    /// <summary>
    /// Assigned by the reference capture in BuildTable, so it is null until the table has rendered
    /// once; this is why every reload path checks it first.
    /// </summary>
    private MudTable<BlogPostListDto>? _table;
    private MudDialog? _deleteDialog;
    /// <summary>
    /// The row waiting for delete confirmation: OpenDeleteDialogAsync sets it,
    /// CloseDeleteDialogAsync clears it, and both the dialog text and DeleteEntityAsync read it.
    /// </summary>
    private BlogPostListDto? _deletingEntity;
    /// <summary>
    /// Updated on every keystroke through ValueChanged, but it only reaches the server when a
    /// search triggers a reload.
    /// </summary>
    private string? _filter;
    private BlogPostStatus? _statusFilter;
    /// <summary>
    /// The options offered in the status dropdown, shown in this order.
    /// </summary>
    protected BlogPostStatus[] BlogPostStatuses { get; set; } = [BlogPostStatus.Draft, BlogPostStatus.Active, BlogPostStatus.Archived];

    protected override async Task OnInitializedAsync()
    {
        await SetPermissionsAsync();
    }

    /// <summary>
    /// The four checks are awaited one after another, and each result sets its own flag on its own.
    /// </summary>
    protected virtual async Task SetPermissionsAsync()
    {
        HasCreatePermission = await AuthorizationService.IsGrantedAsync("CmsKit.BlogPosts.Create");
        HasUpdatePermission = await AuthorizationService.IsGrantedAsync("CmsKit.BlogPosts.Update");
        HasDeletePermission = await AuthorizationService.IsGrantedAsync("CmsKit.BlogPosts.Delete");
        HasPublishPermission = await AuthorizationService.IsGrantedAsync("CmsKit.BlogPosts.Publish");
    }

    private async Task<TableData<BlogPostListDto>> LoadDataAsync(TableState state, CancellationToken cancellationToken)
    {
        // MudTable pages are zero-based. For example, Page 2 with PageSize 10 gives SkipCount 20
        // and MaxResultCount 10, which is rows 21 to 30.
        var input = new BlogPostGetListInput
        {
            SkipCount = state.Page * state.PageSize,
            MaxResultCount = state.PageSize,
            Sorting = BuildSorting(state),
            Filter = _filter,
            Status = _statusFilter
        };

        var result = await AppService.GetListAsync(input);

        // TotalItems drives the pager's page count, so it must be the full match count and not the
        // length of this page.
        return new TableData<BlogPostListDto>
        {
            TotalItems = (int)result.TotalCount,
            Items = result.Items
        };
    }

    /// <summary>
    /// Returns null when no column is sorted or the direction is None, which leaves the sort
    /// unspecified in the request. Otherwise the label passes through unchanged: "Title" ascending
    /// becomes "Title", and descending becomes "Title DESC".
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
    /// The reload runs through InvokeAsync so it executes on the renderer's synchronization
    /// context. Before the table reference is captured, the call does nothing.
    /// </summary>
    protected virtual async Task SearchAsync()
    {
        if (_table != null)
        {
            await InvokeAsync(_table.ReloadServerData);
        }
    }

    /// <summary>
    /// Only the Enter key runs a search. Other keys reach _filter only through the text field's
    /// ValueChanged binding.
    /// </summary>
    protected virtual async Task OnSearchKeyDown(KeyboardEventArgs e)
    {
        if (e.Key == "Enter")
        {
            await SearchAsync();
        }
    }

    /// <summary>
    /// The field is set before the reload so that LoadDataAsync reads the new value. Clearing the
    /// select passes null, which drops the status condition from the request.
    /// </summary>
    protected virtual async Task OnStatusFilterChangedAsync(BlogPostStatus? status)
    {
        _statusFilter = status;

        await SearchAsync();
    }

    /// <summary>
    /// The relative path resolves against the app's base URI; no culture segment is added.
    /// </summary>
    protected virtual void OpenCreatePage()
    {
        NavigationManager.NavigateTo("Cms/BlogPosts/Create");
    }

    protected virtual void OpenEditPage(BlogPostListDto blogPost)
    {
        NavigationManager.NavigateTo($"Cms/BlogPosts/Update/{blogPost.Id}");
    }

    /// <summary>
    /// Publish, SendToReview and Draft share one pattern: call the service, then reload. If the
    /// call throws, control jumps past the reload to HandleErrorAsync, so the table keeps showing
    /// the old status.
    /// </summary>
    protected virtual async Task PublishAsync(BlogPostListDto blogPost)
    {
        try
        {
            await AppService.PublishAsync(blogPost.Id);
            if (_table != null)
            {
                await InvokeAsync(_table.ReloadServerData);
            }
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }

    protected virtual async Task SendToReviewAsync(BlogPostListDto blogPost)
    {
        try
        {
            await AppService.SendToReviewAsync(blogPost.Id);
            if (_table != null)
            {
                await InvokeAsync(_table.ReloadServerData);
            }
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }

    protected virtual async Task DraftAsync(BlogPostListDto blogPost)
    {
        try
        {
            await AppService.DraftAsync(blogPost.Id);
            if (_table != null)
            {
                await InvokeAsync(_table.ReloadServerData);
            }
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }

    /// <summary>
    /// The entity is stored before the dialog is shown so that the dialog content can render its
    /// title. When the dialog was never rendered, which happens without delete permission, the
    /// entity is stored but nothing opens.
    /// </summary>
    protected virtual async Task OpenDeleteDialogAsync(BlogPostListDto entity)
    {
        _deletingEntity = entity;

        if (_deleteDialog != null)
        {
            await InvokeAsync(() => _deleteDialog.ShowAsync());
        }
    }

    /// <summary>
    /// Clearing the pending item first leaves the dialog content empty and stops a later
    /// DeleteEntityAsync call from acting on it.
    /// </summary>
    protected virtual async Task CloseDeleteDialogAsync()
    {
        _deletingEntity = null;

        if (_deleteDialog != null)
        {
            await InvokeAsync(() => _deleteDialog.CloseAsync(null));
        }
    }

    /// <summary>
    /// Returns early when no item is pending, for example after Cancel. The order is delete, close,
    /// reload. If DeleteAsync throws, the dialog stays open with _deletingEntity still set, so the
    /// user can retry or cancel.
    /// </summary>
    protected virtual async Task DeleteEntityAsync()
    {
        if (_deletingEntity is null)
        {
            return;
        }

        try
        {
            await AppService.DeleteAsync(_deletingEntity.Id);
            await CloseDeleteDialogAsync();

            if (_table != null)
            {
                await InvokeAsync(_table.ReloadServerData);
            }
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }

    /// <summary>
    /// The page renders top to bottom as: header, filter card, optional create button, table card,
    /// optional delete dialog. The sequence numbers are fixed per code location so that Blazor's
    /// diff can match frames across renders, and they must stay unique within each builder.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Title", L["BlogPosts"].Value);
        builder.CloseComponent();

        builder.OpenComponent<MudCard>(2);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(cardBuilder =>
        {
            cardBuilder.OpenComponent<MudCardContent>(4);
            cardBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenComponent<MudGrid>(6);
                // BuildFilterGrid converts to a RenderFragment as a method group and renders into
                // the grid's child content.
                contentBuilder.AddAttribute(7, "ChildContent", (RenderFragment)BuildFilterGrid);
                contentBuilder.CloseComponent();
            }));
            cardBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        if (HasCreatePermission)
        {
            builder.OpenComponent<MudItem>(8);
            builder.AddComponentParameter(9, "Class", "mt-4 d-flex justify-end");
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(itemBuilder =>
            {
                itemBuilder.OpenComponent<MudButton>(11);
                itemBuilder.AddComponentParameter(12, "Variant", Variant.Filled);
                itemBuilder.AddComponentParameter(13, "Color", Color.Primary);
                itemBuilder.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenCreatePage));
                itemBuilder.AddAttribute(15, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(16, L["NewBlogPost"].Value)));
                itemBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        builder.OpenComponent<MudCard>(17);
        builder.AddComponentParameter(18, "Class", "mt-4");
        builder.AddAttribute(19, "ChildContent", (RenderFragment)(cardBuilder =>
        {
            cardBuilder.OpenComponent<MudCardContent>(20);
            cardBuilder.AddAttribute(21, "ChildContent", (RenderFragment)BuildTable);
            cardBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        // Without delete permission the dialog is never rendered, so _deleteDialog stays null and
        // OpenDeleteDialogAsync cannot show anything.
        if (HasDeletePermission)
        {
            BuildDeleteDialog(builder);
        }
    }

    private void BuildFilterGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(30);
        builder.AddComponentParameter(31, "xs", 12);
        builder.AddComponentParameter(32, "sm", 2);
        builder.AddComponentParameter(33, "md", 2);
        builder.AddAttribute(34, "ChildContent", (RenderFragment)(itemBuilder =>
        {
            itemBuilder.OpenComponent<MudSelect<BlogPostStatus?>>(35);
            itemBuilder.AddComponentParameter(36, "Margin", Margin.Dense);
            // Value and ValueChanged together form a manual two-way binding. The callback both
            // stores the status and reloads the table.
            itemBuilder.AddComponentParameter(37, "Value", _statusFilter);
            itemBuilder.AddComponentParameter(38, "ValueChanged", EventCallback.Factory.Create<BlogPostStatus?>(this, OnStatusFilterChangedAsync));
            itemBuilder.AddComponentParameter(39, "Label", L["Status"].Value);
            itemBuilder.AddComponentParameter(40, "Clearable", true);
            itemBuilder.AddAttribute(41, "ChildContent", (RenderFragment)(selectBuilder =>
            {
                // Every iteration reuses sequence numbers 42 to 45, just as a loop in Razor markup
                // does; the diff matches these items by their order.
                foreach (var status in BlogPostStatuses)
                {
                    selectBuilder.OpenComponent<MudSelectItem<BlogPostStatus?>>(42);
                    selectBuilder.AddComponentParameter(43, "Value", status);
                    // Shows the raw enum name, not a localized label.
                    selectBuilder.AddAttribute(44, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(45, status.ToString())));
                    selectBuilder.CloseComponent();
                }
            }));
            itemBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudItem>(46);
        builder.AddComponentParameter(47, "xs", 12);
        builder.AddComponentParameter(48, "sm", 8);
        builder.AddComponentParameter(49, "md", 8);
        builder.AddAttribute(50, "ChildContent", (RenderFragment)(itemBuilder =>
        {
            itemBuilder.OpenComponent<MudTextField<string>>(51);
            itemBuilder.AddComponentParameter(52, "Margin", Margin.Dense);
            itemBuilder.AddComponentParameter(53, "Placeholder", L["Search"].Value);
            itemBuilder.AddComponentParameter(54, "Adornment", Adornment.Start);
            itemBuilder.AddComponentParameter(55, "AdornmentIcon", Icons.Material.Filled.Search);
            // Immediate makes ValueChanged fire on each keystroke instead of on blur, so _filter
            // is already current when Enter or the Search button triggers a reload.
            itemBuilder.AddComponentParameter(56, "Immediate", true);
            itemBuilder.AddComponentParameter(57, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnSearchKeyDown));
            itemBuilder.AddComponentParameter(58, "Value", _filter);
            // Only stores the text; the table is not reloaded until Enter or the Search button.
            itemBuilder.AddComponentParameter(59, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _filter = value));
            itemBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudItem>(60);
        builder.AddComponentParameter(61, "xs", 12);
        builder.AddComponentParameter(62, "sm", 2);
        builder.AddComponentParameter(63, "md", 2);
        builder.AddComponentParameter(64, "Class", "d-flex align-end");
        builder.AddAttribute(65, "ChildContent", (RenderFragment)(itemBuilder =>
        {
            itemBuilder.OpenComponent<MudButton>(66);
            itemBuilder.AddComponentParameter(67, "Variant", Variant.Filled);
            itemBuilder.AddComponentParameter(68, "Color", Color.Primary);
            itemBuilder.AddComponentParameter(69, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchAsync));
            itemBuilder.AddComponentParameter(70, "FullWidth", true);
            itemBuilder.AddAttribute(71, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(72, L["Search"].Value)));
            itemBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildTable(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTable<BlogPostListDto>>(80);
        // With ServerData set, the table calls LoadDataAsync itself on first render and on each
        // page or sort change, as well as whenever ReloadServerData is invoked.
        builder.AddComponentParameter(81, "ServerData", new Func<TableState, CancellationToken, Task<TableData<BlogPostListDto>>>(LoadDataAsync));
        builder.AddComponentParameter(82, "Hover", true);
        builder.AddComponentParameter(83, "Dense", true);
        builder.AddComponentParameter(84, "Bordered", true);
        builder.AddComponentParameter(85, "Elevation", 0);
        builder.AddAttribute(86, "HeaderContent", (RenderFragment)BuildTableHeader);
        // The table invokes this fragment once per item on the current page and passes that item
        // in as blogPost.
        builder.AddAttribute(87, "RowTemplate", (RenderFragment<BlogPostListDto>)(blogPost => rowBuilder => BuildTableRow(rowBuilder, blogPost)));
        builder.AddAttribute(88, "PagerContent", (RenderFragment)(pagerBuilder =>
        {
            pagerBuilder.OpenComponent<MudTablePager>(89);
            pagerBuilder.CloseComponent();
        }));
        // Reference capture sets the field that the search, action and delete paths use to reload
        // the table.
        builder.AddComponentReferenceCapture(90, value => _table = (MudTable<BlogPostListDto>)value);
        builder.CloseComponent();
    }

    private void BuildTableHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTh>(100);
        builder.AddAttribute(101, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(102, L["Actions"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<MudTh>(103);
        builder.AddAttribute(104, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(105, L["Blog"].Value)));
        builder.CloseComponent();

        // Each label does two jobs: it is the localization key for the header text, and it is the
        // SortLabel that TableState returns, which BuildSorting copies verbatim into the request.
        // The Actions and Blog columns have no sort label.
        foreach (var sortLabel in new[] { "Title", "Slug", "CreationTime", "Status" })
        {
            builder.OpenComponent<MudTh>(106);
            builder.AddAttribute(107, "ChildContent", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.OpenComponent<MudTableSortLabel<BlogPostListDto>>(108);
                headerBuilder.AddComponentParameter(109, "SortLabel", sortLabel);
                headerBuilder.AddAttribute(110, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(111, L[sortLabel].Value)));
                headerBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// The cells must stay in the same order as the headers: Actions, Blog, Title, Slug,
    /// CreationTime, Status.
    /// </summary>
    private void BuildTableRow(RenderTreeBuilder builder, BlogPostListDto blogPost)
    {
        builder.OpenComponent<MudTd>(120);
        builder.AddAttribute(121, "ChildContent", (RenderFragment)(cellBuilder =>
        {
            cellBuilder.OpenComponent<MudMenu>(122);
            cellBuilder.AddComponentParameter(123, "Icon", Icons.Material.Filled.MoreVert);
            cellBuilder.AddComponentParameter(124, "Dense", true);
            cellBuilder.AddComponentParameter(125, "AnchorOrigin", Origin.BottomLeft);
            cellBuilder.AddAttribute(126, "ChildContent", (RenderFragment)(menuBuilder => BuildRowActions(menuBuilder, blogPost)));
            cellBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudTd>(127);
        builder.AddAttribute(128, "ChildContent", (RenderFragment)(cellBuilder => cellBuilder.AddContent(129, blogPost.BlogName)));
        builder.CloseComponent();

        builder.OpenComponent<MudTd>(130);
        builder.AddAttribute(131, "ChildContent", (RenderFragment)(cellBuilder => cellBuilder.AddContent(132, blogPost.Title)));
        builder.CloseComponent();

        builder.OpenComponent<MudTd>(133);
        builder.AddAttribute(134, "ChildContent", (RenderFragment)(cellBuilder => cellBuilder.AddContent(135, blogPost.Slug)));
        builder.CloseComponent();

        builder.OpenComponent<MudTd>(136);
        builder.AddAttribute(137, "ChildContent", (RenderFragment)(cellBuilder => cellBuilder.AddContent(138, blogPost.CreationTime)));
        builder.CloseComponent();

        builder.OpenComponent<MudTd>(139);
        builder.AddAttribute(140, "ChildContent", (RenderFragment)(cellBuilder => cellBuilder.AddContent(141, blogPost.Status)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Which menu items appear depends on both permissions and the post's status. For example, a
    /// Draft post viewed without publish permission offers SendToReview but not Publish. With
    /// publish permission, an Active post offers no Publish, and Draft appears whenever update
    /// permission is held and the post is not already Draft.
    /// </summary>
    private void BuildRowActions(RenderTreeBuilder builder, BlogPostListDto blogPost)
    {
        if (HasUpdatePermission)
        {
            AddMenuItem(builder, 150, EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenEditPage(blogPost)), L["Edit"].Value);
        }

        if (HasPublishPermission && blogPost.Status != BlogPostStatus.Active)
        {
            AddMenuItem(builder, 160, EventCallback.Factory.Create<MouseEventArgs>(this, () => PublishAsync(blogPost)), L["Publish"].Value);
        }

        if (!HasPublishPermission && blogPost.Status == BlogPostStatus.Draft)
        {
            AddMenuItem(builder, 170, EventCallback.Factory.Create<MouseEventArgs>(this, () => SendToReviewAsync(blogPost)), L["SendToReview"].Value);
        }

        if (HasUpdatePermission && blogPost.Status != BlogPostStatus.Draft)
        {
            AddMenuItem(builder, 180, EventCallback.Factory.Create<MouseEventArgs>(this, () => DraftAsync(blogPost)), L["Draft"].Value);
        }

        if (HasDeletePermission)
        {
            AddMenuItem(builder, 190, EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDeleteDialogAsync(blogPost)), L["Delete"].Value);
        }
    }

    /// <summary>
    /// Uses sequence numbers sequence through sequence+3. Callers step by 10 (150, 160, 170, 180,
    /// 190), so the ranges never overlap within one menu.
    /// </summary>
    private static void AddMenuItem(RenderTreeBuilder builder, int sequence, EventCallback<MouseEventArgs> onClick, string text)
    {
        builder.OpenComponent<MudMenuItem>(sequence);
        builder.AddComponentParameter(sequence + 1, "OnClick", onClick);
        builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(sequence + 3, text)));
        builder.CloseComponent();
    }

    private void BuildDeleteDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(200);
        builder.AddComponentParameter(201, "DefaultFocus", DefaultFocus.FirstChild);
        // BackdropClick is false, so the dialog closes only through its Cancel or Delete buttons.
        builder.AddComponentParameter(202, "Options", new DialogOptions { BackdropClick = false, MaxWidth = MaxWidth.Small });
        builder.AddAttribute(203, "TitleContent", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.OpenComponent<MudText>(204);
            titleBuilder.AddComponentParameter(205, "Typo", Typo.h6);
            titleBuilder.AddAttribute(206, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(207, L["AreYouSure"].Value)));
            titleBuilder.CloseComponent();
        }));
        builder.AddAttribute(208, "DialogContent", (RenderFragment)(contentBuilder =>
        {
            // The dialog stays in the render tree while no deletion is pending, so its content is
            // empty whenever _deletingEntity is null.
            if (_deletingEntity != null)
            {
                contentBuilder.OpenComponent<MudText>(209);
                // The post title is passed as an argument to the localized confirmation message.
                contentBuilder.AddAttribute(210, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(211, L["BlogPostDeletionConfirmationMessage", _deletingEntity.Title].Value)));
                contentBuilder.CloseComponent();
            }
        }));
        builder.AddAttribute(212, "DialogActions", (RenderFragment)(actionsBuilder =>
        {
            actionsBuilder.OpenComponent<MudButton>(213);
            actionsBuilder.AddComponentParameter(214, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDeleteDialogAsync));
            actionsBuilder.AddAttribute(215, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(216, L["Cancel"].Value)));
            actionsBuilder.CloseComponent();

            actionsBuilder.OpenComponent<MudButton>(217);
            actionsBuilder.AddComponentParameter(218, "Color", Color.Error);
            actionsBuilder.AddComponentParameter(219, "Variant", Variant.Filled);
            actionsBuilder.AddComponentParameter(220, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteEntityAsync));
            actionsBuilder.AddAttribute(221, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(222, L["Delete"].Value)));
            actionsBuilder.CloseComponent();
        }));
        // The captured reference is what OpenDeleteDialogAsync and CloseDeleteDialogAsync use to
        // show and hide this dialog.
        builder.AddComponentReferenceCapture(223, value => _deleteDialog = (MudDialog)value);
        builder.CloseComponent();
    }
}
