/*
 * Builds the comment view model from a CommentWithAuthorDto, with Mapperly copying members whose
 * names match.
 */
using Riok.Mapperly.Abstractions;
using Ixtetor.CmsKit.Admin.Comments;
using Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit.CommentManagement;
using Ixtetor.Vcp.Mapperly;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor;

[Mapper]
public partial class CommentWithAuthorDtoToCommentWithAuthorViewModelMapper
    : MapperBase<CommentWithAuthorDto, CommentWithAuthorViewModel>
{
    public override partial CommentWithAuthorViewModel Map(CommentWithAuthorDto source);

    /// <summary>
    /// Fills UserName from the nested Author object, which a plain by-name member match would not
    /// reach.
    /// </summary>
    public override void AfterMap(CommentWithAuthorDto source, CommentWithAuthorViewModel destination)
    {
        // Expects source.Author to be non-null; a null author throws NullReferenceException here.
        destination.UserName = source.Author.UserName;
    }
}
