namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit.CommentManagement;

/// <summary>
/// One reply row of the comment details page, with its author's user name.
/// </summary>
public class CommentWithAuthorViewModel
{
    public Guid Id { get; set; }

    public string? UserName { get; set; }

    public string? Text { get; set; }

    public DateTime CreationTime { get; set; }
}
