// Stand-in for the CMS module's comment admin service, kept in memory.
using Ixtetor.CmsKit.Admin.Comments;
using Ixtetor.Vcp.Application.Dtos;
using static Ixtetor.CmsKit.Server.ServerChecks;

namespace Ixtetor.CmsKit.Server;

public class CommentAdminAppService(CmsKitStore store) : ICommentAdminAppService
{
    public Task<CommentWithAuthorDto> GetAsync(Guid id) => store.RunAsync(() => ToDto(store.Comments.Get(id, "comment")));

    /// <summary>
    /// Direct replies of RepliedCommentId when given; the end date counts as a whole day.
    /// </summary>
    public Task<PagedResultDto<CommentWithAuthorDto>> GetListAsync(CommentGetListInput input) => store.RunAsync(() =>
    {
        Validate(input);
        var endBefore = input.CreationEndDate?.Date.AddDays(1);
        return store.Comments
            .Where(comment => (input.RepliedCommentId == null || comment.RepliedCommentId == input.RepliedCommentId) &&
                              (input.CreationStartDate == null || comment.CreationTime >= input.CreationStartDate) &&
                              (endBefore == null || comment.CreationTime < endBefore) &&
                              input.Author.Matches(comment.Author))
            .Select(ToDto)
            .ToPagedResult(input, "CreationTime DESC");
    });

    public Task DeleteAsync(Guid id) => store.RunAsync(() =>
    {
        store.Comments.Get(id, "comment");
        DeleteWithReplies(id);
    });

    private void DeleteWithReplies(Guid id)
    {
        foreach (var reply in store.Comments.Where(comment => comment.RepliedCommentId == id).ToList())
        {
            DeleteWithReplies(reply.Id);
        }

        store.Comments.RemoveAll(comment => comment.Id == id);
    }

    private static CommentWithAuthorDto ToDto(Comment comment) => new()
    {
        Id = comment.Id,
        EntityType = comment.EntityType,
        EntityId = comment.EntityId,
        Text = comment.Text,
        RepliedCommentId = comment.RepliedCommentId,
        CreationTime = comment.CreationTime,
        Author = new CmsUserDto { UserName = comment.Author }
    };
}
