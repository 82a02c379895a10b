/*
 * Shows one comment loaded by the route Id, together with a server-paged table of the comments
 * that reply to it, filtered by creation dates and author. Each time parameters are set, the
 * comment is fetched again and the table's server data is reloaded. The table calls LoadDataAsync,
 * which turns its page and sort state into one list query. Deleting takes two steps: the row's
 * comment is held in _deletingComment while the dialog is open, and confirming removes it, closes
 * the dialog and reloads the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Ixtetor.CmsKit.Admin.Comments;
using Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit.CommentManagement;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit
{
    [Authorize("CmsKit.Comments")]
    public partial class CommentDetail : CmsKitProMudBlazorComponentBase
    {
        [Parameter]
        public string Culture { get; set; }

        /// <summary>
        /// Comment id.
        /// </summary>
        [Parameter]
        public Guid Id { get; set; }

        /// <summary>
        /// Holds an empty DTO until the first GetAsync completes, so reads made before then see
        /// default values rather than null.
        /// </summary>
        protected CommentWithAuthorDto Comment { get; set; } = new CommentWithAuthorDto();

        [Inject]
        protected ICommentAdminAppService CommentAdminAppService { get; set; }

        private MudTable<CommentWithAuthorViewModel> _table;
        private MudDialog _deleteDialog;
        /// <summary>
        /// Set only by OpenDeleteDialogAsync and cleared by CloseDeleteDialogAsync;
        /// DeleteCommentAsync acts on whatever it holds at the time of the call.
        /// </summary>
        private CommentWithAuthorViewModel _deletingComment;

        // Filter
        private DateTime? _startDate;
        private DateTime? _endDate;
        private string _author;

        [Inject]
        protected NavigationManager NavigationManager { get; set; }

        protected bool HasDeletePermission
        {
            get;
            set;
        }

        protected override async Task OnInitializedAsync()
        {
            // Read once at start, not again when the Id changes; it gates both the delete menu
            // item and whether the dialog is rendered at all.
            HasDeletePermission = await AuthorizationService.IsGrantedAsync("CmsKit.Comments.Delete");
        }

        protected override async Task OnParametersSetAsync()
        {
            // Runs again when only the route's Id changes, as the ReplyTo link does: the same page
            // then shows the other comment and its replies.
            await GetCommentAsync();
            // Does nothing on the first pass, because _table is only assigned once the markup has
            // rendered.
            await SearchCommentsAsync();
        }

        protected virtual async Task GetCommentAsync()
        {
            Comment = await CommentAdminAppService.GetAsync(
                Id
            );
        }

        private async Task<TableData<CommentWithAuthorViewModel>> LoadDataAsync(TableState state, CancellationToken cancellationToken)
        {
            // Page is zero-based, so page 2 with PageSize 10 skips 20 items. RepliedCommentId
            // limits the results to replies of the comment shown.
            var comments = await CommentAdminAppService.GetListAsync(new CommentGetListInput
            {
                SkipCount = state.Page * state.PageSize,
                MaxResultCount = state.PageSize,
                Sorting = BuildSorting(state),
                RepliedCommentId = Id,
                CreationStartDate = _startDate,
                CreationEndDate = _endDate,
                Author = _author
            });

            var mappedComments = ObjectMapper.Map<List<CommentWithAuthorDto>, List<CommentWithAuthorViewModel>>(comments.Items.ToList());

            // TotalCount is narrowed to int for the table's pager.
            return new TableData<CommentWithAuthorViewModel>
            {
                TotalItems = (int)comments.TotalCount,
                Items = mappedComments
            };
        }

        private static string BuildSorting(TableState state)
        {
            // A blank label or no direction sends null, which leaves the order to the service.
            if (string.IsNullOrWhiteSpace(state.SortLabel) || state.SortDirection == SortDirection.None)
            {
                return null;
            }

            // A label of "CreationTime" sorted descending gives "CreationTime DESC"; ascending
            // sends the bare label.
            return state.SortDirection == SortDirection.Descending
                ? $"{state.SortLabel} DESC"
                : state.SortLabel;
        }

        protected virtual async Task SearchCommentsAsync()
        {
            if (_table != null)
            {
                await InvokeAsync(() => _table.ReloadServerData());
            }
        }

        protected virtual async Task OpenCommentDetailsAsync(CommentWithAuthorViewModel comment)
        {
            // Setting Id from code does not rerun OnParametersSetAsync, so the comment and the
            // table are reloaded here by hand; the URL is left unchanged.
            Id = comment.Id;
            await GetCommentAsync();
            if (_table != null)
            {
                await InvokeAsync(() =>
                    _table.ReloadServerData()
                );
            }
        }

        protected virtual async Task OpenDeleteDialogAsync(CommentWithAuthorViewModel comment)
        {
            _deletingComment = comment;
            if (_deleteDialog != null)
            {
                await InvokeAsync(() =>
                    _deleteDialog.ShowAsync()
                );
            }
        }

        protected virtual async Task CloseDeleteDialogAsync()
        {
            // Cleared before closing, so a later confirm without reopening the dialog does
            // nothing.
            _deletingComment = null;
            if (_deleteDialog != null)
            {
                await InvokeAsync(() =>
                    _deleteDialog.CloseAsync()
                );
            }
        }

        protected virtual async Task DeleteCommentAsync()
        {
            // Returns early when the dialog was closed or never opened.
            if (_deletingComment == null)
            {
                return;
            }

            try
            {
                // The dialog closes and the table reloads only if the delete succeeds. On failure
                // the dialog stays open with _deletingComment still set, and the exception goes to
                // HandleErrorAsync.
                await CommentAdminAppService.DeleteAsync(_deletingComment.Id);
                await CloseDeleteDialogAsync();
                if (_table != null)
                {
                    await InvokeAsync(() =>
                        _table.ReloadServerData()
                    );
                }
            }
            catch (Exception ex)
            {
                await HandleErrorAsync(ex);
            }
        }
    }
}
