/*
 * Admin page for listing, creating, editing and deleting blogs and switching their features on or
 * off, with its whole UI built by hand in BuildRenderTree instead of markup. Permissions are read
 * once at initialization and decide which toolbar button, row menu items and dialogs are rendered
 * at all. The MudTable pulls each page through LoadDataAsync. Each dialog is reached through a
 * captured component reference that the Open and Close methods null-check, since a dialog whose
 * permission is missing is never rendered and its reference stays null. Dialog state lives in page
 * properties (NewEntity, EditingEntity, BlogFeatures, DeletingBlog): the Open methods fill them,
 * the render fragments bind to them, and the save methods send them to the app services before
 * closing the dialog and reloading the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixtetor.CmsKit.Admin.Blogs;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Ixtetor.CmsKit.Blogs;
using Ixtetor.Vcp.Application.Dtos;
using Ixtetor.Vcp.AspNetCore.Components.Web.Theming.MudBlazor.Layout;
using Ixtetor.Vcp.GlobalFeatures;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;

/// <summary>
/// The page policy gates the whole route; the finer create, update, delete and feature permissions
/// are checked separately in SetPermissionsAsync and decide only what is rendered here.
/// </summary>
[Authorize("CmsKit.Blogs")]
[Route("/Cms/Blogs")]
[Route("/{culture}/Cms/Blogs")]
public class BlogManagement : CmsKitProMudBlazorComponentBase
{
    /// <summary>
    /// Filled from the {culture} segment of the second route; null when the page is reached through
    /// /Cms/Blogs.
    /// </summary>
    [Parameter]
    public string? Culture { get; set; }

    /// <summary>
    /// Listing, fetching a single blog, fetching all blogs, create, update, delete and moving posts
    /// between blogs all go through this service.
    /// </summary>
    [Inject]
    protected IBlogAdminAppService AppService { get; set; } = default!;
    /// <summary>
    /// Reads and writes the per-blog feature switches shown in the feature dialog.
    /// </summary>
    [Inject]
    protected IBlogFeatureAdminAppService BlogFeatureAdminAppService { get; set; } = default!;

    /// <summary>
    /// Captured in BuildBlogTable and null until the table has rendered, so every reload after a
    /// save checks it first.
    /// </summary>
    private MudTable<BlogDto>? _table;
    /// <summary>
    /// Each dialog reference is captured only when its dialog is rendered, which depends on the
    /// matching permission; without it the reference stays null and the Open and Close methods skip
    /// the show or close call.
    /// </summary>
    private MudDialog? _createDialog;
    private MudDialog? _editDialog;
    private MudDialog? _featureDialog;
    private MudDialog? _deleteDialog;
    private MudForm? _createForm;
    private MudForm? _editForm;

    /// <summary>
    /// Set by SetPermissionsAsync and false until it completes, so the first render shows neither
    /// the New button, nor any menu item, nor any dialog.
    /// </summary>
    protected bool HasCreatePermission { get; set; }
    protected bool HasUpdatePermission { get; set; }
    protected bool HasDeletePermission { get; set; }
    protected bool HasFeaturePermission { get; set; }

    /// <summary>
    /// Kept apart from EditingEntity because UpdateAsync takes the id and the update model as
    /// separate arguments.
    /// </summary>
    protected Guid EditingEntityId { get; set; }

    /// <summary>
    /// Bound to the create dialog's fields; replaced with a new instance both on open and on close,
    /// so earlier input never reappears.
    /// </summary>
    protected CreateBlogDto NewEntity { get; set; } = new CreateBlogDto();
    /// <summary>
    /// Filled by mapping the clicked row in OpenEditDialogAsync and bound to the edit dialog's
    /// fields.
    /// </summary>
    protected UpdateBlogDto EditingEntity { get; set; } = new UpdateBlogDto();

    /// <summary>
    /// Features of the blog whose feature dialog is open; the checkboxes write straight into these
    /// objects and UpdateBlogFeatureAsync sends all of them back.
    /// </summary>
    protected List<BlogFeatureDto>? BlogFeatures { get; set; }
    /// <summary>
    /// Blog that feature changes are saved to; set together with BlogFeatures so both refer to the
    /// same blog.
    /// </summary>
    protected Guid FeatureEditingBlogId { get; set; }

    /// <summary>
    /// Non-null only while the delete dialog is in use; CloseDeleteDialogAsync clears it, and
    /// DeleteBlogAsync and the radio handlers return early when it is null.
    /// </summary>
    protected DeleteBlogViewModel? DeletingBlog { get; set; }

    /// <summary>
    /// State of the delete dialog: the blog being removed, its post count, the blogs its posts
    /// could move to, and the choice the user has made so far.
    /// </summary>
    public class DeleteBlogViewModel
    {
        public Guid Id { get; set; }

        public string Name { get; set; } = string.Empty;

        public long BlogPostCount { get; set; }

        /// <summary>
        /// Every blog except the one being deleted; when empty, deleting the posts is the only
        /// action offered.
        /// </summary>
        public List<BlogDto> OtherBlogs { get; set; } = [];

        /// <summary>
        /// True while the assign option is selected; it sets the radio group's value and decides
        /// whether the target select is shown.
        /// </summary>
        public bool AssignBlog { get; set; }

        /// <summary>
        /// Guid.Empty marks that no target has been picked; DeleteBlogAsync turns it into null
        /// before calling the service.
        /// </summary>
        public Guid? AssignToBlogId { get; set; } = Guid.Empty;
        /// <summary>
        /// Fed to the Delete button's Disabled parameter; true while assign is selected and no
        /// target has been chosen yet.
        /// </summary>
        public bool DisabledDeleteButton { get; set; }
    }

    /// <summary>
    /// Blazor renders once when this method yields at its first await and again when it completes,
    /// so the permission-gated parts only appear on the later render.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await SetPermissionsAsync();
    }

    /// <summary>
    /// Each permission is queried in turn with its own awaited call; the results stay fixed for the
    /// page's lifetime unless this method runs again.
    /// </summary>
    protected virtual async Task SetPermissionsAsync()
    {
        HasCreatePermission = await AuthorizationService.IsGrantedAsync("CmsKit.Blogs.Create");
        HasUpdatePermission = await AuthorizationService.IsGrantedAsync("CmsKit.Blogs.Update");
        HasDeletePermission = await AuthorizationService.IsGrantedAsync("CmsKit.Blogs.Delete");
        HasFeaturePermission = await AuthorizationService.IsGrantedAsync("CmsKit.Blogs.Features");
    }

    /// <summary>
    /// MudTable calls this for every page change, sort change and ReloadServerData. Page is
    /// zero-based, so page 2 with 10 rows gives SkipCount 20 and MaxResultCount 10. TableData takes
    /// an int, so the long TotalCount is cast down.
    /// </summary>
    private async Task<TableData<BlogDto>> LoadDataAsync(TableState state, CancellationToken cancellationToken)
    {
        var input = new BlogGetListInput
        {
            SkipCount = state.Page * state.PageSize,
            MaxResultCount = state.PageSize,
            Sorting = BuildSorting(state)
        };

        var result = await AppService.GetListAsync(input);
        return new TableData<BlogDto>()
        {
            TotalItems = (int)result.TotalCount,
            Items = result.Items
        };
    }

    /// <summary>
    /// Turns MudTable's sort state into the service's sorting text: label "Name" descending gives
    /// "Name DESC", ascending gives "Name", and a blank label or SortDirection.None gives null, so
    /// no sorting is requested.
    /// </summary>
    private static string? BuildSorting(TableState state)
    {
        if (string.IsNullOrWhiteSpace(state.SortLabel) || state.SortDirection == SortDirection.None)
        {
            return null;
        }

        return state.SortDirection == SortDirection.Descending
            ? state.SortLabel + " DESC"
            : state.SortLabel;
    }

    /// <summary>
    /// Resets the model before showing so the form always opens empty; InvokeAsync runs the show
    /// call on the renderer's dispatcher.
    /// </summary>
    protected virtual async Task OpenCreateDialogAsync()
    {
        NewEntity = new CreateBlogDto();
        if (_createDialog != null)
            await InvokeAsync(() => _createDialog.ShowAsync());
    }

    /// <summary>
    /// Serves both Cancel and a successful save; clearing NewEntity after closing means the next
    /// open starts blank either way.
    /// </summary>
    protected virtual async Task CloseCreateDialogAsync()
    {
        if (_createDialog != null)
            await InvokeAsync(() => _createDialog.CloseAsync());
        NewEntity = new CreateBlogDto();
    }

    /// <summary>
    /// Close and reload run only after CreateAsync succeeds. If it throws, the exception goes to
    /// HandleErrorAsync and the dialog stays open with the entered values.
    /// </summary>
    protected virtual async Task CreateEntityAsync()
    {
        try
        {
            await AppService.CreateAsync(NewEntity);
            await CloseCreateDialogAsync();

            // Reloads after closing so the new blog appears under the table's current paging and
            // sort.
            if (_table != null)
                await InvokeAsync(() => _table.ReloadServerData());
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }

    /// <summary>
    /// Stores the row id, then maps the row into the update model that the edit dialog's fields
    /// bind to.
    /// </summary>
    protected virtual async Task OpenEditDialogAsync(BlogDto entity)
    {
        EditingEntityId = entity.Id;
        EditingEntity = ObjectMapper.Map<BlogDto, UpdateBlogDto>(entity);

        if (_editDialog != null)
            await InvokeAsync(() => _editDialog.ShowAsync());
    }

    /// <summary>
    /// Unlike the create dialog nothing is reset here; the next OpenEditDialogAsync overwrites
    /// EditingEntity anyway.
    /// </summary>
    protected virtual async Task CloseEditDialogAsync()
    {
        if (_editDialog != null)
            await InvokeAsync(() => _editDialog.CloseAsync());
    }

    /// <summary>
    /// Same order as create: save first, then close and reload only on success; on failure the
    /// dialog stays open with the edits.
    /// </summary>
    protected virtual async Task UpdateEntityAsync()
    {
        try
        {
            await AppService.UpdateAsync(EditingEntityId, EditingEntity);
            await CloseEditDialogAsync();

            if (_table != null)
                await InvokeAsync(() => _table.ReloadServerData());
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }

    /// <summary>
    /// A feature whose name appears in the CmsKit module's global feature list is available only
    /// while that global feature is enabled; a name not in the list is always available. This runs
    /// during rendering, and for an unavailable feature it forces IsEnabled to false, so the
    /// disabled checkbox shows unchecked and UpdateBlogFeatureAsync later saves that feature as
    /// off.
    /// </summary>
    protected virtual bool IsFeatureAvailable(BlogFeatureDto feature)
    {
        var isAvailable = GlobalFeatureManager.Instance.Modules.CmsKit().GetFeatures()
            .Any(a => a.FeatureName == feature.FeatureName)
                ? GlobalFeatureManager.Instance.IsEnabled(feature.FeatureName)
                : true;

        if (!isAvailable)
        {
            feature.IsEnabled = false;
        }

        return isAvailable;
    }

    /// <summary>
    /// Loads the blog's features before showing the dialog so its content renders from fresh data;
    /// if loading throws, the error is handled and the dialog is not shown.
    /// </summary>
    protected virtual async Task OpenFeatureDialogAsync(BlogDto entity)
    {
        try
        {
            FeatureEditingBlogId = entity.Id;
            BlogFeatures = await BlogFeatureAdminAppService.GetListAsync(entity.Id);

            if (_featureDialog != null)
                await InvokeAsync(() => _featureDialog.ShowAsync());
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }

    protected virtual async Task CloseFeatureDialogAsync()
    {
        if (_featureDialog != null)
            await InvokeAsync(() => _featureDialog.CloseAsync());
    }

    /// <summary>
    /// Sends one SetAsync per feature, in list order, whether or not it changed. If a call throws,
    /// the features before it are already saved, the rest are not, and the dialog stays open.
    /// </summary>
    protected virtual async Task UpdateBlogFeatureAsync()
    {
        try
        {
            // Null only when no feature list has been loaded; then nothing is sent and the dialog
            // just closes.
            if (BlogFeatures != null)
            {
                foreach (var blogFeature in BlogFeatures)
                {
                    await BlogFeatureAdminAppService.SetAsync(
                        FeatureEditingBlogId,
                        new BlogFeatureInputDto
                        {
                            FeatureName = blogFeature.FeatureName,
                            IsEnabled = blogFeature.IsEnabled
                        }
                    );
                }
            }

            await CloseFeatureDialogAsync();
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }

    /// <summary>
    /// Fetches the blog for its post count and all blogs for possible targets, then builds the
    /// dialog state. Example: a blog with 5 posts and two other blogs opens with assign selected
    /// and Delete disabled until a target is picked; a blog with 0 posts, or with no other blogs,
    /// opens with Delete enabled.
    /// </summary>
    protected virtual async Task OpenDeleteDialogAsync(BlogDto entity)
    {
        try
        {
            var blog = await AppService.GetAsync(entity.Id);
            var allBlogs = await AppService.GetAllListAsync();

            DeletingBlog = new DeleteBlogViewModel
            {
                Id = blog.Id,
                Name = blog.Name,
                BlogPostCount = blog.BlogPostCount,
                OtherBlogs = allBlogs.Items
                    .Where(x => x.Id != blog.Id)
                    .ToList(),
            };

            // With posts to keep and somewhere to move them, assigning is the preselected action,
            // so the button waits for a target.
            if (DeletingBlog.BlogPostCount > 0 && DeletingBlog.OtherBlogs.Any())
            {
                DeletingBlog.DisabledDeleteButton = true;
                DeletingBlog.AssignBlog = true;
            }

            if (_deleteDialog != null)
                await InvokeAsync(() => _deleteDialog.ShowAsync());
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }

    /// <summary>
    /// Clears the state before closing, which empties the dialog content and makes a repeated
    /// DeleteBlogAsync return early.
    /// </summary>
    protected virtual async Task CloseDeleteDialogAsync()
    {
        DeletingBlog = null;
        if (_deleteDialog != null)
            await InvokeAsync(() => _deleteDialog.CloseAsync());
    }

    /// <summary>
    /// Moves the posts first and deletes the blog second; if the move throws, DeleteAsync is never
    /// called and the blog remains.
    /// </summary>
    protected virtual async Task DeleteBlogAsync()
    {
        if (DeletingBlog == null)
        {
            return;
        }

        try
        {
            // The service receives null when no target was picked, which is also the value left
            // behind by the unassign option and by the single-option case.
            if (DeletingBlog.AssignToBlogId == Guid.Empty)
            {
                DeletingBlog.AssignToBlogId = null;
            }

            await AppService.MoveAllBlogPostsAsync(DeletingBlog.Id, DeletingBlog.AssignToBlogId);
            await AppService.DeleteAsync(DeletingBlog.Id);

            await CloseDeleteDialogAsync();

            if (_table != null)
                await InvokeAsync(() => _table.ReloadServerData());
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }

    /// <summary>
    /// Handles the radio group: "assign" selects moving posts and disables Delete until a target is
    /// picked; any other value, here "unassign", clears the target and enables Delete at once.
    /// </summary>
    protected virtual void OnAssignRadioChanged(string value)
    {
        if (DeletingBlog == null)
        {
            return;
        }

        DeletingBlog.AssignBlog = value == "assign";

        if (!DeletingBlog.AssignBlog)
        {
            DeletingBlog.AssignToBlogId = Guid.Empty;
            DeletingBlog.DisabledDeleteButton = false;
            return;
        }

        DeletingBlog.DisabledDeleteButton = true;
    }

    /// <summary>
    /// Stores the picked target and enables Delete once it differs from Guid.Empty.
    /// </summary>
    protected virtual void OnAssignToBlogChanged(Guid? id)
    {
        if (DeletingBlog == null)
        {
            return;
        }

        DeletingBlog.AssignToBlogId = id;
        DeletingBlog.DisabledDeleteButton = DeletingBlog.AssignToBlogId == Guid.Empty;
    }

    /// <summary>
    /// Builds the page in order: header, optional New button, table, then one dialog per granted
    /// permission. Top-level sequence numbers use separate ranges for each part (0 to 4 here, the
    /// 10s for the table, the 20s to 50s for the dialogs), so Blazor's diff keeps each part stable
    /// when permission branches change what is emitted.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Title", L["Blogs"].Value);
        builder.CloseComponent();

        if (HasCreatePermission)
        {
            builder.OpenComponent<MudItem>(2);
            builder.AddComponentParameter(3, "Class", "mt-4 d-flex justify-end");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(toolbar =>
            {
                toolbar.OpenComponent<MudButton>(0);
                toolbar.AddComponentParameter(1, "Variant", Variant.Filled);
                toolbar.AddComponentParameter(2, "Color", Color.Primary);
                toolbar.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenCreateDialogAsync));
                toolbar.AddAttribute(4, "ChildContent", (RenderFragment)(text => text.AddContent(0, L["NewBlog"].Value)));
                toolbar.CloseComponent();
            }));
            builder.CloseComponent();
        }

        BuildBlogTable(builder);

        // A dialog not rendered here never sets its reference, which is why every Open and Close
        // method checks for null.
        if (HasCreatePermission)
        {
            BuildCreateDialog(builder);
        }

        if (HasUpdatePermission)
        {
            BuildEditDialog(builder);
        }

        if (HasFeaturePermission)
        {
            BuildFeatureDialog(builder);
        }

        if (HasDeletePermission)
        {
            BuildDeleteDialog(builder);
        }
    }

    /// <summary>
    /// Wraps a server-data MudTable in a card; the table pulls rows through LoadDataAsync, renders
    /// header and rows through the helpers below, and hands its reference to _table for later
    /// reloads.
    /// </summary>
    private void BuildBlogTable(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCard>(10);
        builder.AddComponentParameter(11, "Class", "mt-4");
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardContent>(0);
            card.AddAttribute(1, "ChildContent", (RenderFragment)(cardContent =>
            {
                cardContent.OpenComponent<MudTable<BlogDto>>(0);
                cardContent.AddComponentParameter(1, "ServerData", new Func<TableState, CancellationToken, Task<TableData<BlogDto>>>(LoadDataAsync));
                cardContent.AddComponentParameter(2, "Hover", true);
                cardContent.AddComponentParameter(3, "Dense", true);
                cardContent.AddComponentParameter(4, "Bordered", true);
                cardContent.AddComponentParameter(5, "Elevation", 0);
                cardContent.AddAttribute(6, "HeaderContent", (RenderFragment)BuildTableHeader);
                // RowTemplate receives each row's BlogDto and returns a fragment that renders it
                // through BuildTableRow.
                cardContent.AddAttribute(7, "RowTemplate", (RenderFragment<BlogDto>)(blog => row => BuildTableRow(row, blog)));
                cardContent.AddAttribute(8, "PagerContent", (RenderFragment)(pager =>
                {
                    pager.OpenComponent<MudTablePager>(0);
                    pager.CloseComponent();
                }));
                cardContent.AddComponentReferenceCapture(9, table => _table = (MudTable<BlogDto>)table);
                cardContent.CloseComponent();
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Three header cells: an unsorted Actions column, then Name and Slug. The SortLabel strings
    /// are exactly what BuildSorting passes to the service, so the service has to accept them as
    /// sort fields.
    /// </summary>
    private void BuildTableHeader(RenderTreeBuilder header)
    {
        header.OpenComponent<MudTh>(0);
        header.AddAttribute(1, "ChildContent", (RenderFragment)(th => th.AddContent(0, L["Actions"].Value)));
        header.CloseComponent();

        header.OpenComponent<MudTh>(2);
        header.AddAttribute(3, "ChildContent", (RenderFragment)(th =>
        {
            th.OpenComponent<MudTableSortLabel<BlogDto>>(0);
            th.AddComponentParameter(1, "SortLabel", "Name");
            th.AddAttribute(2, "ChildContent", (RenderFragment)(label => label.AddContent(0, L["Name"].Value)));
            th.CloseComponent();
        }));
        header.CloseComponent();

        header.OpenComponent<MudTh>(4);
        header.AddAttribute(5, "ChildContent", (RenderFragment)(th =>
        {
            th.OpenComponent<MudTableSortLabel<BlogDto>>(0);
            th.AddComponentParameter(1, "SortLabel", "Slug");
            th.AddAttribute(2, "ChildContent", (RenderFragment)(label => label.AddContent(0, L["Slug"].Value)));
            th.CloseComponent();
        }));
        header.CloseComponent();
    }

    /// <summary>
    /// Cells follow the header order: actions menu, name, slug. Each menu item captures this row's
    /// blog and opens the matching dialog for it.
    /// </summary>
    private void BuildTableRow(RenderTreeBuilder row, BlogDto blog)
    {
        row.OpenComponent<MudTd>(0);
        row.AddAttribute(1, "ChildContent", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudMenu>(0);
            actions.AddComponentParameter(1, "Icon", Icons.Material.Filled.MoreVert);
            actions.AddComponentParameter(2, "Dense", true);
            actions.AddComponentParameter(3, "AnchorOrigin", Origin.BottomLeft);
            actions.AddAttribute(4, "ChildContent", (RenderFragment)(menu =>
            {
                // The items keep fixed sequence numbers 0, 3 and 6, so the diff stays correct
                // whichever of them the permissions allow.
                if (HasFeaturePermission)
                {
                    menu.OpenComponent<MudMenuItem>(0);
                    menu.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenFeatureDialogAsync(blog)));
                    menu.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, L["Features"].Value)));
                    menu.CloseComponent();
                }

                if (HasUpdatePermission)
                {
                    menu.OpenComponent<MudMenuItem>(3);
                    menu.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenEditDialogAsync(blog)));
                    menu.AddAttribute(5, "ChildContent", (RenderFragment)(text => text.AddContent(0, L["Edit"].Value)));
                    menu.CloseComponent();
                }

                if (HasDeletePermission)
                {
                    menu.OpenComponent<MudMenuItem>(6);
                    menu.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDeleteDialogAsync(blog)));
                    menu.AddAttribute(8, "ChildContent", (RenderFragment)(text => text.AddContent(0, L["Delete"].Value)));
                    menu.CloseComponent();
                }
            }));
            actions.CloseComponent();
        }));
        row.CloseComponent();

        row.OpenComponent<MudTd>(2);
        row.AddAttribute(3, "ChildContent", (RenderFragment)(cell => cell.AddContent(0, blog.Name)));
        row.CloseComponent();

        row.OpenComponent<MudTd>(4);
        row.AddAttribute(5, "ChildContent", (RenderFragment)(cell => cell.AddContent(0, blog.Slug)));
        row.CloseComponent();
    }

    /// <summary>
    /// Create dialog with Name and Slug fields bound to NewEntity; Cancel closes and resets, Save
    /// runs CreateEntityAsync. BackdropClick is off, so only Escape or the buttons close it.
    /// </summary>
    private void BuildCreateDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(20);
        builder.AddComponentParameter(21, "DefaultFocus", DefaultFocus.FirstChild);
        builder.AddComponentParameter(22, "Options", new DialogOptions
        {
            BackdropClick = false,
            MaxWidth = MaxWidth.Large,
            FullWidth = true,
            CloseOnEscapeKey = true
        });
        builder.AddAttribute(23, "TitleContent", (RenderFragment)(title =>
        {
            title.OpenComponent<MudText>(0);
            title.AddComponentParameter(1, "Typo", Typo.h6);
            title.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, L["NewBlog"].Value)));
            title.CloseComponent();
        }));
        builder.AddAttribute(24, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudForm>(0);
            content.AddAttribute(1, "ChildContent", (RenderFragment)(form =>
            {
                form.OpenComponent<MudTextField<string>>(0);
                form.AddComponentParameter(1, "Margin", Margin.Dense);
                form.AddComponentParameter(2, "Label", $"{L["Name"]} *");
                form.AddComponentParameter(3, "Required", true);
                // Value plus ValueChanged form a manual two-way binding: each edit writes into
                // NewEntity, and the next render feeds that value back into the field.
                form.AddComponentParameter(4, "Value", NewEntity.Name);
                form.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, value => NewEntity.Name = value));
                form.CloseComponent();

                form.OpenComponent<MudTextField<string>>(6);
                form.AddComponentParameter(7, "Margin", Margin.Dense);
                form.AddComponentParameter(8, "Label", $"{L["Slug"]} *");
                form.AddComponentParameter(9, "Required", true);
                form.AddComponentParameter(10, "Value", NewEntity.Slug);
                form.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<string>(this, value => NewEntity.Slug = value));
                form.CloseComponent();
            }));
            content.AddComponentReferenceCapture(2, form => _createForm = (MudForm)form);
            content.CloseComponent();
        }));
        builder.AddAttribute(25, "DialogActions", (RenderFragment)(dialogActions =>
        {
            dialogActions.OpenComponent<MudButton>(0);
            dialogActions.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseCreateDialogAsync));
            dialogActions.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, L["Cancel"].Value)));
            dialogActions.CloseComponent();

            dialogActions.OpenComponent<MudButton>(3);
            dialogActions.AddComponentParameter(4, "Color", Color.Primary);
            dialogActions.AddComponentParameter(5, "Variant", Variant.Filled);
            dialogActions.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateEntityAsync));
            dialogActions.AddAttribute(7, "ChildContent", (RenderFragment)(text => text.AddContent(0, L["Save"].Value)));
            dialogActions.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(26, dialog => _createDialog = (MudDialog)dialog);
        builder.CloseComponent();
    }

    /// <summary>
    /// Same layout as the create dialog, but bound to EditingEntity and saving through
    /// UpdateEntityAsync; sequence numbers 30 to 36 keep it apart from the other dialogs.
    /// </summary>
    private void BuildEditDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(30);
        builder.AddComponentParameter(31, "DefaultFocus", DefaultFocus.FirstChild);
        builder.AddComponentParameter(32, "Options", new DialogOptions
        {
            BackdropClick = false,
            MaxWidth = MaxWidth.Large,
            FullWidth = true,
            CloseOnEscapeKey = true
        });
        builder.AddAttribute(33, "TitleContent", (RenderFragment)(title =>
        {
            title.OpenComponent<MudText>(0);
            title.AddComponentParameter(1, "Typo", Typo.h6);
            title.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, L["Edit"].Value)));
            title.CloseComponent();
        }));
        builder.AddAttribute(34, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudForm>(0);
            content.AddAttribute(1, "ChildContent", (RenderFragment)(form =>
            {
                form.OpenComponent<MudTextField<string>>(0);
                form.AddComponentParameter(1, "Margin", Margin.Dense);
                form.AddComponentParameter(2, "Label", $"{L["Name"]} *");
                form.AddComponentParameter(3, "Required", true);
                form.AddComponentParameter(4, "Value", EditingEntity.Name);
                form.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, value => EditingEntity.Name = value));
                form.CloseComponent();

                form.OpenComponent<MudTextField<string>>(6);
                form.AddComponentParameter(7, "Margin", Margin.Dense);
                form.AddComponentParameter(8, "Label", $"{L["Slug"]} *");
                form.AddComponentParameter(9, "Required", true);
                form.AddComponentParameter(10, "Value", EditingEntity.Slug);
                form.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<string>(this, value => EditingEntity.Slug = value));
                form.CloseComponent();
            }));
            content.AddComponentReferenceCapture(2, form => _editForm = (MudForm)form);
            content.CloseComponent();
        }));
        builder.AddAttribute(35, "DialogActions", (RenderFragment)(dialogActions =>
        {
            dialogActions.OpenComponent<MudButton>(0);
            dialogActions.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseEditDialogAsync));
            dialogActions.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, L["Cancel"].Value)));
            dialogActions.CloseComponent();

            dialogActions.OpenComponent<MudButton>(3);
            dialogActions.AddComponentParameter(4, "Color", Color.Primary);
            dialogActions.AddComponentParameter(5, "Variant", Variant.Filled);
            dialogActions.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, UpdateEntityAsync));
            dialogActions.AddAttribute(7, "ChildContent", (RenderFragment)(text => text.AddContent(0, L["Save"].Value)));
            dialogActions.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(36, dialog => _editDialog = (MudDialog)dialog);
        builder.CloseComponent();
    }

    /// <summary>
    /// Feature dialog with one checkbox per entry in BlogFeatures, each writing straight into its
    /// feature object; Save runs UpdateBlogFeatureAsync.
    /// </summary>
    private void BuildFeatureDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(40);
        builder.AddComponentParameter(41, "DefaultFocus", DefaultFocus.FirstChild);
        builder.AddComponentParameter(42, "Options", new DialogOptions
        {
            BackdropClick = false,
            MaxWidth = MaxWidth.Large,
            FullWidth = true,
            CloseOnEscapeKey = true
        });
        builder.AddAttribute(43, "TitleContent", (RenderFragment)(title =>
        {
            title.OpenComponent<MudText>(0);
            title.AddComponentParameter(1, "Typo", Typo.h6);
            title.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, L["Features"].Value)));
            title.CloseComponent();
        }));
        builder.AddAttribute(44, "DialogContent", (RenderFragment)(content =>
        {
            // Empty until OpenFeatureDialogAsync has loaded the features.
            if (BlogFeatures == null)
            {
                return;
            }

            foreach (var feature in BlogFeatures)
            {
                // Available features get an editable checkbox; unavailable ones are shown disabled
                // inside a tooltip, already switched off by IsFeatureAvailable during this check.
                if (IsFeatureAvailable(feature))
                {
                    content.OpenComponent<MudCheckBox<bool>>(0);
                    content.AddComponentParameter(1, "Color", Color.Primary);
                    content.AddComponentParameter(2, "UncheckedColor", Color.Default);
                    // The feature name itself serves as the localization key for the label.
                    content.AddComponentParameter(3, "Label", L[feature.FeatureName].Value);
                    content.AddComponentParameter(4, "Value", feature.IsEnabled);
                    content.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => feature.IsEnabled = value));
                    content.CloseComponent();
                }
                else
                {
                    content.OpenComponent<MudTooltip>(6);
                    content.AddComponentParameter(7, "Text", L["BlogFeatureNotAvailable"].Value);
                    content.AddAttribute(8, "ChildContent", (RenderFragment)(tooltip =>
                    {
                        tooltip.OpenComponent<MudCheckBox<bool>>(0);
                        tooltip.AddComponentParameter(1, "Color", Color.Primary);
                        tooltip.AddComponentParameter(2, "UncheckedColor", Color.Default);
                        tooltip.AddComponentParameter(3, "Disabled", true);
                        tooltip.AddComponentParameter(4, "Label", L[feature.FeatureName].Value);
                        tooltip.AddComponentParameter(5, "Value", feature.IsEnabled);
                        tooltip.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => feature.IsEnabled = value));
                        tooltip.CloseComponent();
                    }));
                    content.CloseComponent();
                }
            }
        }));
        builder.AddAttribute(45, "DialogActions", (RenderFragment)(dialogActions =>
        {
            dialogActions.OpenComponent<MudButton>(0);
            dialogActions.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseFeatureDialogAsync));
            dialogActions.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, L["Cancel"].Value)));
            dialogActions.CloseComponent();

            dialogActions.OpenComponent<MudButton>(3);
            dialogActions.AddComponentParameter(4, "Color", Color.Primary);
            dialogActions.AddComponentParameter(5, "Variant", Variant.Filled);
            dialogActions.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, UpdateBlogFeatureAsync));
            dialogActions.AddAttribute(7, "ChildContent", (RenderFragment)(text => text.AddContent(0, L["Save"].Value)));
            dialogActions.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(46, dialog => _featureDialog = (MudDialog)dialog);
        builder.CloseComponent();
    }

    /// <summary>
    /// Delete confirmation dialog whose body comes from BuildDeleteDialogContent. The Delete
    /// button's Disabled follows DeletingBlog.DisabledDeleteButton and is false when there is no
    /// state; unlike the other dialogs, it is not full width.
    /// </summary>
    private void BuildDeleteDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(50);
        builder.AddComponentParameter(51, "DefaultFocus", DefaultFocus.FirstChild);
        builder.AddComponentParameter(52, "Options", new DialogOptions
        {
            BackdropClick = false,
            MaxWidth = MaxWidth.Large
        });
        builder.AddAttribute(53, "TitleContent", (RenderFragment)(title =>
        {
            title.OpenComponent<MudText>(0);
            title.AddComponentParameter(1, "Typo", Typo.h6);
            title.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, L["AreYouSure"].Value)));
            title.CloseComponent();
        }));
        builder.AddAttribute(54, "DialogContent", (RenderFragment)BuildDeleteDialogContent);
        builder.AddAttribute(55, "DialogActions", (RenderFragment)(dialogActions =>
        {
            dialogActions.OpenComponent<MudButton>(0);
            dialogActions.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDeleteDialogAsync));
            dialogActions.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, L["Cancel"].Value)));
            dialogActions.CloseComponent();

            dialogActions.OpenComponent<MudButton>(3);
            dialogActions.AddComponentParameter(4, "Color", Color.Error);
            dialogActions.AddComponentParameter(5, "Variant", Variant.Filled);
            dialogActions.AddComponentParameter(6, "Disabled", DeletingBlog?.DisabledDeleteButton ?? false);
            dialogActions.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteBlogAsync));
            dialogActions.AddAttribute(8, "ChildContent", (RenderFragment)(text => text.AddContent(0, L["Delete"].Value)));
            dialogActions.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(56, dialog => _deleteDialog = (MudDialog)dialog);
        builder.CloseComponent();
    }

    /// <summary>
    /// Shows the confirmation line and, only when the blog has posts, a choice of what to do with
    /// them. With other blogs available, the user can assign the posts, which shows a select of
    /// those blogs, or delete them. With none, a single fixed option is shown and AssignToBlogId
    /// stays at Guid.Empty, so DeleteBlogAsync passes null as the target.
    /// </summary>
    private void BuildDeleteDialogContent(RenderTreeBuilder content)
    {
        if (DeletingBlog == null)
        {
            return;
        }

        content.OpenComponent<MudText>(0);
        content.AddComponentParameter(1, "Class", "fw-bold");
        // The blog name is the format argument of the localized confirmation message.
        content.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, L["BlogDeletionConfirmationMessage", DeletingBlog.Name].Value)));
        content.CloseComponent();

        // A blog with 0 posts needs no decision, so only the confirmation line is shown.
        if (DeletingBlog.BlogPostCount <= 0)
        {
            return;
        }

        content.OpenComponent<MudText>(3);
        content.AddComponentParameter(4, "Class", "mt-2");
        content.AddAttribute(5, "ChildContent", (RenderFragment)(text => text.AddContent(0, L["ChooseAnActionForBlog", DeletingBlog.BlogPostCount].Value)));
        content.CloseComponent();

        if (DeletingBlog.OtherBlogs.Any())
        {
            content.OpenComponent<MudRadioGroup<string>>(6);
            // The radio value is recomputed from AssignBlog on each render, and changes go through
            // OnAssignRadioChanged.
            content.AddComponentParameter(7, "Value", DeletingBlog.AssignBlog ? "assign" : "unassign");
            content.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, OnAssignRadioChanged));
            content.AddAttribute(9, "ChildContent", (RenderFragment)(radios =>
            {
                radios.OpenComponent<MudRadio<string>>(0);
                radios.AddComponentParameter(1, "Color", Color.Primary);
                radios.AddComponentParameter(2, "Value", "assign");
                radios.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, L["AssignBlogPostsToOtherBlog"].Value)));
                radios.CloseComponent();

                radios.OpenComponent<MudRadio<string>>(4);
                radios.AddComponentParameter(5, "Color", Color.Primary);
                radios.AddComponentParameter(6, "Value", "unassign");
                radios.AddAttribute(7, "ChildContent", (RenderFragment)(text => text.AddContent(0, L["DeleteAllBlogPostsOfThisBlog"].Value)));
                radios.CloseComponent();
            }));
            content.CloseComponent();

            // The target select appears only while assign is selected.
            if (DeletingBlog.AssignBlog)
            {
                content.OpenComponent<MudSelect<Guid?>>(10);
                content.AddComponentParameter(11, "Margin", Margin.Dense);
                content.AddComponentParameter(12, "Value", DeletingBlog.AssignToBlogId);
                content.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, OnAssignToBlogChanged));
                content.AddComponentParameter(14, "Label", L["SelectAnBlogToAssign"].Value);
                content.AddAttribute(15, "ChildContent", (RenderFragment)(options =>
                {
                    foreach (var blog in DeletingBlog.OtherBlogs)
                    {
                        options.OpenComponent<MudSelectItem<Guid?>>(0);
                        // Each option carries a Guid? that matches the select's type, so the
                        // picked id reaches OnAssignToBlogChanged as is.
                        options.AddComponentParameter(1, "Value", blog.Id);
                        options.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, blog.Name)));
                        options.CloseComponent();
                    }
                }));
                content.CloseComponent();
            }
        }
        else
        {
            // No ValueChanged is bound here: with no other blog to move posts to, this group only
            // displays its single option.
            content.OpenComponent<MudRadioGroup<string>>(16);
            content.AddComponentParameter(17, "Value", "unassign");
            content.AddAttribute(18, "ChildContent", (RenderFragment)(radios =>
            {
                radios.OpenComponent<MudRadio<string>>(0);
                radios.AddComponentParameter(1, "Color", Color.Primary);
                radios.AddComponentParameter(2, "Value", "unassign");
                radios.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, L["DeleteAllBlogPostsOfThisBlog"].Value)));
                radios.CloseComponent();
            }));
            content.CloseComponent();
        }
    }
}
