// Stand-in for the CMS module's comment admin contracts: the service and its DTOs.
using Ixtetor.Vcp.Application.Dtos;

namespace Ixtetor.CmsKit.Admin.Comments;

public interface ICommentAdminAppService
{
    Task<CommentWithAuthorDto> GetAsync(Guid id);

    Task<PagedResultDto<CommentWithAuthorDto>> GetListAsync(CommentGetListInput input);

    /// <summary>
    /// Deletes the comment with its replies.
    /// </summary>
    Task DeleteAsync(Guid id);
}

public class CommentGetListInput : PagedAndSortedResultRequestDto
{
    public Guid? RepliedCommentId { get; set; }

    public DateTime? CreationStartDate { get; set; }

    public DateTime? CreationEndDate { get; set; }

    public string? Author { get; set; }
}

public class CommentWithAuthorDto : EntityDto<Guid>
{
    public string EntityType { get; set; } = string.Empty;

    public string EntityId { get; set; } = string.Empty;

    public string Text { get; set; } = string.Empty;

    public Guid? RepliedCommentId { get; set; }

    public DateTime CreationTime { get; set; }

    public CmsUserDto Author { get; set; } = new();
}

public class CmsUserDto
{
    public string UserName { get; set; } = string.Empty;
}
